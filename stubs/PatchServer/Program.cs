// Plain stand-in for the game's patch/CDN server and its event-log server, on 127.0.0.1.
//
//   dotnet run --project stubs/PatchServer -- [--port 18080] [--root stubs/PatchServer/site]
//                                             [--lua 002_LuaInterface/lua] [--out FOLDER]
//
// At start it builds the patch folder from plain files (Site.cs) into --out (a temporary folder by
// default), then serves --out at http://127.0.0.1:PORT/ (the patch folder is /patch/GAME/):
//   GET/HEAD  a file under --out; "X.gz" for a file X that exists is X gzipped on the fly. A Range
//             header ("bytes=N-" or "bytes=N-M") is answered with that part (206).
//   POST      .../eventslog: the event log that GameDataCollect.SendEvent posts (a form with client,
//             serverid, json and key). Each event is written as one line on the console, with
//             whether key is the MD5 of json and the client's signing secret, and answered "ok".
// Every request is logged on the console.
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

static class Program
{
    // GameDataCollect signs each event with this secret (its placeholder value).
    const string EventSignSecret = "YOUR_EVENT_LOG_SIGN_SECRET";

    static string s_Out;

    static int Main(string[] args)
    {
        int port = 18080;
        string repo = FindRepo();
        string root = Path.Combine(repo, "stubs", "PatchServer", "site");
        string lua = Path.Combine(repo, "002_LuaInterface", "lua");
        string outDir = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--root": root = Path.GetFullPath(args[i + 1]); break;
                case "--lua": lua = Path.GetFullPath(args[i + 1]); break;
                case "--out": outDir = Path.GetFullPath(args[i + 1]); break;
                default:
                    Console.Error.WriteLine("unknown option " + args[i]);
                    return 2;
            }
        }
        if (outDir == null)
        {
            outDir = Path.Combine(Path.GetTempPath(), "patchserver-" + port);
        }
        Site.Build(root, lua, outDir);
        s_Out = outDir;

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("patch server on http://127.0.0.1:" + port + "/patch/" + Site.GameName + "/ serving " + outDir);
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            Task.Run(() => Handle(ctx));
        }
    }

    /// <summary>
    /// The folder holding Game.sln, above the current folder or this program; the defaults of
    /// --root and --lua are inside it.
    /// </summary>
    static string FindRepo()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                if (File.Exists(Path.Combine(d.FullName, "Game.sln")))
                {
                    return d.FullName;
                }
            }
        }
        return Directory.GetCurrentDirectory();
    }

    static void Handle(HttpListenerContext ctx)
    {
        HttpListenerRequest req = ctx.Request;
        HttpListenerResponse rsp = ctx.Response;
        string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
        int status = 200;
        long length = 0;
        try
        {
            if (req.HttpMethod == "POST" && path.EndsWith("/eventslog"))
            {
                string body;
                using (StreamReader sr = new StreamReader(req.InputStream, Encoding.UTF8))
                {
                    body = sr.ReadToEnd();
                }
                LogEvent(body);
                length = Send(rsp, req, Encoding.UTF8.GetBytes("ok"), "text/plain");
            }
            else if (req.HttpMethod == "GET" || req.HttpMethod == "HEAD")
            {
                byte[] bytes = Find(path);
                if (bytes == null)
                {
                    status = 404;
                    rsp.StatusCode = 404;
                }
                else
                {
                    length = Send(rsp, req, bytes, "application/octet-stream");
                    status = rsp.StatusCode;
                }
            }
            else
            {
                status = 405;
                rsp.StatusCode = 405;
            }
        }
        catch (Exception e)
        {
            status = 500;
            Console.WriteLine("error " + path + ": " + e.Message);
            try
            {
                rsp.StatusCode = 500;
            }
            catch (Exception)
            {
            }
        }
        Console.WriteLine(req.HttpMethod + " " + req.Url.PathAndQuery + " " + status + " " + length);
        try
        {
            rsp.Close();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The bytes for a URL path: the file under --out, or for "X.gz" the file X gzipped; null when
    /// neither exists or the path leaves --out.
    /// </summary>
    static byte[] Find(string urlPath)
    {
        string file = Path.GetFullPath(Path.Combine(s_Out, urlPath.TrimStart('/')));
        if (!file.StartsWith(s_Out + Path.DirectorySeparatorChar, StringComparison.Ordinal))
        {
            return null;
        }
        if (File.Exists(file))
        {
            return File.ReadAllBytes(file);
        }
        if (file.EndsWith(".gz") && File.Exists(file.Substring(0, file.Length - 3)))
        {
            byte[] plain = File.ReadAllBytes(file.Substring(0, file.Length - 3));
            MemoryStream ms = new MemoryStream();
            using (GZipStream gz = new GZipStream(ms, CompressionLevel.Optimal, true))
            {
                gz.Write(plain, 0, plain.Length);
            }
            return ms.ToArray();
        }
        return null;
    }

    /// <summary>
    /// Sends bytes, or the part a Range header asks for, and returns how many were sent.
    /// </summary>
    static long Send(HttpListenerResponse rsp, HttpListenerRequest req, byte[] bytes, string type)
    {
        long from = 0;
        long to = bytes.Length - 1;
        string range = req.Headers["Range"];
        if (!string.IsNullOrEmpty(range) && range.StartsWith("bytes="))
        {
            string[] parts = range.Substring(6).Split('-');
            long.TryParse(parts[0], out from);
            long end;
            if (parts.Length > 1 && long.TryParse(parts[1], out end) && end < to)
            {
                to = end;
            }
            if (from >= bytes.Length)
            {
                rsp.StatusCode = 416;
                rsp.AddHeader("Content-Range", "bytes */" + bytes.Length);
                return 0;
            }
            rsp.StatusCode = 206;
            rsp.AddHeader("Content-Range", "bytes " + from + "-" + to + "/" + bytes.Length);
        }
        long count = to - from + 1;
        rsp.ContentType = type;
        rsp.ContentLength64 = count;
        if (req.HttpMethod != "HEAD")
        {
            rsp.OutputStream.Write(bytes, (int)from, (int)count);
        }
        return count;
    }

    static void LogEvent(string body)
    {
        NameValueCollection form = HttpUtility.ParseQueryString(body);
        string json = form["json"] ?? string.Empty;
        string key = form["key"] ?? string.Empty;
        string eventId = string.Empty;
        try
        {
            using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(json))
            {
                System.Text.Json.JsonElement e;
                if (doc.RootElement.TryGetProperty("event_id", out e))
                {
                    eventId = e.ToString();
                }
            }
        }
        catch (Exception)
        {
            eventId = "?";
        }
        bool keyOk = Site.MD5Hex(Encoding.UTF8.GetBytes(json + EventSignSecret)) == key.ToLowerInvariant();
        Console.WriteLine("event " + eventId + " client " + form["client"] + " server " + form["serverid"] + " key " + (keyOk ? "ok" : "bad") + " " + json);
    }
}

// Plain stand-in for the game's patch/CDN server and its event-log server, on 127.0.0.1.
//
//   dotnet run --project stubs/PatchServer -- [--port 18080] [--root stubs/PatchServer/site]
//                                             [--lua 002_LuaInterface/lua] [--out FOLDER]
//
// At start it builds the patch folder from plain files (Site.cs) into --out (a temporary folder by
// default), then serves --out over plain HTTP/1.1 on 127.0.0.1:PORT (the patch folder is
// /patch/GAME/), whatever host name the request carries (names such as eventlog.example are pointed
// here by a setting):
//   GET       a file under --out; "X.gz" for a file X that exists is X gzipped on the fly. A Range
//             header ("bytes=N-" or "bytes=N-M") is answered with that part (206).
//   POST      .../eventslog: the event log that GameDataCollect.SendEvent posts (a form with client,
//             serverid, json and key). Each event is written as one line on the console, with
//             whether key is the MD5 of json and the client's signing secret, and answered "ok".
// Every request is logged on the console.
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Text;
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

        ServerHost.ServeHttp(port, "patch server on http://127.0.0.1:" + port + "/patch/" + Site.GameName + "/ serving " + outDir, Handle);
        return 0;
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

    static void Handle(Request request, Stream stream)
    {
        string path = Uri.UnescapeDataString(request.Path);
        int status;
        byte[] body;
        if (request.Method == "POST" && path.EndsWith("/eventslog"))
        {
            LogEvent(Encoding.UTF8.GetString(request.Body));
            status = 200;
            body = Encoding.UTF8.GetBytes("ok");
            ServerHost.Answer(stream, status, "text/plain", body);
        }
        else if (request.Method == "GET")
        {
            byte[] bytes = Find(path);
            if (bytes == null)
            {
                status = 404;
                body = Encoding.UTF8.GetBytes("not found");
                ServerHost.Answer(stream, status, "text/plain", body);
            }
            else
            {
                string range;
                request.Headers.TryGetValue("Range", out range);
                status = AnswerFile(stream, bytes, range, out body);
            }
        }
        else
        {
            status = 405;
            body = new byte[0];
            ServerHost.Answer(stream, status, "text/plain", body);
        }
        Console.WriteLine(request.Method + " " + request.Target + " " + status + " " + body.Length);
    }

    /// <summary>
    /// The whole file, or the part a Range header asks for ("bytes=N-" or "bytes=N-M") as 206.
    /// </summary>
    static int AnswerFile(Stream stream, byte[] bytes, string range, out byte[] sent)
    {
        sent = bytes;
        if (string.IsNullOrEmpty(range) || !range.StartsWith("bytes="))
        {
            ServerHost.Answer(stream, 200, "application/octet-stream", bytes);
            return 200;
        }
        string[] parts = range.Substring(6).Split('-');
        long from;
        long to = bytes.Length - 1;
        long end;
        long.TryParse(parts[0], out from);
        if (parts.Length > 1 && long.TryParse(parts[1], out end) && end < to)
        {
            to = end;
        }
        if (from >= bytes.Length || from > to)
        {
            sent = new byte[0];
            ServerHost.Answer(stream, 416, "text/plain", sent, "Content-Range: bytes */" + bytes.Length + "\r\n");
            return 416;
        }
        sent = new byte[to - from + 1];
        Array.Copy(bytes, from, sent, 0, sent.Length);
        ServerHost.Answer(stream, 206, "application/octet-stream", sent, "Content-Range: bytes " + from + "-" + to + "/" + bytes.Length + "\r\n");
        return 206;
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
    /// One console line per event: its id, client, server, whether key is the MD5 of json and the
    /// signing secret, and the json.
    /// </summary>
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

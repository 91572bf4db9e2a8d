// Plain stand-in for the game's voice server and the speech-recognition service that voice chat
// (Speak, Speak2, Speak3) talks to, on 127.0.0.1.
//
//   dotnet run --project stubs/VoiceServer -- [--port 18090]
//
// It answers plain HTTP/1.1 whatever host name the request carries (vop.baidu.com and the token
// host are pointed here by a setting):
//   GET  /oauth/2.0/token?client_id=..&client_secret=..   issues an access token and remembers it:
//        {"access_token": T, "expires_in": seconds}.
//   POST /server_api?lan=..&cuid=..&token=T   recognition of the 16-bit PCM body. A token it did not
//        issue is answered err_no 3302, an empty body err_no 3300; otherwise the "text" is what the
//        audio is: {"err_no":0,"result":["N samples at R Hz，"]} (R from Content-Type "rate=").
//   POST any other path, a form with func=upload and the file msg: stores msg and answers its MD5
//        (the hash code); func=download and hashcode=H: answers the stored bytes, or 404.
// Every request is logged on the console.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Web;

static class Program
{
    const int TokenSeconds = 30 * 24 * 3600;

    static ConcurrentDictionary<string, byte[]> s_Voices = new ConcurrentDictionary<string, byte[]>();
    static ConcurrentDictionary<string, DateTime> s_Tokens = new ConcurrentDictionary<string, DateTime>();

    static int Main(string[] args)
    {
        int port = 18090;
        if (!ServerHost.ParsePort(args, ref port))
        {
            return 2;
        }
        ServerHost.ServeHttp(port, "voice server on http://127.0.0.1:" + port + "/", Handle);
        return 0;
    }

    static void Handle(Request request, Stream stream)
    {
        string type;
        request.Headers.TryGetValue("Content-Type", out type);
        int status = 200;
        byte[] answer;
        if (request.Path.EndsWith("/oauth/2.0/token"))
        {
            answer = IssueToken(request.Query, ref status);
        }
        else if (request.Path.EndsWith("/server_api"))
        {
            answer = Recognise(request.Query["token"], type, request.Body);
        }
        else
        {
            answer = Voice(ReadForm(type, request.Body), ref status);
        }
        ServerHost.Answer(stream, status, "application/octet-stream", answer);
        Console.WriteLine(request.Method + " " + request.Target + " " + status + " " + answer.Length);
    }

    static byte[] IssueToken(NameValueCollection query, ref int status)
    {
        if (string.IsNullOrEmpty(query["client_id"]) || string.IsNullOrEmpty(query["client_secret"]))
        {
            status = 401;
            return Json(new Dictionary<string, object> { { "error", "invalid_client" } });
        }
        string token = "24." + Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        s_Tokens[token] = DateTime.UtcNow.AddSeconds(TokenSeconds);
        return Json(new Dictionary<string, object> { { "access_token", token }, { "expires_in", TokenSeconds } });
    }

    static byte[] Recognise(string token, string type, byte[] pcm)
    {
        DateTime until;
        if (token == null || !s_Tokens.TryGetValue(token, out until) || until < DateTime.UtcNow)
        {
            return Json(new Dictionary<string, object> { { "err_no", 3302 }, { "err_msg", "Authentication failed." } });
        }
        if (pcm.Length == 0)
        {
            return Json(new Dictionary<string, object> { { "err_no", 3300 }, { "err_msg", "speech quality error." } });
        }
        string rate = "?";
        int at = type == null ? -1 : type.IndexOf("rate=");
        if (at >= 0)
        {
            rate = type.Substring(at + 5).Split(';')[0].Trim();
        }
        string text = (pcm.Length / 2) + " samples at " + rate + " Hz，";
        return Json(new Dictionary<string, object> { { "err_no", 0 }, { "err_msg", "success." }, { "result", new[] { text } } });
    }

    static byte[] Voice(Dictionary<string, byte[]> form, ref int status)
    {
        string func = Text(form, "func");
        Console.WriteLine("voice " + func + " passport " + Text(form, "passport"));
        if (func == "upload" && form.ContainsKey("msg"))
        {
            byte[] msg = form["msg"];
            string hash = Convert.ToHexString(MD5.HashData(msg)).ToLowerInvariant();
            s_Voices[hash] = msg;
            return Encoding.UTF8.GetBytes(hash);
        }
        byte[] stored;
        if (func == "download" && s_Voices.TryGetValue(Text(form, "hashcode") ?? string.Empty, out stored))
        {
            return stored;
        }
        status = 404;
        return new byte[0];
    }

    static string Text(Dictionary<string, byte[]> form, string name)
    {
        byte[] v;
        return form.TryGetValue(name, out v) ? Encoding.UTF8.GetString(v) : null;
    }

    /// <summary>
    /// The fields of a url-encoded or multipart form, each as bytes.
    /// </summary>
    static Dictionary<string, byte[]> ReadForm(string type, byte[] body)
    {
        Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();
        int at = type == null ? -1 : type.IndexOf("boundary=");
        if (at < 0)
        {
            NameValueCollection fields = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
            foreach (string key in fields.AllKeys)
            {
                form[key] = Encoding.UTF8.GetBytes(fields[key]);
            }
            return form;
        }
        // Latin-1 keeps one char per byte, so the parts can be cut as text and turned back into bytes.
        string boundary = "--" + type.Substring(at + 9).Split(';')[0].Trim('"', ' ');
        string all = Encoding.Latin1.GetString(body);
        foreach (string part in all.Split(boundary))
        {
            int blank = part.IndexOf("\r\n\r\n");
            int name = part.IndexOf("name=\"");
            if (blank < 0 || name < 0 || name > blank)
            {
                continue;
            }
            string key = part.Substring(name + 6, part.IndexOf('"', name + 6) - name - 6);
            string value = part.Substring(blank + 4);
            if (value.EndsWith("\r\n"))
            {
                value = value.Substring(0, value.Length - 2);
            }
            form[key] = Encoding.Latin1.GetBytes(value);
        }
        return form;
    }

    static byte[] Json(Dictionary<string, object> o)
    {
        return JsonSerializer.SerializeToUtf8Bytes(o, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
    }
}

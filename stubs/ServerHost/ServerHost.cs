// Shared by the plain stand-in servers in stubs/ (compiled into each of them): the --port option, the
// accept loop on 127.0.0.1, and for the HTTP ones reading each request and writing its answer.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

/// <summary>
/// One HTTP request: the method and target of its request line, the target's path and query, the
/// headers by name whatever their case, and the body.
/// </summary>
sealed class Request
{
    public string Method;
    public string Target;
    public string Path;
    public NameValueCollection Query;
    public Dictionary<string, string> Headers;
    public byte[] Body;
}

static class ServerHost
{
    /// <summary>
    /// Reads "--port N", the only option of the servers that take no other; false, after an error line,
    /// for any other option.
    /// </summary>
    public static bool ParsePort(string[] args, ref int port)
    {
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] != "--port")
            {
                Console.Error.WriteLine("unknown option " + args[i]);
                return false;
            }
            port = int.Parse(args[i + 1]);
        }
        return true;
    }

    /// <summary>
    /// Listens on 127.0.0.1:port, prints the banner, and hands each connection to handle on the thread
    /// pool; it never returns.
    /// </summary>
    public static void Serve(int port, string banner, Action<TcpClient> handle)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine(banner);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Task.Run(() => handle(client));
        }
    }

    /// <summary>
    /// Serves HTTP on 127.0.0.1:port: one request per connection, which handle answers on the stream
    /// (with "Connection: close"); an error is logged on the console with the request line.
    /// </summary>
    public static void ServeHttp(int port, string banner, Action<Request, Stream> handle)
    {
        Serve(port, banner, delegate (TcpClient client)
        {
            string line = "?";
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    string head = ReadHead(stream);
                    if (head == null)
                    {
                        return;
                    }
                    string[] lines = head.Split("\r\n");
                    line = lines[0];
                    string[] parts = line.Split(' ');
                    Request request = new Request { Method = parts[0], Target = parts.Length > 1 ? parts[1] : "/", Headers = Headers(lines) };
                    int q = request.Target.IndexOf('?');
                    request.Path = q < 0 ? request.Target : request.Target.Substring(0, q);
                    request.Query = HttpUtility.ParseQueryString(q < 0 ? string.Empty : request.Target.Substring(q + 1));
                    request.Body = ReadBody(stream, request.Headers);
                    handle(request, stream);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error " + line + ": " + e.Message);
            }
        });
    }

    /// <summary>
    /// Writes an answer: the status line, Content-Type, Content-Length, the lines of more (each ending
    /// in CRLF), "Connection: close" and the body.
    /// </summary>
    public static void Answer(Stream stream, int status, string type, byte[] body, string more = "")
    {
        string reason = status == 200 ? "OK" : status == 206 ? "Partial Content" : status == 400 ? "Bad Request" : status == 401 ? "Unauthorized" :
            status == 404 ? "Not Found" : status == 416 ? "Range Not Satisfiable" : "Method Not Allowed";
        Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length +
            "\r\n" + more + "Connection: close\r\n\r\n"));
        Write(stream, body);
    }

    /// <summary>
    /// Reads up to and including the blank line after the headers, one byte at a time so nothing of
    /// the body is taken; null when the connection closes first.
    /// </summary>
    static string ReadHead(Stream stream)
    {
        MemoryStream ms = new MemoryStream();
        int last4 = 0;
        while (true)
        {
            int b = stream.ReadByte();
            if (b < 0)
            {
                return null;
            }
            ms.WriteByte((byte)b);
            last4 = (last4 << 8) | b;
            if (last4 == 0x0D0A0D0A)
            {
                return Encoding.ASCII.GetString(ms.GetBuffer(), 0, (int)ms.Length - 4);
            }
            if (ms.Length > 65536)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// The header lines after the request line, by name whatever their case.
    /// </summary>
    static Dictionary<string, string> Headers(string[] lines)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (int i = 1; i < lines.Length; i++)
        {
            int colon = lines[i].IndexOf(':');
            if (colon > 0)
            {
                headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
            }
        }
        return headers;
    }

    /// <summary>
    /// The body of Content-Length bytes (none without one), after a "100 Continue" when the client
    /// expects it.
    /// </summary>
    static byte[] ReadBody(Stream stream, Dictionary<string, string> headers)
    {
        string length;
        if (!headers.TryGetValue("Content-Length", out length))
        {
            return new byte[0];
        }
        string expect;
        if (headers.TryGetValue("Expect", out expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
        {
            Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
        }
        byte[] body = new byte[int.Parse(length)];
        int read = 0;
        while (read < body.Length)
        {
            int n = stream.Read(body, read, body.Length - read);
            if (n <= 0)
            {
                break;
            }
            read += n;
        }
        return body;
    }

    static void Write(Stream stream, byte[] bytes)
    {
        stream.Write(bytes, 0, bytes.Length);
        stream.Flush();
    }
}

// Shared by the plain stand-in servers in stubs/ (compiled into each of them): the --port option, the
// accept loop on 127.0.0.1, and reading an HTTP request's head, headers and body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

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
    /// Reads up to and including the blank line after the headers, one byte at a time so nothing of
    /// the body is taken; null when the connection closes first.
    /// </summary>
    public static string ReadHead(Stream stream)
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
    public static Dictionary<string, string> Headers(string[] lines)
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
    public static byte[] ReadBody(Stream stream, Dictionary<string, string> headers)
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

    public static void Write(Stream stream, byte[] bytes)
    {
        stream.Write(bytes, 0, bytes.Length);
        stream.Flush();
    }
}

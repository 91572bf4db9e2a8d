// Plain stand-in for the IP location service that IPLocation asks
// (int.dpool.sina.com.cn/iplookup/iplookup.php?format=json&ip=...), on 127.0.0.1.
//
//   dotnet stubs/IPLookup/bin/Debug/net10.0/IPLookup.dll [--port 18100]
//
// Answers plain HTTP/1.1 whatever host name the request carries (the service's name is pointed here
// by a setting). It looks the address up by its kind: a loopback or private address is the local
// network, {"ret":1,"ip":..,"country":"局域网",...}; any other valid address is unknown, {"ret":-1,"ip":..};
// a missing or malformed ip is answered 400. Every request is logged on the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

static class Program
{
    static int Main(string[] args)
    {
        int port = 18100;
        if (!ServerHost.ParsePort(args, ref port))
        {
            return 2;
        }
        ServerHost.ServeHttp(port, "ip lookup on http://127.0.0.1:" + port + "/iplookup/iplookup.php", Handle);
        return 0;
    }

    static void Handle(Request request, Stream stream)
    {
        int status = 200;
        byte[] body = Lookup(request.Query["ip"], ref status);
        ServerHost.Answer(stream, status, "application/json; charset=utf-8", body);
        Console.WriteLine(request.Method + " " + request.Target + " " + status + " " + Encoding.UTF8.GetString(body));
    }

    static byte[] Lookup(string ip, ref int status)
    {
        IPAddress address;
        if (string.IsNullOrEmpty(ip) || !IPAddress.TryParse(ip, out address))
        {
            status = 400;
            return Encoding.UTF8.GetBytes("invalid ip");
        }
        Dictionary<string, object> answer = new Dictionary<string, object> { { "ret", -1 }, { "ip", ip } };
        if (IsLocal(address))
        {
            answer["ret"] = 1;
            answer["country"] = "局域网";
            answer["province"] = string.Empty;
            answer["city"] = string.Empty;
            answer["isp"] = string.Empty;
        }
        return JsonSerializer.SerializeToUtf8Bytes(answer, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
    }

    /// <summary>
    /// Loopback, or an IPv4 private range (10/8, 172.16/12, 192.168/16), or an IPv6 site-local or
    /// unique-local address.
    /// </summary>
    static bool IsLocal(IPAddress address)
    {
        if (IPAddress.IsLoopback(address))
        {
            return true;
        }
        if (address.AddressFamily == AddressFamily.InterNetwork)
        {
            byte[] b = address.GetAddressBytes();
            return b[0] == 10 || (b[0] == 172 && b[1] >= 16 && b[1] < 32) || (b[0] == 192 && b[1] == 168);
        }
        return address.IsIPv6SiteLocal || address.IsIPv6UniqueLocal;
    }
}

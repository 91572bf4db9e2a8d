// Plain stand-in for the Meldarix account server that MeldarixPlatform calls, on 127.0.0.1.
//
//   dotnet stubs/AccountServer/bin/Debug/net10.0/AccountServer.dll [--port 18000]
//
// Serves plain HTTP/1.1 on 127.0.0.1:PORT whatever host name the request carries (the game calls
// login.platform.example:8000; that name is pointed here by a setting). Both requests are forms
// (account, password, appid, appkey; register adds mobile and email), answered with JSON whose
// "state" is 0 on success:
//   POST /gameweb/account/register  stores a new account: {"state":0,"userid":N}; 1 when the account or
//                                   password is empty, 2 when the account exists.
//   POST /gameweb/account/login     checks the stored password and hands out a new token:
//                                   {"state":0,"token":"...","userid":N}; 3 for an unknown account, 4 for
//                                   a wrong password.
// Accounts live in memory for the life of the process. Every request is logged on the console.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;

static class Program
{
    class Account
    {
        public int UserId;
        public string Password;
    }

    static readonly Dictionary<string, Account> s_Accounts = new Dictionary<string, Account>();

    static int Main(string[] args)
    {
        int port = 18000;
        if (!ServerHost.ParsePort(args, ref port))
        {
            return 2;
        }
        ServerHost.ServeHttp(port, "account server on http://127.0.0.1:" + port + "/gameweb/account/", Handle);
        return 0;
    }

    static void Handle(Request request, Stream stream)
    {
        NameValueCollection form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(request.Body));
        int status = 200;
        string answer;
        lock (s_Accounts)
        {
            if (request.Method == "POST" && request.Path == "/gameweb/account/register")
            {
                answer = Register(form["account"], form["password"]);
            }
            else if (request.Method == "POST" && request.Path == "/gameweb/account/login")
            {
                answer = Login(form["account"], form["password"]);
            }
            else
            {
                status = 404;
                answer = "not found";
            }
        }
        Console.WriteLine(request.Method + " " + request.Path + " account=" + form["account"] + " " + status + " " + answer);
        ServerHost.Answer(stream, status, "application/json", Encoding.UTF8.GetBytes(answer));
    }

    static string Register(string account, string password)
    {
        if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password))
        {
            return "{\"state\":1}";
        }
        if (s_Accounts.ContainsKey(account))
        {
            return "{\"state\":2}";
        }
        Account a = new Account { UserId = 10000 + s_Accounts.Count + 1, Password = password };
        s_Accounts[account] = a;
        return "{\"state\":0,\"userid\":" + a.UserId + "}";
    }

    static string Login(string account, string password)
    {
        Account a;
        if (account == null || !s_Accounts.TryGetValue(account, out a))
        {
            return "{\"state\":3}";
        }
        if (a.Password != password)
        {
            return "{\"state\":4}";
        }
        return "{\"state\":0,\"token\":\"" + Guid.NewGuid().ToString("N") + "\",\"userid\":" + a.UserId + "}";
    }
}

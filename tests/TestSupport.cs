using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine scene and a persistent-data folder of its own for each test.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string m_Dir;

    protected EngineTest()
    {
        Engine.Reset();
        // The engine keeps one log callback, and DebugView takes it when first used: let it take it now, so
        // that a test's own callback replaces it rather than the other way round.
        DebugView.PopDeviceLostMessage();
        m_Dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_Dir);
        Application.persistentDataPath = m_Dir;
        Application.platform = RuntimePlatform.Android;
        Application.isEditor = false;
        AndroidJavaObject.Calls.Clear();
        AndroidJavaObject.Answers.Clear();
        Input.Touches.Clear();
        Input.Axes.Clear();
        Input.KeysDown.Clear();
        Input.MouseButtonsDown = new bool[3];
        UICamera.mHasNotifyThisFrame = false;
    }

    /// <summary>
    /// Builds the start scene as the host does, against the patch stand-in, with the app's packaged assets
    /// unless others are given.
    /// </summary>
    protected Launcher Start(StandInServer server, string assets = null)
    {
        string app = Path.Combine(StandInServer.Repo, "002_LuaInterface");
        Config.UPDATE_URL = "http://127.0.0.1:" + server.Port + "/";
        StartScene.Setup(assets ?? Path.Combine(app, "assets"), Path.Combine(app, "Resources"), m_Dir);
        return StartScene.Build();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        try
        {
            Directory.Delete(m_Dir, true);
        }
        catch (IOException)
        {
        }
    }
}

/// <summary>
/// A local HTTP listener on 127.0.0.1 that answers each request with the handler's result.
/// </summary>
public sealed class LocalHttp : IDisposable
{
    readonly HttpListener m_Listener = new HttpListener();
    public readonly string Url;

    public LocalHttp(Func<HttpListenerRequest, HttpListenerResponse, string> handler)
    {
        int port = StandInServer.FreePort();
        Url = "http://127.0.0.1:" + port + "/";
        m_Listener.Prefixes.Add(Url);
        m_Listener.Start();
        new Thread(() =>
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body = handler(ctx.Request, ctx.Response) ?? "";
                byte[] b = Encoding.UTF8.GetBytes(body);
                try
                {
                    ctx.Response.OutputStream.Write(b, 0, b.Length);
                    ctx.Response.Close();
                }
                catch (Exception)
                {
                    // The listener was closed while answering (the test had what it needed).
                }
            }
        }) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        m_Listener.Close();
    }
}

/// <summary>
/// A stand-in server from stubs/ run as its own process on a free port of 127.0.0.1, ended on Dispose.
/// </summary>
public sealed class StandInServer : IDisposable
{
    readonly System.Diagnostics.Process m_Process;
    public readonly int Port;
    public readonly System.Text.StringBuilder Output = new System.Text.StringBuilder();

    public static string Repo
    {
        get
        {
            DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(d.FullName, "Game.sln")))
            {
                d = d.Parent;
            }
            return d.FullName;
        }
    }

    public static int FreePort()
    {
        System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public StandInServer(string name, params string[] args)
    {
        Port = FreePort();
        System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("dotnet");
        info.ArgumentList.Add(Path.Combine(Repo, "stubs", name, "bin", "Debug", "net10.0", name + ".dll"));
        info.ArgumentList.Add("--port");
        info.ArgumentList.Add(Port.ToString());
        foreach (string a in args)
        {
            info.ArgumentList.Add(a);
        }
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        m_Process = System.Diagnostics.Process.Start(info);
        m_Process.OutputDataReceived += (s, e) => { lock (Output) Output.AppendLine(e.Data); };
        m_Process.ErrorDataReceived += (s, e) => { lock (Output) Output.AppendLine(e.Data); };
        m_Process.BeginOutputReadLine();
        m_Process.BeginErrorReadLine();
        for (int i = 0; i < 300; i++)
        {
            try
            {
                using (new System.Net.Sockets.TcpClient("127.0.0.1", Port))
                {
                    return;
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
                Thread.Sleep(100);
            }
        }
        throw new InvalidOperationException(name + " did not start: " + Output);
    }

    public string Log
    {
        get
        {
            lock (Output)
            {
                return Output.ToString();
            }
        }
    }

    public void Dispose()
    {
        try
        {
            m_Process.Kill(true);
        }
        catch (InvalidOperationException)
        {
        }
        m_Process.WaitForExit(5000);
    }
}

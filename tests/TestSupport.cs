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
        m_Dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_Dir);
        Application.persistentDataPath = m_Dir;
        Application.platform = RuntimePlatform.Android;
        Application.isEditor = false;
        AndroidJavaObject.Calls.Clear();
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
        int port = 20000 + new System.Random().Next(20000);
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
                ctx.Response.OutputStream.Write(b, 0, b.Length);
                ctx.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        m_Listener.Close();
    }
}

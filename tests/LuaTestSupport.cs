using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the program as it starts itself: the patch stand-in serves the script packages built from the
/// shipped Lua modules (002_LuaInterface/lua) together with the test modules (tests/data/lua), and the
/// start scene runs until the version check has started Lua. Tests then go through LuaProxy.
/// </summary>
public abstract class LuaTest : EngineTest
{
    protected readonly StandInServer m_Patch;
    protected readonly List<string> m_Log = new List<string>();
    readonly Application.LogCallback m_OnLog;

    protected LuaTest()
    {
        m_OnLog = (text, stack, type) => { lock (m_Log) m_Log.Add(text); };
        Application.RegisterLogCallback(m_OnLog);
        string lua = Path.Combine(m_Dir, "lua");
        Copy(Path.Combine(StandInServer.Repo, "002_LuaInterface", "lua"), lua);
        Copy(Path.Combine(StandInServer.Repo, "tests", "data", "lua"), lua);
        m_Patch = new StandInServer("PatchServer", "--lua", lua, "--out", Path.Combine(m_Dir, "patch"));
        Start(m_Patch);
        if (!Engine.RunUntil(() => Logged("libs.resmgr.OnVersionCheck"), 3000))
        {
            throw new System.InvalidOperationException("Lua did not start:\n" + string.Join("\n", m_Log));
        }
    }

    protected bool Logged(string text)
    {
        lock (m_Log)
        {
            return m_Log.Contains(text);
        }
    }

    static void Copy(string from, string to)
    {
        if (!Directory.Exists(from))
        {
            return;
        }
        foreach (string f in Directory.GetFiles(from, "*.lua", SearchOption.AllDirectories))
        {
            string dst = Path.Combine(to, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(dst));
            File.Copy(f, dst, true);
        }
    }

    public override void Dispose()
    {
        Application.RegisterLogCallback(null);
        if (LuaProxy.HasInstance())
        {
            LuaProxy.GetInstance().Release();
        }
        m_Patch.Dispose();
        base.Dispose();
    }
}

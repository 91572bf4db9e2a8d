/*
 * Builds the whole start scene against a PatchServer process and watches the engine log for the
 * Lua version-check hook. The constructor starts that server over the test's own patch folder and
 * registers a callback that collects log text under a lock, which VersionChecked also takes.
 * Dispose unregisters the callback before it stops the server. The second test moves the served
 * config away, checks for the alert and the repeated config requests, and then puts the config
 * back.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
    readonly StandInServer m_Server;
    readonly List<string> m_Log = new List<string>();

    public StartTests()
    {
        // The server writes its patch tree under m_Dir/patch, which the second test edits in
        // place.
        m_Server = new StandInServer("PatchServer", "--out", Path.Combine(m_Dir, "patch"));
        Application.RegisterLogCallback((text, stack, type) => { lock (m_Log) m_Log.Add(text); });
    }

    public override void Dispose()
    {
        Application.RegisterLogCallback(null);
        m_Server.Dispose();
        base.Dispose();
    }

    bool VersionChecked()
    {
        lock (m_Log)
        {
            return m_Log.Contains("libs.resmgr.OnVersionCheck");
        }
    }

    [Fact]
    public void TheStartCountsTheLaunch_ChecksTheVersion_AndReachesTheLuaHook()
    {
        Launcher launcher = Start(m_Server);
        UITexture bg = launcher.m_BG.GetComponent<UITexture>();

        // Once the hook is logged, the launch count in collect_data, the 1280-wide background, the
        // HideSplash call and the saved script data package are all expected to be in place.
        Assert.True(Engine.RunUntil(VersionChecked, 3000), string.Join("\n", m_Log));
        Assert.Equal("1", ConfigIni.Get("collect_data", "LaunchGame"));
        Assert.Equal(1280, bg.mainTexture.width);
        Assert.Contains(AndroidJavaObject.Calls, c => c.Method == "HideSplash");
        Assert.True(File.Exists(VersionChecker.GetSavePath("script_data_zip")));
    }

    [Fact]
    public void WithoutAConfigOnTheServer_TheAlertShows_TheConfigIsAskedAgain_AndLuaStartsOnceItIsServed()
    {
        // A new device whose first asks find no config on the server.
        string config = Path.Combine(m_Dir, "patch", "patch", Config.GAME_NAME, "config.json");
        // Renaming instead of deleting keeps the file, so it can be moved back once the retries
        // are seen.
        File.Move(config, config + ".away");
        Start(m_Server);

        Assert.True(Engine.RunUntil(() => UIAlertView.thisGameObj != null, 3000), string.Join("\n", m_Log));
        Assert.Equal("无法连接服务器，请检查设备的网络", UIAlertView.thisGameObj.transform.Find("DescLab").GetComponent<UILabel>().text);
        // Splitting on the request line gives one part more than the number of requests, so more
        // than 2 parts means the config was asked for at least twice.
        Assert.True(Engine.RunUntil(() => m_Server.Log.Split("GET /patch/lq/config.json.gz").Length > 2, 3000), m_Server.Log);

        File.Move(config + ".away", config);
        Assert.True(Engine.RunUntil(VersionChecked, 3000), string.Join("\n", m_Log));
        // When the config is served again the check completes and the alert is expected to be
        // gone.
        Assert.Null(UIAlertView.thisGameObj);
    }
}

using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void TheStartCountsTheLaunch_ChecksTheVersion_AndReachesTheLuaHook()
    {
        string patch = Path.Combine(m_Dir, "patch");
        using (StandInServer server = new StandInServer("PatchServer", "--out", patch))
        {
            List<string> log = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => { lock (log) log.Add(text); };
            Application.RegisterLogCallback(onLog);
            try
            {
                Config.UPDATE_URL = "http://127.0.0.1:" + server.Port + "/";
                string app = Path.Combine(StandInServer.Repo, "002_LuaInterface");
                StartScene.Setup(Path.Combine(app, "assets"), Path.Combine(app, "Resources"), m_Dir);
                Launcher launcher = StartScene.Build();
                UITexture bg = launcher.m_BG.GetComponent<UITexture>();

                Assert.True(Engine.RunUntil(() => { lock (log) return log.Contains("libs.resmgr.OnVersionCheck"); }, 3000), string.Join("\n", log));
                Assert.Equal("1", ConfigIni.Get("collect_data", "LaunchGame"));
                Assert.Equal(1280, bg.mainTexture.width);
                Assert.Contains(AndroidJavaObject.Calls, c => c.Method == "HideSplash");
                Assert.True(File.Exists(VersionChecker.GetSavePath("script_data_zip")));
            }
            finally
            {
                Application.RegisterLogCallback(null);
            }
        }
    }

    [Fact]
    public void WithoutAConfigOnTheServer_TheAlertShows_TheConfigIsAskedAgain_AndLuaStartsOnceItIsServed()
    {
        string patch = Path.Combine(m_Dir, "patch");
        using (StandInServer server = new StandInServer("PatchServer", "--out", patch))
        {
            List<string> log = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => { lock (log) log.Add(text); };
            Application.RegisterLogCallback(onLog);
            try
            {
                // A new device whose first asks find no config on the server.
                string config = Path.Combine(patch, "patch", Config.GAME_NAME, "config.json");
                File.Move(config, config + ".away");
                Config.UPDATE_URL = "http://127.0.0.1:" + server.Port + "/";
                string app = Path.Combine(StandInServer.Repo, "002_LuaInterface");
                StartScene.Setup(Path.Combine(app, "assets"), Path.Combine(app, "Resources"), m_Dir);
                StartScene.Build();

                Assert.True(Engine.RunUntil(() => UIAlertView.thisGameObj != null, 3000), string.Join("\n", log));
                Assert.Equal("无法连接服务器，请检查设备的网络", UIAlertView.thisGameObj.transform.Find("DescLab").GetComponent<UILabel>().text);
                Assert.True(Engine.RunUntil(() => server.Log.Split("GET /patch/lq/config.json.gz").Length > 2, 3000), server.Log);

                File.Move(config + ".away", config);
                Assert.True(Engine.RunUntil(() => { lock (log) return log.Contains("libs.resmgr.OnVersionCheck"); }, 3000), string.Join("\n", log));
                Assert.Null(UIAlertView.thisGameObj);
            }
            finally
            {
                Application.RegisterLogCallback(null);
            }
        }
    }
}

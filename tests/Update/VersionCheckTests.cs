/*
 * Builds two patch trees from the shipped Lua that differ only in the value of t5.ver, and starts
 * the game against one build with packaged assets taken from the other. This lets each test
 * control which script packages are already local and which must come from the server. Serve runs
 * a PatchServer process over a copied Lua folder, and disposing it at once keeps only its built
 * files. AppAssets copies that build's version file and packages into the app assets. Results are
 * read from the collected log, the server's request log and VersionChecker's static fields.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Version check and hot update: the start's check against the patch stand-in, its script-only variant,
/// and the background download. The stand-in builds its script packages from the shipped Lua modules plus a
/// module t5.ver whose one value each test picks ("old", "new": the same length, so only the data
/// package changes, not the index).
/// </summary>
public class VersionCheckTests : EngineTest
{
    readonly List<string> m_Log = new List<string>();
    readonly Application.LogCallback m_OnLog;

    public VersionCheckTests()
    {
        // Messages are added under a lock on m_Log, the same lock that Logged and Log take.
        m_OnLog = (text, stack, type) => { lock (m_Log) m_Log.Add(text); };
        Application.RegisterLogCallback(m_OnLog);
    }

    public override void Dispose()
    {
        Application.RegisterLogCallback(null);
        // Lua is released only when an instance exists.
        if (LuaProxy.HasInstance())
        {
            LuaProxy.GetInstance().Release();
        }
        base.Dispose();
    }

    bool Logged(string text)
    {
        lock (m_Log)
        {
            // Matching by prefix means a hook line with arguments after its name still counts.
            return m_Log.Exists(s => s.StartsWith(text));
        }
    }

    string Log
    {
        get
        {
            lock (m_Log)
            {
                return string.Join("\n", m_Log);
            }
        }
    }

    static void Copy(string from, string to)
    {
        // Copies every file under from, keeping relative paths and creating folders. File.Copy
        // without overwrite throws if a target already exists, so each destination must be new.
        foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string dst = Path.Combine(to, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(dst));
            File.Copy(f, dst);
        }
    }

    /// <summary>
    /// The patch stand-in serving m_Dir/name, built from the shipped Lua and t5.ver = sValue.
    /// </summary>
    StandInServer Serve(string name, string sValue, params string[] args)
    {
        // Each build gets its own Lua copy named lua_name, so the old and new builds can sit side
        // by side in m_Dir.
        string lua = Path.Combine(m_Dir, "lua_" + name);
        Copy(Path.Combine(StandInServer.Repo, "002_LuaInterface", "lua"), lua);
        Directory.CreateDirectory(Path.Combine(lua, "t5"));
        // The module sets one string. The values used, old and new, have the same length.
        File.WriteAllText(Path.Combine(lua, "t5", "ver.lua"), "t5.ver.text = \"" + sValue + "\"\n");
        List<string> all = new List<string> { "--lua", lua, "--out", Path.Combine(m_Dir, name) };
        all.AddRange(args);
        return new StandInServer("PatchServer", all.ToArray());
    }

    string Patch(string name)
    {
        return Path.Combine(m_Dir, name, "patch", Config.GAME_NAME);
    }

    /// <summary>
    /// The version file that the build m_Dir/name lists in its config.
    /// </summary>
    string VersionText(string name)
    {
        // Reads the Version field of config.json and returns the text of the version_<Version>
        // file beside it.
        using (JsonDocument config = JsonDocument.Parse(File.ReadAllText(Path.Combine(Patch(name), "config.json"))))
        {
            return File.ReadAllText(Path.Combine(Patch(name), "version_" + config.RootElement.GetProperty("Version").GetString()));
        }
    }

    /// <summary>
    /// The app's packaged assets as shipped with the build m_Dir/name: its version as version.json and
    /// its script packages in the folder sub.
    /// </summary>
    string AppAssets(string name, string sub)
    {
        string assets = Path.Combine(m_Dir, "assets");
        Copy(Path.Combine(StandInServer.Repo, "002_LuaInterface", "assets"), assets);
        string text = VersionText(name);
        // The build's version text becomes the app's local version file, so the packaged assets
        // match that build exactly.
        File.WriteAllText(Path.Combine(assets, VersionChecker.LOCAL_VERSION_FILE), text);
        Directory.CreateDirectory(Path.Combine(assets, sub));
        using (JsonDocument version = JsonDocument.Parse(text))
        {
            // Each Bundle entry maps a package name to its hash, and the served file is name_hash.
            // For example, script_data_zip with hash h is copied as script_data_zip_h.
            foreach (JsonProperty p in version.RootElement.GetProperty("Bundle").EnumerateObject())
            {
                string file = p.Name + "_" + p.Value.GetString();
                File.Copy(Path.Combine(Patch(name), file), Path.Combine(assets, sub, file));
            }
        }
        return assets;
    }

    string ScriptValue()
    {
        LuaProxy.GetInstance().Require("t5.ver");
        // Requiring t5.ver and reading its text field shows which script package Lua actually
        // loaded.
        return (string)LuaProxy.GetInstance().GetTableDict("t5.ver")["text"];
    }

    [Fact]
    public void TheCheckUnpacksTheShippedPackage_DownloadsTheChangedOne_AndStartsLuaOnIt()
    {
        // Starting and disposing the old build leaves its output tree, which is used only as the
        // shipped assets.
        Serve("old", "old").Dispose();
        string assets = AppAssets("old", string.Empty);
        using (StandInServer server = Serve("new", "new"))
        {
            Start(server, assets);
            Assert.True(Engine.RunUntil(() => Logged("libs.resmgr.OnVersionCheck"), 3000), Log);
            // The info package is the same in both builds, so it is unpacked from assets and never
            // requested. Only the data package, which t5.ver changes, is downloaded.
            Assert.Equal(new[] { "script_info_zip" }, VersionChecker.m_UnpackBundle);
            Assert.Equal(new[] { "script_data_zip" }, VersionChecker.m_NeedDownload);
            Assert.Equal("new", ScriptValue());
            Assert.DoesNotContain("GET /patch/lq/script_info_zip", server.Log);
        }
    }

    [Fact]
    public void APackageWhoseMD5DoesNotMatch_IsDeletedAndAVersionError_AndTheCheckRunsAgain()
    {
        Serve("old", "old").Dispose();
        using (StandInServer server = Serve("new", "new"))
        {
            // The CDN serves the old data under the new data's name.
            string sNew = Directory.GetFiles(Patch("new"), "script_data_zip_*")[0];
            string sOld = Directory.GetFiles(Patch("old"), "script_data_zip_*")[0];
            // Overwriting the new data package with the old bytes keeps its name but no longer
            // matches its MD5.
            File.Copy(sOld, sNew, true);
            Start(server);

            Assert.True(Engine.RunUntil(() => VersionChecker.m_VersionError, 3000), Log);
            Assert.True(Logged("md5 mismatch script_data_zip"), Log);
            // The bad data file is deleted and the good info file stays. The check then runs
            // again, asks for the config at least twice, and never reaches the Lua hook.
            Assert.False(File.Exists(VersionChecker.GetSavePath("script_data_zip")));
            Assert.True(File.Exists(VersionChecker.GetSavePath("script_info_zip")));
            Assert.True(Engine.RunUntil(() => Logged("recheck version"), 3000), Log);
            Assert.True(Engine.RunUntil(() => server.Log.Split("GET /patch/lq/config.json.gz").Length > 2, 3000), server.Log);
            Assert.False(Logged("libs.resmgr.OnVersionCheck"));
        }
    }

    [Fact]
    public void TheScriptOnlyCheck_StartsLuaOnTheShippedScripts_AndMakesTheServerBundlesRuntimeOnes()
    {
        Serve("old", "old").Dispose();
        string assets = AppAssets("old", "luapatch");
        using (StandInServer server = Serve("new", "new"))
        {
            // As Launcher starts it for the tutorial fight: its checker object turned on instead.
            Config.m_DontCheck = true;
            Launcher launcher = Start(server, assets);
            launcher.m_VersionChecker2.SetActive(true);

            Assert.True(Engine.RunUntil(() => Logged("libs.resmgr.OnVersionCheck2"), 3000), Log);
            // Lua runs on the shipped old scripts, and no script package is requested from the
            // server. The runtime flag stays off, the local script_data_zip hash is the old
            // build's, and the server's RuntimeBundle table has no script_data_zip.
            Assert.Equal("old", ScriptValue());
            Assert.DoesNotContain("GET /patch/lq/script_", server.Log);
            Assert.False(RuntimeBundle.m_IsRT);
            Assert.Contains(VersionChecker.GetHash("script_data_zip"), VersionText("old"));
            Assert.False(VersionChecker.m_ServerVersion["RuntimeBundle"].Obj.ContainsKey("script_data_zip"));
        }
    }

    [Fact]
    public void TheScriptOnlyCheck_PassesOverThe32BitPackagesThatTheLocalVersionLists()
    {
        Serve("old", "old").Dispose();
        string assets = AppAssets("old", "luapatch");
        // The app's version also lists a 32-bit script package, which this build does not carry.
        string file = Path.Combine(assets, VersionChecker.LOCAL_VERSION_FILE);
        System.Text.Json.Nodes.JsonNode version = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(file));
        // The added entry names a package that has no file in the assets. The check is expected to
        // pass over it and still reach the hook on the old scripts.
        version["Bundle"]["script_data_zip_32"] = "0123456789abcdef0123456789abcdef";
        File.WriteAllText(file, version.ToJsonString());
        using (StandInServer server = Serve("new", "new"))
        {
            Config.m_DontCheck = true;
            Start(server, assets).m_VersionChecker2.SetActive(true);

            Assert.True(Engine.RunUntil(() => Logged("libs.resmgr.OnVersionCheck2"), 3000), Log);
            Assert.Equal("old", ScriptValue());
        }
    }

    [Fact]
    public void TheBackgroundDownload_TestsTheSpeed_ThrottlesTheDownload_AndReportsItsProgress()
    {
        // A site with a second runtime bundle of 200 KB that does not compress.
        string root = Path.Combine(m_Dir, "site");
        Copy(Path.Combine(StandInServer.Repo, "stubs", "PatchServer", "site"), root);
        // Random bytes from a fixed seed are the same on every run and do not compress, so the
        // time for the 200 KB bundle depends on the download speed.
        byte[] noise = new byte[200 * 1024];
        new System.Random(5).NextBytes(noise);
        Directory.CreateDirectory(Path.Combine(root, "RuntimeBundle", "big"));
        File.WriteAllBytes(Path.Combine(root, "RuntimeBundle", "big", "noise.bin"), noise);
        using (StandInServer server = Serve("new", "new", "--root", root))
        {
            Start(server);
            Assert.True(Engine.RunUntil(() => Logged("libs.resmgr.OnVersionCheck"), 3000), Log);

            RuntimeBundle.StartDownload();
            Assert.True(Engine.RunUntil(() => Logged("start auto download"), 3000), Log);
            // The measured speed must lie above m_DefaultSpeed and be at most 100 KB.
            Assert.InRange(RuntimeBundle.m_Speed, RuntimeBundle.m_DefaultSpeed + 1, 100 * 1024);
            Stopwatch watch = Stopwatch.StartNew();
            // Progress strictly between 0 and 1 shows a partial download, and then SetTarget is
            // called for big.
            Assert.True(Engine.RunUntil(() => RuntimeBundle.GetProgress("big") > 0, 3000), Log);
            Assert.True(RuntimeBundle.GetProgress("big") < 1f);
            Assert.False(RuntimeBundle.HasDownloaded("big"));
            RuntimeBundle.SetTarget("big");

            Assert.True(Engine.RunUntil(() => RuntimeBundle.HasDownloaded("big") && RuntimeBundle.HasDownloaded("blank"), 20000), Log);
            // Finishing big and blank is expected to take more than 1.5 s. Big is fetched with one
            // request, its saved file's MD5 matches the version hash, and its progress ends at
            // exactly 1.
            Assert.True(watch.Elapsed.TotalSeconds > 1.5);
            Assert.Equal(1, server.Log.Split("GET /patch/lq/rt/big_").Length - 1);
            Assert.Equal(VersionChecker.GetHash("big"), MD5Util.FileMD5(VersionChecker.GetSavePath("big")).ToLower());
            Assert.Equal(1f, RuntimeBundle.GetProgress("big"));
        }
    }
}

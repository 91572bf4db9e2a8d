/*
 * Exercises two jobs that run once Lua is up: the server-info refresh, and HTTP requests that Lua
 * starts through WWWTask. Both jobs report through libs.resmgr hooks, which the tests find in the
 * log collected by the LuaTest base. The refresh test edits the served config to point at a new
 * server list and at a version that has no file. The request test runs a LocalHttp handler with a
 * redirect, a 404 and a slow target.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The update and HTTP jobs once Lua runs: the server info refresh and HTTP requests for Lua (libs.resmgr
/// hooks).
/// </summary>
public class LuaHttpTests : LuaTest
{
    [Fact]
    public void TheRefreshTakesAChangedServerList_LeavesTheVersion_AndTellsLua()
    {
        string patch = Path.Combine(m_Dir, "patch", "patch", Config.GAME_NAME);
        string sList = "[{\"name\": \"refreshed\"}]";
        // The list's name is the lower-case hex MD5 of its UTF-8 text, and the edited config
        // refers to it by that name.
        string sMd5 = System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(sList))).ToLowerInvariant();
        File.WriteAllText(Path.Combine(patch, "serverlist_" + sMd5), sList);
        // The config now also names a version that does not exist: a refresh must not fetch it.
        string sVersionHash = VersionChecker.m_VersionHash;
        string sConfig = File.ReadAllText(Path.Combine(patch, "config.json"));
        // The config's version hash is replaced with 0123, for which no version file exists.
        File.WriteAllText(Path.Combine(patch, "config.json"), sConfig.Replace(VersionChecker.m_ServerListHash, sMd5).Replace(sVersionHash, "0123"));

        // The refresh is expected to log the new list and the notice and to adopt the new list
        // hash. It must keep the old version hash and never request version_0123.
        SrvInfoRefresher.RefreshSrvInfo();
        Assert.True(Engine.RunUntil(() => Logged("server list " + sList), 3000), string.Join("\n", m_Log));
        Assert.True(Logged("notice " + VersionChecker.m_GongGao));
        Assert.Equal(sMd5, VersionChecker.m_ServerListHash);
        Assert.Equal(sVersionHash, VersionChecker.m_VersionHash);
        Assert.DoesNotContain("version_0123", m_Patch.Log);
        // Unity's Destroy takes effect at the end of a frame, so one step is needed before the
        // refresher's global object is gone.
        Engine.Step();
        Assert.Null(GameObject.Find(SrvInfoRefresher.GLOBAL_OBJECT));
    }

    [Fact]
    public void ARequestFollowsARedirect_AnswersEveryIndexQueuedOnIt_AndAFailureAnswersNil()
    {
        int iFirst = 0;
        string sBase = null;
        using (LocalHttp http = new LocalHttp((req, rsp) =>
        {
            if (req.Url.AbsolutePath == "/first")
            {
                Interlocked.Increment(ref iFirst);
                rsp.Redirect(sBase + "second");
                return string.Empty;
            }
            if (req.Url.AbsolutePath == "/missing")
            {
                rsp.StatusCode = 404;
                return "no";
            }
            if (req.Url.AbsolutePath == "/second")
            {
                // Still being answered when the redirect to it comes back.
                Thread.Sleep(500);
            }
            return "answer " + req.Url.AbsolutePath;
        }))
        {
            sBase = http.Url;
            // Indices 1 and 2 share one URL and are queued on a single request, so /first is hit
            // once. Index 3 gets a 404 and is answered with nil. Index 4 asks /second directly,
            // and all three successful indices get its answer.
            LuaProxy.GetInstance().DoString("local WWWTask = luanet.import_type('WWWTask')\n"
                + "WWWTask.StartWWWTask('" + sBase + "first', 1, nil)\n"
                + "WWWTask.StartWWWTask('" + sBase + "first', 2, nil)\n"
                + "WWWTask.StartWWWTask('" + sBase + "missing', 3, nil)\n"
                + "WWWTask.StartWWWTask('" + sBase + "second', 4, nil)");
            Assert.True(Engine.RunUntil(() => Logged("libs.resmgr.OnWWWTask 2 answer /second") && Logged("libs.resmgr.OnWWWTask 3 nil"), 3000), string.Join("\n", m_Log));
            Assert.True(Logged("libs.resmgr.OnWWWTask 1 answer /second"));
            Assert.True(Logged("libs.resmgr.OnWWWTask 4 answer /second"));
            Assert.Equal(1, iFirst);
            // After every answer, both bookkeeping maps are expected to be empty, so no URL or
            // redirect stays queued.
            Assert.Empty(WWWTask.m_Url2IdxList);
            Assert.Empty(WWWTask.m_UrlRedirect2);
        }
    }
}

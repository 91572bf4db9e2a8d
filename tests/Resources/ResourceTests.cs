/*
 * Two test classes for ResourceManager and ResourceLoader. ResourceTests runs with Lua started and
 * works with the bundle "blank" from the patch server: SavePath is where the loader keeps it, and
 * Served is the server's copy that tests copy or overwrite. Results of asynchronous loads are read
 * from libs.resmgr log lines. ResourceLocalTests runs without Lua and points Resources.Root at
 * test data until Dispose. It covers animation binding, caching, dependencies and textures from
 * the save path. Both check reference counts that fall to zero once the owning object is
 * destroyed.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Resource loading against the patch stand-in: its runtime bundle "blank"
/// (stubs/PatchServer/site/RuntimeBundle/blank, holding Prefabs/Blank, which its ResInPack.json puts in "blank")
/// and the app's Resources.
/// </summary>
public class ResourceTests : LuaTest
{
    const string Blank = "Prefabs/Blank";

    public ResourceTests()
    {
        ResourceLoader.UnloadAllAssetBundle();
    }

    string SavePath { get { return VersionChecker.GetSavePath("blank"); } }

    // The bundle file as the stand-in serves it.
    string Served { get { return Path.Combine(m_Dir, "patch", "patch", Config.GAME_NAME, "rt", VersionChecker.GetSaveName("blank")); } }

    [Fact]
    public void GetResourceLoadsFromSavedBundleAndDestroyReleasesBundle()
    {
        // With the served bundle already at SavePath, GetResource loads it at once, without a
        // download.
        File.Copy(Served, SavePath);
        GameObject owner = new GameObject("owner");

        GameObject prefab = ResourceManager.GetResource(Blank, owner) as GameObject;

        Assert.Equal("Blank", prefab.name);
        Assert.Equal(1, ResourceManager.RefCount(Blank));
        Assert.Equal(1, ResourceLoader.m_AssetBundleCnt["blank"]);
        // One frame after the owner is destroyed, the resource count and the bundle's entry are
        // gone; the bundle itself stays loaded until CleanupAssetBundle.
        Object.Destroy(owner);
        Engine.RunFrames(1);
        Assert.Equal(0, ResourceManager.RefCount(Blank));
        Assert.False(ResourceLoader.m_AssetBundleCnt.ContainsKey("blank"));
        ResourceLoader.CleanupAssetBundle();
        Assert.Null(ResourceLoader.GetAssetBundle("blank"));
        Assert.False(ResourceManager.HasLoadedResource(Blank));
    }

    [Fact]
    public void LoadImmediateTakesOverPendingLoaderOfSamePack()
    {
        // The async request starts before the bundle file exists. The synchronous GetResource then
        // finds the file and takes over the pending loader, which is gone afterwards while Lua
        // still hears of the load.
        ResourceManager.AsyncGetResource(Blank);
        File.Copy(Served, SavePath);

        Assert.NotNull(ResourceManager.GetResource(Blank, new GameObject("owner")));

        Assert.True(Logged("libs.resmgr.OnAsyncGetResource " + Blank));
        Assert.Null(ResourceLoader.GetLoader(Blank));
        Assert.Equal(1, ResourceManager.RefCount(Blank));
    }

    [Fact]
    public void CreatePrefabCloneFromResourcesHoldsReferenceUntilDestroyed()
    {
        GameObject parent = new GameObject("UI Root");

        // Loads from the app's Resources and parents the clone under parent.
        GameObject tips = ResourceManager.CreatePrefabClone("Prefabs/UI/UIMSGTips", "tips", parent);

        Assert.Same(parent.transform, tips.transform.parent);
        Assert.NotNull(tips.transform.Find("LabTitle").GetComponent<UILabel>());
        Assert.Equal(1, ResourceManager.RefCount("Prefabs/UI/UIMSGTips"));
        Object.Destroy(parent);
        Engine.RunFrames(1);
        Assert.Equal(0, ResourceManager.RefCount("Prefabs/UI/UIMSGTips"));
    }

    [Fact]
    public void AsyncGetResourceDownloadsMissingBundleThenCallsLua()
    {
        ResourceManager.AsyncGetResource(Blank);

        Assert.True(Engine.RunUntil(() => Logged("libs.resmgr.OnAsyncGetResource " + Blank), 3000));
        // The bundle is fetched with a .gz suffix from the patch path under lq, and the server's
        // log line ends with status 200.
        Assert.Contains("GET /patch/lq/rt/" + VersionChecker.GetSaveName("blank") + ".gz 200", m_Patch.Log);
        Assert.True(File.Exists(SavePath));
        // The reference is held only while Lua is called.
        Assert.Equal(0, ResourceManager.RefCount(Blank));
        Assert.True(ResourceManager.HasLoadedResource(Blank));
    }

    [Fact]
    public void DownloadWhoseMD5DoesNotMatchIsDeletedAndFails()
    {
        // Overwriting the served file makes its MD5 differ from the one listed for blank, so the
        // saved download is deleted.
        File.WriteAllText(Served, "not the listed bundle");

        ResourceManager.AsyncGetResource(Blank);

        Assert.True(Engine.RunUntil(() => Logged("libs.resmgr.OnAsyncGetResourceFailed " + Blank), 3000));
        Assert.False(File.Exists(SavePath));
        Assert.False(Logged("libs.resmgr.OnAsyncGetResource " + Blank));
    }

    [Fact]
    public void DownloadWhoseMirrorsAllFailReachesLuaAsFailure()
    {
        // FreePort gives a port with nothing listening, so every request fails; finally clears the
        // URL again with SetPatchUrl(string.Empty).
        ResourceLoader.SetPatchUrl("http://127.0.0.1:" + StandInServer.FreePort() + "/patch/lq/");
        try
        {
            ResourceManager.AsyncGetResource(Blank);

            Assert.True(Engine.RunUntil(() => Logged("libs.resmgr.OnAsyncGetResourceFailed " + Blank), 300));
            Assert.Null(ResourceLoader.GetLoader(Blank));
        }
        finally
        {
            ResourceLoader.SetPatchUrl(string.Empty);
        }
    }

    [Fact]
    public void CancelByKeyStopsLoaderMidDownload()
    {
        // The key "Blank" matches the loader for Prefabs/Blank and raises its priority to High, as
        // the next assert reads back.
        ResourceLoader.AddThreadPriorityKey("Blank", ThreadPriority.High);
        ResourceManager.AsyncGetResource(Blank);
        Assert.Equal(ThreadPriority.High, ResourceLoader.GetLoader(Blank).m_Priority);
        Engine.RunFrames(1);

        // Cancelling by the pack name "blank" after one frame removes the loader, so Lua gets the
        // Removed callback and no file is saved.
        ResourceLoader.CancelLoaderByKey("blank");
        Engine.RunFrames(60);

        ResourceLoader.ClearThreadPriorityKey();
        Assert.True(Logged("libs.resmgr.OnAsyncGetResourceRemoved " + Blank));
        Assert.Null(ResourceLoader.GetLoader(Blank));
        Assert.False(Logged("libs.resmgr.OnAsyncGetResource " + Blank));
        Assert.False(File.Exists(SavePath));
    }

    [Fact]
    public void AsyncLoadLevelAsksLuaThenLoadsAndReports()
    {
        // The level is reported to Lua as Scenes/t9town, together with the 3 and the true that
        // were passed.
        ResourceManager.LoadLevel("t9town", 3, true);

        Assert.True(Engine.RunUntil(() => Logged("libs.resmgr.OnMyLevelLoad Scenes/t9town 3 true"), 300));
        Assert.Equal("t9town", Application.loadedLevelName);
    }

    [Fact]
    public void AsyncTaskCallsLuaForEachQueuedIndexThenGoes()
    {
        // Two tasks share the object t9tasks; its AsyncTask component is removed once both indexes
        // have reached Lua.
        AsyncTask.StartAsyncTask(1, "t9tasks", "libs.resmgr.OnAsyncTask");
        AsyncTask.StartAsyncTask(2, "t9tasks", "libs.resmgr.OnAsyncTask");

        Assert.True(Engine.RunUntil(() => Logged("libs.resmgr.OnAsyncTask 2"), 60));
        Assert.True(Logged("libs.resmgr.OnAsyncTask 1"));
        Engine.RunFrames(2);
        Assert.Null(GameObject.Find("t9tasks").GetComponent<AsyncTask>());
    }
}

/// <summary>
/// Resource loading without Lua: test resources in tests/data/t9/Resources, textures in the save path.
/// </summary>
public class ResourceLocalTests : EngineTest
{
    /// <summary>
    /// Captured at construction so Dispose can restore the static Resources.Root.
    /// </summary>
    readonly string m_Root = Resources.Root;

    public ResourceLocalTests()
    {
        Resources.Root = Path.Combine(StandInServer.Repo, "tests", "data", "t9", "Resources");
        VersionChecker.m_ServerVersion = null;
        VersionChecker.m_LocalVersion = null;
        ResourceManager.CleanUp();
    }

    public override void Dispose()
    {
        Resources.Root = m_Root;
        base.Dispose();
    }

    // A model whose ModelAniPath names one clip and the prefab it comes from.
    static Animation AniModel(string sClip, string sPath)
    {
        GameObject model = new GameObject("model");
        // The model stays inactive while ModelAniPath is filled, so the code that runs on
        // activation sees the one clip and path.
        model.SetActive(false);
        Animation anim = model.AddComponent<Animation>();
        ModelAniPath path = model.AddComponent<ModelAniPath>();
        path.m_AniName.Add(sClip);
        path.m_AniPath.Add(sPath);
        model.SetActive(true);
        return anim;
    }

    [Fact]
    public void BindAllAniLoadsEachClipOntoTheModel()
    {
        Animation anim = AniModel("run", "Anis/t9_run");

        ResourceManager.BindAllAni(anim.gameObject);

        // The clip arrives asynchronously, so the test waits until anim["run"] exists.
        Assert.True(Engine.RunUntil(() => anim["run"] != null, 60));
        Assert.Equal(1, ResourceManager.RefCount("Anis/t9_run"));
    }

    [Fact]
    public void AniPrefabWithoutTheClipGivesBackItsReferenceOnce()
    {
        // A prefab of two clips, neither named "walk", that a holder keeps loaded.
        Directory.CreateDirectory(Path.Combine(m_Dir, "Anis"));
        // A JSON prefab naming t9_pair and its clips run and jump, written under m_Dir, which then
        // becomes Resources.Root.
        File.WriteAllText(Path.Combine(m_Dir, "Anis", "t9_pair.prefab"), "{\"name\": \"t9_pair\", \"clips\": [\"run\", \"jump\"]}");
        Resources.Root = m_Dir;
        Assert.NotNull(ResourceManager.GetResource("Anis/t9_pair", new GameObject("holder")));
        Animation anim = AniModel("walk", "Anis/t9_pair");

        ResourceManager.BindAni(anim, "walk", false);
        Object.Destroy(anim.gameObject);
        Engine.RunFrames(1);

        // Only the holder's reference remains: binding walk from a prefab without that clip took
        // one reference and gave it back once.
        Assert.Equal(1, ResourceManager.RefCount("Anis/t9_pair"));
    }

    [Fact]
    public void CachedResourceKeepsItsCountWithoutAnObject()
    {
        // Cached with no owning object; CheckReleaseRes then releases nothing and the count stays
        // at 1.
        ResourceManager.CacheResource("Anis/t9_run");

        Assert.True(Engine.RunUntil(() => ResourceManager.HasLoadedResource("Anis/t9_run"), 60));
        Assert.Equal(0, ResourceManager.CheckReleaseRes());
        Assert.Equal(1, ResourceManager.RefCount("Anis/t9_run"));
    }

    [Fact]
    public void DestroyingDependentObjectCancelsItsTextureLoad()
    {
        GameObject go = new GameObject("dep");
        UITexture tex = go.AddComponent<UITexture>();
        Dependence dep = go.AddComponent<Dependence>();
        dep.AddUITexture(tex, "Textures/t9_missing");

        ResourceManager.BindDependencies(dep);
        Assert.NotNull(ResourceLoader.GetLoader("Textures/t9_missing"));
        Object.Destroy(go);
        Engine.RunFrames(1);

        Assert.Null(ResourceLoader.GetLoader("Textures/t9_missing"));
    }

    [Fact]
    public void AtlasThatFailsToLoadLeavesTheTexturesBound()
    {
        GameObject go = new GameObject("dep");
        Dependence dep = go.AddComponent<Dependence>();
        dep.AddUIAtlas(go.AddComponent<UIAtlas>(), "Atlas/t9_missing");
        dep.AddUITexture(go.AddComponent<UITexture>(), "Textures/t9_missing");

        ResourceManager.BindDependencies(dep);

        Assert.NotNull(ResourceLoader.GetLoader("Textures/t9_missing"));
    }

    [Fact]
    public void TextureFromSavePathUnder100PixelsIsDeleted()
    {
        Directory.CreateDirectory(Config.CACHE_SAVE_PATH);
        // PNGs of 200 and 50 pixels: the loader returns the large one and deletes the small one,
        // which is under 100 pixels.
        File.WriteAllBytes(Config.CACHE_SAVE_PATH + "big.png", Png(200));
        File.WriteAllBytes(Config.CACHE_SAVE_PATH + "small.png", Png(50));

        Assert.Equal(200, ResourceLoader.LoadTextureFromSavePath("big.png").width);
        Assert.Null(ResourceLoader.LoadTextureFromSavePath("small.png"));
        Assert.False(File.Exists(Config.CACHE_SAVE_PATH + "small.png"));
    }

    // A PNG signature and IHDR chunk of the given square size.
    static byte[] Png(int size)
    {
        // 33 bytes: 8-byte signature, length 13, IHDR, 13 data bytes and a 4-byte CRC left zero.
        byte[] b = new byte[33];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(b, 0);
        // Width is bytes 16 to 19 and height 20 to 23, big-endian; only the low two bytes are
        // written, so Png(200) gives 0x00,0xC8 in each.
        b[18] = (byte)(size >> 8);
        b[19] = (byte)size;
        b[22] = (byte)(size >> 8);
        b[23] = (byte)size;
        return b;
    }
}

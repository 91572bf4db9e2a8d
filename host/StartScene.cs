using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Does the engine's part at start-up: sets the engine settings, builds the start scene in code (the
/// objects and the public fields that the scene sets) and runs the frame loop.
/// </summary>
public static class StartScene
{
    /// <summary>
    /// Points the engine at the app's packaged assets and a folder for its saved data, and hands it
    /// the start scene as the level "Main", which a reload builds again.
    /// </summary>
    public static void Setup(string assetsPath, string resourcesPath, string dataPath)
    {
        Engine.Reset();
        Application.platform = RuntimePlatform.Android;
        Application.isEditor = false;
        Application.persistentDataPath = dataPath;
        Application.temporaryCachePath = Path.Combine(dataPath, "cache");
        Application.streamingAssetsPath = assetsPath;
        AndroidJavaObject.AssetsPath = assetsPath;
        Resources.Root = resourcesPath;
        Application.LevelBuilders["Main"] = () => Build();
        Directory.CreateDirectory(dataPath);
    }

    /// <summary>
    /// The start scene: the NGUI root that alerts go under, the loading tip, the launcher and the
    /// objects its fields reference. The checkers start inactive; the launcher turns one of them on.
    /// </summary>
    public static Launcher Build()
    {
        GameObject uiRoot = new GameObject("UI Root");
        GameObject tip = new GameObject("MainTip", typeof(UILoadingTip));
        tip.transform.parent = uiRoot.transform;
        UILoadingTip mainTip = tip.GetComponent<UILoadingTip>();
        mainTip.m_LblTip = new GameObject("LblTip", typeof(UILabel)).GetComponent<UILabel>();
        mainTip.m_LblTip.transform.parent = tip.transform;
        mainTip.m_FrameList = new UISprite[8];
        for (int i = 0; i < mainTip.m_FrameList.Length; i++)
        {
            mainTip.m_FrameList[i] = new GameObject("Frame" + i, typeof(UISprite)).GetComponent<UISprite>();
            mainTip.m_FrameList[i].transform.parent = tip.transform;
        }

        GameObject main = new GameObject("Main");
        main.SetActive(false);

        GameObject bg = new GameObject("BG", typeof(UITexture));
        GameObject logo = new GameObject("logo", typeof(UITexture));
        logo.transform.parent = bg.transform;
        GameObject bg2 = new GameObject("BG2", typeof(UITexture));
        bg2.SetActive(false);

        GameObject checker = new GameObject("VersionChecker");
        checker.SetActive(false);
        checker.AddComponent<VersionChecker>().m_MainTip = mainTip;
        GameObject checker2 = new GameObject(VersionChecker2.VERSIONCHECKER_OBJECT);
        checker2.SetActive(false);
        checker2.AddComponent<VersionChecker2>();

        GameObject eff1 = new GameObject("Eff1");
        GameObject eff2 = new GameObject("Eff2");

        GameObject go = new GameObject("Launcher");
        go.SetActive(false);
        Launcher launcher = go.AddComponent<Launcher>();
        launcher.m_Main = main;
        launcher.m_BG = bg;
        launcher.m_BG2 = bg2;
        launcher.m_VersionChecker = checker;
        launcher.m_VersionChecker2 = checker2;
        launcher.m_Eff1 = eff1;
        launcher.m_Eff2 = eff2;
        go.SetActive(true);
        return launcher;
    }

    public static int Main(string[] args)
    {
        string root = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
        string data = args.Length > 1 ? args[1] : Path.Combine(root, "run", "data");
        int frames = args.Length > 2 ? int.Parse(args[2]) : 300;
        Setup(Path.Combine(root, "002_LuaInterface", "assets"), Path.Combine(root, "002_LuaInterface", "Resources"), data);
        Build();
        Engine.FrameSleepMs = 10;
        Engine.RunFrames(frames);
        return 0;
    }
}

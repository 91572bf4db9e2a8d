/*
 * Checks which channel classes PlatformInterface builds from the platform info file in the assets
 * directory, and which it falls back to without that file. AssertChannel ties the names together:
 * the platform class, a message component and a game-specific GamePlatform component on
 * PLATFORM_MESSAGE_OBJECT, plus the app id. The test points AndroidJavaObject.AssetsPath at its
 * own directory and Dispose restores the saved path.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class ChannelSelectionTests : EngineTest
{
    readonly string m_Assets = AndroidJavaObject.AssetsPath;

    static void AssertChannel(PlatformInterface p, string platform, string game, string appId)
    {
        GameObject go = GameObject.Find(PlatformInterface.PLATFORM_MESSAGE_OBJECT);
        // For platform "MeldarixWindows" and game "SJ" this expects MeldarixWindowsPlatform,
        // MeldarixWindowsPlatformMessage and SJMeldarixWindowsGamePlatform.
        Assert.Equal(platform + "Platform", p.GetType().Name);
        Assert.Same(go.GetComponent(platform + "PlatformMessage"), PlatformInterface.GetMessageObject());
        Assert.NotNull(go.GetComponent(game + platform + "GamePlatform"));
        Assert.Equal(appId, p.GetAppInfo().m_AppId);
    }

    [Fact]
    public void CreatesTheChannelThatThePlatformInfoFileNames_OrTheBuiltInDefaults()
    {
        string assets = Path.Combine(m_Dir, "assets");
        Directory.CreateDirectory(assets);
        AndroidJavaObject.AssetsPath = assets;
        // The file starts with a UTF-8 byte order mark and has spaces around the first "=", so the
        // reader has to cope with both.
        File.WriteAllText(Path.Combine(assets, Config.PLATFORM_INFO_PATH),
            "GameName = SJ\nOS=Android\nPlatformName=Vivo\nYWChannelCode=Vivo001\nPackageName=com.example.vivo\n",
            new UTF8Encoding(true));

        PlatformInterface p = PlatformInterface.InitSharedInstanceByConfigFile();
        AssertChannel(p, "VivoAndroid", "SJ", "VIVO_APP_ID");
        Assert.Equal("Vivo001", p.GetAppInfo().m_ChannelCode);
        Assert.Equal("com.example.vivo", p.GetPackageName());

        // Without the file: the editor builds the Meldarix Windows channel, a player the internal test one.
        File.Delete(Path.Combine(assets, Config.PLATFORM_INFO_PATH));
        // Engine.Reset between builds keeps objects from the previous channel from being found by
        // the next AssertChannel.
        Engine.Reset();
        Application.isEditor = true;
        AssertChannel(PlatformInterface.InitSharedInstanceByConfigFile(), "MeldarixWindows", "SJ", "MELDARIX_APP_ID");
        Engine.Reset();
        Application.isEditor = false;
        AssertChannel(PlatformInterface.InitSharedInstanceByConfigFile(), "InternalTest", "LQ", string.Empty);
        Engine.Reset();
        AssertChannel(PlatformInterface.InitXinShouFightPlatform(), "MeldarixXinShouFight", "Game", string.Empty);
    }

    public override void Dispose()
    {
        AndroidJavaObject.AssetsPath = m_Assets;
        base.Dispose();
    }
}

/*
 * Writes two keys to one PlatformData file and reads both back. It then deletes one key and
 * expects an empty string for it.
 */
using System.IO;
using Xunit;

public class PlatformDataTests : EngineTest
{
    [Fact]
    public void ValueSurvivesSaveAndLoad_AndIsNotStoredAsPlainText()
    {
        PlatformData.Set("/platform/data.cfg", "account", "player-7");
        PlatformData.Set("/platform/data.cfg", "profile", "{\"level\":3}");

        Assert.Equal("player-7", PlatformData.Get("/platform/data.cfg", "account"));
        Assert.Contains("\"level\":3", PlatformData.Get("/platform/data.cfg", "profile"));
        // The /platform/data.cfg path lands under m_Dir, and the raw text of that file must not
        // contain the written value.
        Assert.DoesNotContain("player-7", File.ReadAllText(m_Dir + "/platform/data.cfg"));

        PlatformData.Del("/platform/data.cfg", "account");
        Assert.Equal(string.Empty, PlatformData.Get("/platform/data.cfg", "account"));
    }
}

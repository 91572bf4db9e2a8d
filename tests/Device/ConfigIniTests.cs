/*
 * Checks ConfigIni's delayed saving: Set and Del change an in-memory JSON object per file name and
 * queue that file, queued files reach disk one at a time over frames, and RawSave and RawRead
 * handle byte files. Each test clears m_SaveList first so files queued by earlier tests don't
 * change the timing. Clearing m_FileName2JSON after Engine.Reset drops the cache, so Get must read
 * the files from disk as after a restart.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ConfigIniTests : EngineTest
{
    [Fact]
    public void QueuedFilesAreSavedOneASecond_AndKeepTheirValuesAcrossARestart()
    {
        ConfigIni.m_SaveList.Clear();
        ConfigIni.Set("settings", "music", "0");
        ConfigIni.Set("settings", "role", "{\"id\":7}");
        ConfigIni.Set("account", "name", "player-7");
        ConfigIni.Del("settings", "music");
        ConfigIni.RawSave("voice/last.bin", new byte[] { 1, 2, 3 });
        string settings = Config.CONFIG_SAVE_PATH + "settings";
        string account = Config.CONFIG_SAVE_PATH + "account";

        // After 25 frames nothing is written; by frame 35 the first queued file, settings, is on
        // disk but account is not; account appears only after 30 more frames.
        Engine.RunFrames(25);
        Assert.False(File.Exists(settings));
        Engine.RunFrames(10);
        Assert.True(File.Exists(settings));
        Assert.False(File.Exists(account));
        Engine.RunFrames(30);
        Assert.True(File.Exists(account));

        // A restart: the scene goes and the process's cache with it; the values come from the files.
        Engine.Reset();
        ConfigIni.m_FileName2JSON.Clear();
        Assert.Equal("player-7", ConfigIni.Get("account", "name"));
        // Spaces are removed because the stored JSON string may come back re-serialised with
        // spaces.
        Assert.Equal("{\"id\":7}", ConfigIni.Get("settings", "role").Replace(" ", ""));
        // The key deleted before saving reads back as an empty string.
        Assert.Equal(string.Empty, ConfigIni.Get("settings", "music"));
        Assert.Equal(new byte[] { 1, 2, 3 }, ConfigIni.RawRead("voice/last.bin"));
        Assert.Null(ConfigIni.RawRead("voice/none.bin"));
    }

    [Fact]
    public void ANewObjectSavedForAFileAlreadyRead_IsWritten_AndEveryQueuedFileIsWrittenAtQuit()
    {
        Directory.CreateDirectory(Config.CONFIG_SAVE_PATH);
        ConfigIni.m_SaveList.Clear();
        // This Get loads account into the cache first, so the Save2File below replaces an object
        // that was already read.
        Assert.Equal(string.Empty, ConfigIni.Get("account", "name"));
        ConfigIni.Save2File("account", Boomlagoon.JSON.JSONObject.Parse("{\"name\":\"player-8\"}"));
        ConfigIni.Set("settings", "music", "1");

        // Quit within the first second: the saver object goes before its first delayed save.
        Engine.Reset();
        // Reset happens before the first delayed save, yet both values come back, so the queued
        // files are written when the saver goes.
        ConfigIni.m_FileName2JSON.Clear();
        Assert.Equal("player-8", ConfigIni.Get("account", "name"));
        Assert.Equal("1", ConfigIni.Get("settings", "music"));
    }

    [Fact]
    public void SaveNowWritesAtOnce_AndAFileThatIsNotJsonIsDroppedAndStartedAfresh()
    {
        Directory.CreateDirectory(Config.CONFIG_SAVE_PATH);
        File.WriteAllText(Config.CONFIG_SAVE_PATH + "opencg", "run=1");

        // "run=1" is not JSON: Get returns an empty string and the file is deleted.
        Assert.Equal(string.Empty, ConfigIni.Get("opencg", "run"));
        Assert.False(File.Exists(Config.CONFIG_SAVE_PATH + "opencg"));

        ConfigIni.m_SaveList.Clear();
        ConfigIni.Set("opencg", "run", "1");
        // SaveNow writes without waiting any frames, so the value is readable right after the
        // cache is cleared.
        ConfigIni.SaveNow();
        ConfigIni.m_FileName2JSON.Clear();
        Assert.Equal("1", ConfigIni.Get("opencg", "run"));
    }
}

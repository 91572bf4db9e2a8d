/*
 * Drives the voice chat components Speak, Speak2, Speak3 and SelectYuYin from Lua against a local
 * voice server, which the constructor maps the recognition host to and Dispose unmaps. Record adds
 * a component from Lua, gives it a token, starts recording, feeds samples to Microphone and ends
 * the recording. Results are read from log lines, and t10.capture hooks keep a Lua callback's
 * arguments so the test can fetch the played AudioClip. The recorded sound is a 440 Hz sine at
 * 16000 samples a second, so played audio can be compared sample by sample.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class VoiceChatTests : LuaTest
{
    readonly StandInServer m_Voice;
    readonly string m_Url;

    public VoiceChatTests()
    {
        m_Voice = new StandInServer("VoiceServer");
        WWW.HostMap["vop.baidu.com"] = "127.0.0.1:" + m_Voice.Port;
        m_Url = "http://127.0.0.1:" + m_Voice.Port + "/voice";
    }

    public override void Dispose()
    {
        WWW.HostMap.Remove("vop.baidu.com");
        m_Voice.Dispose();
        base.Dispose();
    }

    // The token the recognition service hands out, as the Lua side fetches it; valid for a day.
    string TokenArgs()
    {
        using (HttpClient http = new HttpClient())
        {
            // The token comes from the server's oauth path; .Result blocks until the answer
            // arrives.
            string json = http.GetStringAsync("http://127.0.0.1:" + m_Voice.Port + "/oauth/2.0/token?grant_type=client_credentials&client_id=demo&client_secret=demo").Result;
            string token = JsonDocument.Parse(json).RootElement.GetProperty("access_token").GetString();
            // Builds Lua argument text: the quoted token and an expiry 86400 seconds from now.
            return "'" + token + "', " + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 86400);
        }
    }

    static float[] Tone(int count)
    {
        float[] s = new float[count];
        for (int i = 0; i < s.Length; i++)
        {
            // Amplitude 0.5 at 16000 Hz; for example, i = 0 gives 0, and i = 9 gives
            // sin(2π·440·9/16000) × 0.5, about 0.498.
            s[i] = (float)(0.5 * Math.Sin(2 * Math.PI * 440 * i / 16000.0));
        }
        return s;
    }

    string LogLine(string prefix)
    {
        // m_Log is locked while searched, since other code may append to it at the same time.
        lock (m_Log)
        {
            return m_Log.Find(l => l.StartsWith(prefix));
        }
    }

    // Lua adds the component, records with the samples the microphone hears and ends the recording.
    void Record(string type, string token, int recordId, int samples, string url = null)
    {
        // {0} is used twice, as the object's name and as the component's type.
        LuaProxy.GetInstance().DoString(string.Format(@"
            speak = luanet.import_type('UnityEngine.GameObject')('{0}'):AddComponent('{0}')
            speak:SetAccessToken({1})
            speak:StartRecord({2}, '{3}')", type, token, recordId, url ?? m_Url));
        Microphone.Feed(Tone(samples));
        LuaProxy.GetInstance().DoString("speak:EndRecord()");
    }

    [Fact]
    public void ARecordingIsRecognisedAndUploaded_ThenDownloadedAndPlayedAsTheSameSamples()
    {
        LuaProxy lua = LuaProxy.GetInstance();
        // The hook keeps OnStartPlaySpeak's arguments so capture.Arg can hand back the played clip
        // later.
        lua.DoString("require 't10.capture' t10.capture.Hook('chat.yuyingctrl', 'chat.yuyingctrl.OnStartPlaySpeak')");

        Record("Speak", TokenArgs(), 11, 8000);

        Assert.True(Engine.RunUntil(() => Logged("chat.uichat.OnRecognitionFinish 8000 samples at 16000 Hz 11") && LogLine("chat.uichat.OnUploadedSpeak ") != null, 3000), m_Voice.Log);
        // The hash is the second space-separated field of the upload log line.
        string hash = LogLine("chat.uichat.OnUploadedSpeak ").Split(' ')[1];
        lua.DoString("speak:PlaySpeak('" + hash + "', '" + m_Url + "')");
        Assert.True(Engine.RunUntil(() => Logged("chat.yuyingctrl.OnStartPlaySpeak " + hash + " 8000 samples"), 3000), m_Voice.Log);

        // Element 1 of the values returned for argument 1 is taken as the AudioClip.
        AudioClip clip = (AudioClip)lua.CallFunctionNoGCWithReturn("t10.capture.Arg", new object[] { "chat.yuyingctrl.OnStartPlaySpeak", 1 })[1];
        float[] played = new float[clip.samples];
        clip.GetData(played, 0);
        float[] heard = Tone(8000);
        Assert.Equal(16000, clip.frequency);
        // Each played sample must be within 0.001 of the tone that was recorded.
        Assert.All(played, (f, i) => Assert.InRange(f - heard[i], -1e-3f, 1e-3f));
    }

    [Fact]
    public void AnUnknownTokenIsDropped_AShortRecordingIsRefused_AndAMissingVoiceResetsThePlayer()
    {
        // With an unknown token, recognition fails with "Authentication failed." but the upload
        // still happens, and the component asks for a new token.
        Record("Speak2", "'no-such-token', " + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 86400), 12, 4000);
        Assert.True(Engine.RunUntil(() => Logged("yuyin.OnRecognitionError Authentication failed.") && LogLine("yuyin.OnUploadedSpeak ") != null, 3000), m_Voice.Log);
        Assert.True(GameObject.Find("Speak2").GetComponent<Speak2>().IsNeedAccessToken());

        LuaProxy.GetInstance().DoString("speak:PlaySpeak('00000000000000000000000000000000', '" + m_Url + "')");
        Assert.True(Engine.RunUntil(() => Logged("yuyin.OnResetSpeak"), 3000), m_Voice.Log);

        // 500 samples are too short a recording: it is refused at once with ShowTopChat and
        // NoticeRecordError, and Speak3 goes back to idle.
        Record("Speak3", TokenArgs(), 13, 500);
        Assert.True(Logged("ui.uichatpanel.ShowTopChat"));
        Assert.True(Logged("huodong.uibeauty.NoticeRecordError"));
        Assert.True(GameObject.Find("Speak3").GetComponent<Speak3>().IsIdle());
    }

    [Fact]
    public void Speak3PlaysItsOwnUploadFromDisk_AndSelectYuYinPlaysTheUploadedBytes()
    {
        LuaProxy lua = LuaProxy.GetInstance();
        lua.DoString("require 't10.capture' t10.capture.Hook('huodong', 'huodong.uibeauty.OnUploadedSpeak')");

        Record("Speak3", TokenArgs(), 21, 6000);
        Assert.True(Engine.RunUntil(() => LogLine("huodong.uibeauty.OnUploadedSpeak ") != null, 3000), m_Voice.Log);
        string hash = LogLine("huodong.uibeauty.OnUploadedSpeak ").Split(' ')[1];

        lua.DoString("speak:PlaySpeak('" + hash + "', '" + m_Url + "')");
        lua.DoString("luanet.import_type('SelectYuYin').DoPlayVoice(t10.capture.Arg('huodong.uibeauty.OnUploadedSpeak', 3))");

        // SelectYuYin plays the uploaded bytes as 6000 samples at 22050 Hz.
        Assert.True(Logged("ui.uigmshenhe.OnStartPlaySpeak 6000 samples at 22050 Hz"));
        Assert.True(Engine.RunUntil(() => Logged("huodong.uibeauty.OnStartPlaySpeak " + hash + " 6000 samples"), 3000), m_Voice.Log);
        // Speak3 plays its own upload from disk, so the server must never log a voice download.
        Assert.DoesNotContain("voice download", m_Voice.Log);
    }

    [Fact]
    public void AFailedUploadLeavesSpeakAndSpeak3IdleAgain()
    {
        // A port that nothing listens on: the upload fails with a network error.
        string closed = "http://127.0.0.1:" + StandInServer.FreePort() + "/voice";

        // The upload to the closed port fails, and each component must go back to idle within the
        // limit.
        Record("Speak", TokenArgs(), 31, 4000, closed);
        Assert.True(Engine.RunUntil(() => GameObject.Find("Speak").GetComponent<Speak>().IsIdle(), 3000));
        Record("Speak3", TokenArgs(), 32, 4000, closed);
        Assert.True(Engine.RunUntil(() => GameObject.Find("Speak3").GetComponent<Speak3>().IsIdle(), 3000));
    }
}

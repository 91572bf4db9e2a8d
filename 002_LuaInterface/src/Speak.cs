/*
 * Records microphone speech and sends the raw 16-bit PCM to a remote speech-recognition service.
 * It gzips the same data on a worker thread and uploads it to a per-record URL, and later plays
 * compressed clips back from a local cache or a download. StartRecord sets Recording; EndRecord
 * converts the clip, starts the recognition coroutine and the compression thread, and sets
 * Processing. Update polls that thread and starts UpLoad, whose completion returns to Idle.
 * Results, errors and clips leave through virtual hooks that call Lua functions, and subclasses
 * redirect these hooks to other Lua modules.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;
using Meldarix.Speak.Core;

/// <summary>
/// StartRecord moves Idle to Recording and a successful EndRecord moves it to Processing. UpLoad's
/// completion, ResetState and a too-short recording return it to Idle.
/// </summary>
public enum SpeakState
{
    /// <summary>
    /// 空闲状态
    /// </summary>
    Idle = 0,
    /// <summary>
    /// 录音中
    /// </summary>
    Recording = 1,
    /// <summary>
    /// 数据处理中
    /// </summary>
    Processing = 2
};

/// <summary>
/// Recognition only runs once a token has been supplied through SetAccessToken and is still within
/// m_ValidTime.
/// </summary>
public class Speak : MonoBehaviour
{
    /// <summary>
    /// Id of the recording in progress; EndRecord reads it to tag both the recognition result and
    /// the compression thread.
    /// </summary>
    public int recordId;
    /// <summary>
    /// 语音存储本地路径
    /// </summary>
    protected string m_LocalPath = string.Empty;

    /// <summary>
    /// Sent as the passport field of every upload and download form.
    /// </summary>
    public string m_PassPort = "YOUR_PASSPORT";

    /// <summary>
    /// Client id for speech recognition requests.
    /// </summary>
    public string m_CUID = "demo-client";

    /// <summary>
    /// Baidu app id
	/// Get your own from: https://developer.baidu.com/?r=login&ext=
    /// </summary>
    public string m_BDAppId = "YOUR_BAIDU_APP_ID";

    /// <summary>
    /// Baidu app secret
	/// Get your own from: https://developer.baidu.com/?r=login&ext=
    /// </summary>
    public string m_BDSecret = "YOUR_BAIDU_SECRET";

    /// <summary>
    /// 录音时间最好小于60
    /// </summary>
    public int m_RecordLen = 12;

    /// <summary>
    /// 采样率
    /// </summary>
    public int m_SampleRate = 16000;

    /// <summary>
    /// 录音语言
    /// </summary>
    public string m_Lan = "zh";

    /// <summary>
    /// 声音增益
    /// </summary>
    public int m_Gain = 1;

    /// <summary>
    /// Maps the compression thread's managed id to the record it serves, so Update can find the
    /// record once that thread ends. The entry is removed when the upload starts.
    /// </summary>
    public Dictionary<int, int> tid2Rid = new Dictionary<int, int>();
    /// <summary>
    /// Upload URL per record id, set by StartRecord and consumed by Update; a second StartRecord
    /// with the same id overwrites the URL.
    /// </summary>
    public Dictionary<int, string> rid2Url = new Dictionary<int, string>();
    /// <summary>
    /// Filled by Microphone.Start; EndRecord copies out the recorded part and destroys it.
    /// </summary>
    protected AudioClip m_RecordClip;
    /// <summary>
    /// Uncompressed PCM bytes handed from EndRecord to the worker thread.
    /// </summary>
    protected byte[] m_AudioBuffer;
    /// <summary>
    /// Gzip output written by the worker thread and read by Update only after the thread's IsAlive
    /// turns false.
    /// </summary>
    protected byte[] m_CompressBuffer;
    /// <summary>
    /// 百度AccessToken
    /// </summary>
    public string m_AccessToken = string.Empty;
    /// <summary>
    /// 有效时间
    /// </summary>
    public int m_ValidTime = -1;
    /// <summary>
    /// 当前状态
    /// </summary>
    protected SpeakState m_State = SpeakState.Idle;

    /// <summary>
    /// 获取语音状态
    /// </summary>
    /// <returns></returns>
    public SpeakState GetState()
    {
        return m_State;
    }

    /// <summary>
    /// 是否处于空闲
    /// </summary>
    /// <returns></returns>
    public bool IsIdle()
    {
        return m_State == SpeakState.Idle;
    }

    /// <summary>
    /// 是否在录音中
    /// </summary>
    /// <returns></returns>
    public bool IsRecording()
    {
        return m_State == SpeakState.Recording;
    }

    /// <summary>
    /// 请求用户授权
    /// </summary>
    public void RequestUserAuthorization()
    {
        // Runs the permission request as a coroutine so the dialog can be awaited; the outcome
        // reaches OnRequestUserAuthorization.
        StartCoroutine(RequestUserAuthorization2());
    }

    /// <summary>
    /// 请求用户授权
    /// </summary>
    /// <returns></returns>
    public IEnumerator RequestUserAuthorization2()
    {
        // start the request
        if (!Application.HasUserAuthorization(UserAuthorization.Microphone))
        {
            // Yielding the async operation suspends the coroutine until the user answers.
            yield return Application.RequestUserAuthorization(UserAuthorization.Microphone);
        }

        // check if the user has authorized use of the microphone
        bool bHasAuthorization = Application.HasUserAuthorization(UserAuthorization.Microphone);
        // Checked again after the wait, because the request finishing does not mean permission was
        // granted.
        OnRequestUserAuthorization(bHasAuthorization);
    }

    // Use this for initialization
    void Start()
    {
        // The cache folder is removed on each start, so saved or downloaded clips last only for
        // one run.
        m_LocalPath = Application.persistentDataPath + "/speak/";
        if (Directory.Exists(m_LocalPath))
        {
            Directory.Delete(m_LocalPath, true);
        }
    }

    /// <summary>
    /// Worker running ProcSpeak; it is non-null only from a successful EndRecord until the Update
    /// that notices it finished.
    /// </summary>
    protected Thread m_ProcessThread = null;

    // Update is called once per frame
    void Update()
    {
        if (m_State == SpeakState.Processing)
        {
            if (m_ProcessThread != null)
            {
                if (!m_ProcessThread.IsAlive)
                {
                    // The id is read before the field is cleared; it is the key EndRecord stored
                    // in tid2Rid.
                    int tid = m_ProcessThread.ManagedThreadId;
                    m_ProcessThread = null;
                    // Copies the compressed bytes so that a later recording overwriting
                    // m_CompressBuffer does not change the data being uploaded.
                    byte[] cpy = new byte[m_CompressBuffer.Length];
                    System.Array.Copy(m_CompressBuffer, cpy, m_CompressBuffer.Length);
                    // Both lookups rely on EndRecord and StartRecord having registered this thread
                    // and record; a missing key throws.
                    int rid = tid2Rid[tid];
                    string sUrl = rid2Url[rid];
                    StartCoroutine(UpLoad(sUrl, cpy, rid));
                    tid2Rid.Remove(tid);
                    rid2Url.Remove(rid);
                }
            }
        }
    }

    /// <summary>
    /// 将语言保存到磁盘
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="code"></param>
    public void SaveSpeak2File(byte[] bytes, string code)
    {
        // Errors are ignored, so a failed save only means PlaySpeak2 downloads the clip again next
        // time.
        try
        {
            // A null path means the code resolved outside the cache folder, and nothing is
            // written.
            string path = GetSpeakPath(code);
            if (path == null)
            {
                return;
            }
            // create subpath
            string dirpath = Path.GetDirectoryName(path);
            if (!Directory.Exists(dirpath))
            {
                Directory.CreateDirectory(dirpath);
            }
            // save to disk
            File.WriteAllBytes(path, bytes);
        }
        catch (Exception) { }
    }

    // 从磁盘加载语音
    public byte[] LoadSpeakFromFile(string code)
    {
        // Returns null for an outside path, a missing file or any exception; PlaySpeak2 treats
        // each of these as a cue to download.
        try
        {
            string path = GetSpeakPath(code);
            if (path == null)
            {
                return null;
            }
            // The folder is created even on a read, so a later save finds it in place.
            string dirpath = Path.GetDirectoryName(path);
            if (!Directory.Exists(dirpath))
            {
                Directory.CreateDirectory(dirpath);
            }

            if (!File.Exists(path))
            {
                return null;
            }
            return File.ReadAllBytes(path);
        }
        catch (Exception) { return null; }
    }

    /// <summary>
    /// Resolves code against the cache folder and returns null unless the full path stays under it.
    /// E.g. with base /data/speak/, code "abc" gives /data/speak/abc, while "../x" gives /data/x
    /// and null.
    /// </summary>
    private string GetSpeakPath(string code)
    {
        string basePath = Path.GetFullPath(string.IsNullOrEmpty(m_LocalPath) ? "." : m_LocalPath);
        // A trailing separator keeps a sibling folder such as /data/speakX from passing the prefix
        // test.
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
        {
            basePath += Path.DirectorySeparatorChar;
        }
        string path = Path.GetFullPath(m_LocalPath + code);
        if (!path.StartsWith(basePath, StringComparison.Ordinal))
        {
            return null;
        }
        return path;
    }

    /// <summary>
    /// 请求录制小语音
    /// </summary>
    public void StartRecord(int recordId, string sUrl)
    {
        // Without a microphone the call returns at once and the state stays as it was.
        if (Microphone.devices.Length <= 0)
        {
            return;
        }
        this.recordId = recordId;
        this.rid2Url[recordId] = sUrl;
        // State is set before the device starts. Microphone.Start with a null device uses the
        // default one, and with looping off the clip holds at most m_RecordLen seconds, e.g. 12 ×
        // 16000 = 192000 samples.
        m_State = SpeakState.Recording;
        // start record
        m_RecordClip = Microphone.Start(null, false, m_RecordLen, m_SampleRate);
    }

    /// <summary>
    /// 恢复到Idle， 如果Idle 则无动作
    /// </summary>
    public void ResetState()
    {
        // Only a recording in progress is cancelled; a Processing state is left to finish its
        // upload.
        if (m_State == SpeakState.Recording)
        {
            Microphone.End(null);
            m_RecordClip = null;
            m_State = SpeakState.Idle;
        }
    }

    /// <summary>
    /// Stops the microphone and sets Idle without converting, recognising or uploading the recorded
    /// audio.
    /// </summary>
    public int EndRecord2()
    {
        m_State = SpeakState.Idle;
        if (Microphone.devices.Length < 0)
        {
            return 1;
        }
        // obtain recording length
        int pos = Microphone.GetPosition(null);
        // stop recording
        Microphone.End(null);
        return 0;
    }

    /// <summary>
    /// 录制结束小语音
    /// </summary>
    public int EndRecord()
    {
        // Idle is set first so the early returns leave the component idle.
        m_State = SpeakState.Idle;
        if (Microphone.devices.Length < 0)
        {
            return 1;
        }
        // obtain recording length
        int pos = Microphone.GetPosition(null);
        // stop recording
        Microphone.End(null);
        // Fewer than 1000 samples counts as too short, which is 0.0625 s at 16000 Hz. The chat is
        // reopened, an error reported and 1 returned.
        if (pos < 1000)
        {
            OpenChatChannel();
            NoticeRecordError();
            return 1;
        }
        m_State = SpeakState.Processing;
        // Sized to the write position so only the recorded part is read, not the whole m_RecordLen
        // buffer.
        float[] sample = new float[pos];
        // fill float array with data
        m_RecordClip.GetData(sample, 0);
        // The clip is destroyed at once because its samples are already copied into the array.
        UnityEngine.Object.DestroyImmediate(m_RecordClip);
        m_RecordClip = null;
        // convert audio data to shorts
        short[] shorts = SpeakAudioClipConverter.AudioDataToShorts(sample, 1, m_Gain);
        // convert shorts to bytes
        byte[] result = new byte[shorts.Length * 2];
        // Each 16-bit sample becomes two bytes in machine order; e.g. 20000 samples give 40000
        // bytes.
        Buffer.BlockCopy(shorts, 0, result, 0, result.Length);
        m_AudioBuffer = result;
        // Recognition and compression run side by side over the same array; only the compression
        // path leads to the upload.
        StartCoroutine(StartRecognitionByBuffer(result, result.Length, recordId));
        m_ProcessThread = new Thread(ProcSpeak);
        // Registered before Start so the entry exists by the time Update sees the thread finished.
        tid2Rid[m_ProcessThread.ManagedThreadId] = recordId;
        m_ProcessThread.Start();
        return 0;
    }

    /// <summary>
    /// 设置AccessToken
    /// </summary>
    /// <param name="sAccessToken"></param>
    /// <param name="iValidTime"></param>
    public void SetAccessToken(string sAccessToken, int iValidTime)
    {
        this.m_AccessToken = sAccessToken;
        this.m_ValidTime = iValidTime;
    }

    /// <summary>
    /// 是否需要更新AccessToken
    /// </summary>
    /// <returns></returns>
    public bool IsNeedAccessToken()
    {
        // Seconds since 1970 are taken from local time less 8 hours and compared with m_ValidTime
        // as an absolute expiry. An empty token or a time past that expiry asks for a new token.
        DateTime epoch = new DateTime(1970, 1, 1);
        TimeSpan ts = DateTime.Now - epoch;
        ts = ts - TimeSpan.FromHours(8);  // TimeZone CN GMT 8:00 
        return (string.IsNullOrEmpty(this.m_AccessToken)
            || (long)ts.TotalSeconds > this.m_ValidTime);
    }

    /// <summary>
    /// 语音识别
    /// </summary>
    /// <param name="result"></param>
    /// <param name="len"></param>
    /// <param name="recordId"></param>
    /// <returns></returns>
    public IEnumerator StartRecognitionByBuffer(byte[] result, int len, int recordId)
    {
        // Without a valid token recognition is skipped with only a log line, so neither OnFinish
        // nor OnError follows.
        if (IsNeedAccessToken())
        {
            Debug.Log("no accesstoken");
            yield break;
        }
        WWW www = null;
        string sAccessToken = this.m_AccessToken;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        int iRate = m_SampleRate;
        // The declared rate is capped at 16000; e.g. 22050 is sent as 16000.
        if (iRate > 16000)
        {
            iRate = 16000;
        }
        headers["Content-Type"] = "audio/pcm;rate=" + iRate;
        headers["Content-Length"] = len.ToString();
        // lan, cuid and token go in the query string, and the PCM bytes form the POST body.
        www = new WWW(string.Format("http://vop.baidu.com/server_api?lan={2}&cuid={0}&token={1}", m_CUID, sAccessToken, m_Lan), result, headers);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            string sError = www.error;
            www.Dispose();
            OnError(sError);
            yield break;
        }
        string sResult = www.text;
        www.Dispose();
        // Handle the JSON result
        JSONObject jret = JSONObject.Parse(sResult);
        // err_no 0 means success. Code 3302 also clears the token, so IsNeedAccessToken asks for a
        // new one next time.
        int iCode = (int)(jret["err_no"].Number);
        if (iCode != 0)
        {
            if (iCode == 3302)
            {
                this.m_AccessToken = string.Empty;
                this.m_ValidTime = -1;
                Debug.Log("accesstoken lost");
            }
            Debug.Log("err " + jret.ToString());
            OnError(jret["err_msg"].Str);
        }
        else
        {
            JSONArray ary = jret["result"].Array;
            if (ary.Length < 1)
            {
                OnError("no result");
            }
            else
            {
                // Segments are joined, then one trailing comma, full-width or ASCII, is removed;
                // e.g. ["hello,"] becomes "hello".
                string s = string.Empty;
                foreach (JSONValue v in ary)
                {
                    s += v.Str;
                }
                if (s.EndsWith("，") || s.EndsWith(","))
                {
                    s = s.Substring(0, s.Length - 1);
                }
                OnFinish(s, recordId);
            }
        }
    }

    /// <summary>
    /// 获取当前录音帧
    /// </summary>
    /// <returns></returns>
    public float GetCurrentFrame()
    {
        // Returns the newest recorded sample as a signed value, or 0 when not recording or nothing
        // is recorded yet. Each call copies all pos samples.
        if (Microphone.IsRecording(null))
        {
            // obtain recording length
            int pos = Microphone.GetPosition(null);
            // pos 0 would make the pos - 1 index negative.
            if (pos == 0)
            {
                return 0f;
            }
            float[] sample = new float[pos];
            // fill float array with data
            m_RecordClip.GetData(sample, 0);
            return sample[pos - 1];
        }
        return 0f;
    }

    /// <summary>
    ///  获取当前录音声音
    /// </summary>
    /// <returns></returns>
    public float GetRecordingVolume()
    {
        if (Microphone.IsRecording(null))
        {
            // obtain recording length
            int pos = Microphone.GetPosition(null);
            if (pos == 0)
            {
                return 0f;
            }
            // Reads only the single newest sample, so each call copies one float; its absolute
            // value serves as the level.
            float[] sample = new float[1];
            // fill float array with data
            m_RecordClip.GetData(sample, pos - 1);
            return Mathf.Abs(sample[0]);
        }
        return 0f;
    }

    /// <summary>
    /// 处理语音
    /// </summary>
    private void ProcSpeak()
    {
        // Runs on the worker thread, compressing m_AudioBuffer set by EndRecord and leaving the
        // result for Update.
        m_CompressBuffer = GZip.Zip(m_AudioBuffer);
    }

    /// <summary>
    /// 上传语音
    /// </summary>
    /// <param name="sUrl"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public virtual IEnumerator UpLoad(string sUrl, byte[] b, int recordId)
    {
        Debug.Log("Upload " + sUrl);
        // Multipart form: the compressed audio as msg, plus func=upload and the passport.
        WWWForm f = new WWWForm();
        f.AddBinaryData("msg", b);
        f.AddField("func", "upload");
        f.AddField("passport", m_PassPort);
        WWW w = new WWW(sUrl, f);
        yield return w;
        string err = w.error;
        if (string.IsNullOrEmpty(err))
        {
            string sText = w.text;
            w.Dispose();
            // State returns to Idle whether or not the upload succeeded. On success the response
            // text goes to the hook together with the record id.
            this.m_State = SpeakState.Idle;
            OnUploadedSpeak(sText, recordId);
        }
        else
        {
            w.Dispose();
            this.m_State = SpeakState.Idle;
            Debug.LogError(err);
        }
    }

    /// <summary>
    /// 播放小语音
    /// </summary>
    /// <param name="code"></param>
    public void PlaySpeak(string code, string sUrl)
    {
        StartCoroutine(PlaySpeak2(code, sUrl));
    }

    private IEnumerator PlaySpeak2(string hashcode, string sUrl)
    {
        // Waits one frame before any work.
        yield return null;
        Debug.Log("PlaySpeak2 " + sUrl);
        // load from disk
        byte[] b = LoadSpeakFromFile(hashcode);
        
        // On a cache miss the clip is downloaded from sUrl by hashcode.
        if (b == null)
        {
            // load from server
            WWWForm f = new WWWForm();
            f.AddField("hashcode", hashcode);
            f.AddField("func", "download");
            f.AddField("passport", m_PassPort);
            WWW w = new WWW(sUrl, f);
            yield return w;
            string err = w.error;
            if (string.IsNullOrEmpty(err))
            {
                b = w.bytes;
                w.Dispose();
                // Replies under 100 bytes are taken as no clip and are not cached. Longer ones are
                // saved under the hashcode so the next play reads from disk.
                if (b.Length < 100)
                {
                    b = null;
                }
                else
                {
                    SaveSpeak2File(b, hashcode);
                }
            }
            else
            {
                w.Dispose();
                Debug.LogError(err);
            }
        }

        if (b != null)
        {
            // 播放
            byte[] unzip = GZip.UnZip(b, 0, -1);
            // Same PCM layout as the upload, two bytes per sample, played as mono at m_SampleRate
            // with m_Gain.
            var result = new short[unzip.Length / 2];
            Buffer.BlockCopy(unzip, 0, result, 0, result.Length * 2);
            AudioClip Clip = SpeakAudioClipConverter.ShortsToAudioClip(result, 1, m_SampleRate, false, m_Gain);
            OnStartPlaySpeak(Clip, hashcode);
        }
        else
        {
            // On any failure Lua is told to reset the entry for this hashcode.
            OnResetSpeak(hashcode);
        }
    }

    /// <summary>
    /// Each hook first requires its Lua module and then calls into it, and does nothing when no
    /// LuaProxy instance exists.
    /// </summary>
    public virtual void OnRequestUserAuthorization(bool bHasAuthorization)
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy proxy = LuaProxy.GetInstance();
            proxy.Require("chat.uichat");
            proxy.CallFunction("chat.uichat.OnRequestSpeakAuthorization", bHasAuthorization);
        }
    }

    public virtual void NoticeRecordError()
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy proxy = LuaProxy.GetInstance();
            proxy.Require("chat.uichat");
            proxy.CallFunction("chat.uichat.NoticeRecordError");
        }
    }

    /// <summary>
    /// Called before NoticeRecordError when a recording is too short.
    /// </summary>
    public virtual void OpenChatChannel()
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy proxy = LuaProxy.GetInstance();
            proxy.Require("ui.uichatpanel");
            proxy.CallFunction("ui.uichatpanel.ShowTopChat");
        }
    }

    /// <summary>
    /// sText is the upload response body.
    /// </summary>
    public virtual void OnUploadedSpeak(string sText, int recordId)
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy proxy = LuaProxy.GetInstance();
            proxy.Require("chat.uichat");
            proxy.CallFunction("chat.uichat.OnUploadedSpeak", sText, recordId);
        }
    }


    public virtual void OnStartPlaySpeak(AudioClip Clip, string hashcode)
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy proxy = LuaProxy.GetInstance();
            proxy.Require("chat.yuyingctrl");
            proxy.CallFunction("chat.yuyingctrl.OnStartPlaySpeak", Clip, hashcode);
        }
    }


    public virtual void OnResetSpeak(string hashcode)
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy proxy = LuaProxy.GetInstance();
            proxy.Require("chat.yuyingctrl");
            proxy.CallFunction("chat.yuyingctrl.ResetSpeak", hashcode);
        }
    }

    /// <summary>
    /// Receives the joined recognition text for recordId.
    /// </summary>
    public virtual void OnFinish(string sResult, int recordId)
    {
        if (!LuaProxy.HasInstance())
        {
            return;
        }
        LuaProxy proxy = LuaProxy.GetInstance();
        proxy.Require("chat.uichat");
        proxy.CallFunction("chat.uichat.OnRecognitionFinish", sResult, recordId);
    }

    public virtual void OnError(string sResult)
    {
        if (!LuaProxy.HasInstance())
        {
            return;
        }
        LuaProxy proxy = LuaProxy.GetInstance();
        proxy.Require("chat.uichat");
        proxy.CallFunction("chat.uichat.OnRecognitionError", sResult);
    }
}

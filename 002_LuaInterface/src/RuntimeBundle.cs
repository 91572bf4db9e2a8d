/*
 * Downloads the server's runtime asset bundles in the background, one at a time. StartDownload
 * creates a persistent game object that carries this component. Its Start coroutine waits for the
 * network and launches SpeedTest on a worker thread. It then polls until a positive m_Speed is
 * stored and works through the shared queue m_LstAll, which SetNeedDownload fills and SetTarget
 * can override with a priority bundle. Each bundle is fetched either by HttpHelper, which is given
 * the save path, or by a WWW coroutine that unzips the data and writes it to a temporary file
 * before moving it into place; a lock file kept in m_FileLock is held around each bundle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System;
using System.Threading;
using Boomlagoon.JSON;

public class RuntimeBundle : MonoBehaviour
{
    /// <summary>
    /// StartDownload creates an object with this name, and StopDownload finds and destroys it; the
    /// lookup by name stops StartDownload from adding a second downloader.
    /// </summary>
    public static string RUNTIME_BUNDLE_OBJECT = "RuntimeBundle";
    /// <summary>
    /// SaveBundle writes this many bytes per chunk and pauses 0.05 s after each one; a 250000-byte
    /// bundle goes out as 102400, 102400 and 45200 bytes.
    /// </summary>
    public static int WRITE_PER_TIME = 102400;

    /// <summary>
    /// A non-null value means this process holds the lock file; Start takes it before each bundle
    /// and releases it afterwards.
    /// </summary>
    public static FileStream m_FileLock = null;
    /// <summary>
    /// Bundle that SetTarget wants fetched ahead of the queue head; Start clears it once it is on
    /// disk or is the head itself.
    /// </summary>
    public static string m_TargetBundle = string.Empty;

    /// <summary>
    /// Returns true at once if the lock is already held; otherwise creates the file (and its
    /// directory) or opens it, and without a FileShare argument a second open fails. Any failure
    /// leaves m_FileLock null and returns false, and Start then retries every 5 seconds.
    /// </summary>
    public static bool GetFileLock()
    {
        string sLockName = "runtimebundle_filelock";
        if (m_FileLock != null)
        {
            return true;
        }
        try
        {
            string sPath = Config.SAVE_PATH + sLockName;
            if (!File.Exists(sPath))
            {
                string sDir = Path.GetDirectoryName(sPath);
                if (!Directory.Exists(sDir))
                {
                    Directory.CreateDirectory(sDir);
                }
                m_FileLock = File.Create(sPath);
            }
            else
            {
                m_FileLock = File.Open(sPath, FileMode.Open);
            }
        }
        catch (Exception)
        {
            m_FileLock = null;
        }
        return m_FileLock != null;
    }
    /// <summary>
    /// The field is cleared even when Close throws, so a later GetFileLock opens the file again
    /// instead of reusing a broken handle.
    /// </summary>
    public static void ReleaseFileLock()
    {
        if (m_FileLock != null)
        {
            try
            {
                if (m_FileLock != null)
                {
                    m_FileLock.Close();
                    m_FileLock = null;
                }
            }
            catch (Exception ex)
            {
                m_FileLock = null;
                Debug.LogException(ex);
            }
        }
    }

    /// <summary>
    /// Transfer that Start is running for the current bundle; other methods match its m_Url or
    /// m_SavePath to tell which bundle it serves, and Start sets it back to null when its polling
    /// loop ends.
    /// </summary>
    public static HttpHelper m_Http = null;
    /// <summary>
    /// Request of the running DownloadAssetBundle coroutine, null between attempts; GetProgress and
    /// SetTarget compare its url.
    /// </summary>
    public static WWW m_WWW = null;
    /// <summary>
    /// When false, Start fetches bundles with the WWW coroutine instead of HttpHelper.
    /// </summary>
    public static bool m_MultThreadMode = true;
    public static string m_LogPath = string.Empty;
    /// <summary>
    /// Queue of bundle names; index 0 is the bundle being worked on, which is why SetNeedDownload
    /// promotes requests only to index 1 and the auto-download cut-back keeps just index 0.
    /// </summary>
    public static List<string> m_LstAll = new List<string>();
    /// <summary>
    /// Measured speed in bytes per second; -1 means not yet known, and Start waits until it becomes
    /// positive.
    /// </summary>
    public static long m_Speed = -1;
    public static object m_Locker = new object();
    /// <summary>
    /// 20 KiB/s threshold: the full auto-download starts only above it and is cut back when the
    /// speed falls below it; SpeedTest also uses it when a test download fails.
    /// </summary>
    public static long m_DefaultSpeed = 1024 * 20;
    public static bool m_DownloadAuto = true;
    /// <summary>
    /// True while the queue holds the full "_all_" list that Start queued on its own.
    /// </summary>
    public static bool m_IsNowDownloadAuto = false;

    public static bool IsRuntimeBundle(string sPath)
    {
        JSONObject lstBundle = VersionChecker.m_ServerVersion["RuntimeBundle"].Obj;
        return lstBundle.ContainsKey(sPath);
    }
    /// <summary>
    /// A file at the save path counts as downloaded, except while m_Http is still transferring to
    /// that same path, so an unfinished transfer is not reported as done.
    /// </summary>
    public static bool HasDownloaded(string sPath)
    {
        string sSavePath = VersionChecker.GetSavePath(sPath);
        if (m_Http != null && m_Http.m_SavePath == sSavePath)
        {
            if (m_Http.GetStatus() != HttpHelper.HTTP_STATUS.HTTP_STATUS_FINISHED)
            {
                return false;
            }
        }
        return File.Exists(sSavePath);
    }
    /// <summary>
    /// Builds the same URL as the download paths ("rt/" when m_IsRT, ".gz" unless the name contains
    /// "script") and reports the progress of whichever transfer matches it; otherwise it returns 1
    /// or 0 depending on whether the saved file exists.
    /// </summary>
    public static float GetProgress(string sBundle)
    {
        string sUrl = Config.PATCH_URL + (m_IsRT ? "rt/" : string.Empty) + VersionChecker.GetSaveName(sBundle) + (sBundle.IndexOf("script") < 0 ? ".gz" : string.Empty);
        if (m_Http != null && m_Http.m_Url == sUrl)
        {
            if (m_Http.GetStatus() != HttpHelper.HTTP_STATUS.HTTP_STATUS_FINISHED)
            {
                return m_Http.GetProgress();
            }
        }
        if (m_WWW != null && m_WWW.url == sUrl)
        {
            return m_WWW.progress;
        }
        string sSavePath = VersionChecker.GetSavePath(sBundle);
        if (File.Exists(sSavePath) == true)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// Records the priority bundle unless it is already on disk. If the running HttpHelper transfer
    /// is for a different URL, it is stopped so that Start's polling loop can end and choose
    /// m_TargetBundle on its next pass.
    /// </summary>
    public static void SetTarget(string sTarget)
    {
        if (HasDownloaded(sTarget))
        {
            return;
        }
        m_TargetBundle = sTarget;
        string sUrl = Config.PATCH_URL + (m_IsRT ? "rt/" : string.Empty) + VersionChecker.GetSaveName(sTarget) + (sTarget.IndexOf("script") < 0 ? ".gz" : string.Empty);
        if (m_Http != null && m_Http.m_Url == sUrl)
        {
            return;
        }
        if (m_WWW != null && m_WWW.url == sUrl)
        {
            return;
        }
        if (m_Http != null)
        {
            m_Http.StopDownload();
        }
    }
    /// <summary>
    /// Retries the same URL until a request completes without error, checking every 1.5 s, then
    /// decompresses the data with GZip.UnZip and waits for SaveBundle before clearing m_WWW.
    /// </summary>
    IEnumerator DownloadAssetBundle(string sBundle)
    {
        WWW www = null;
        string sUrl = string.Empty;

        if (m_IsRT)
        {
            sUrl = Config.PATCH_URL + "rt/" + VersionChecker.GetSaveName(sBundle);
        }
        else
        {
            sUrl = Config.PATCH_URL + VersionChecker.GetSaveName(sBundle);
        }
        if (sBundle.IndexOf("script") < 0)
        {
            sUrl += ".gz";
        }
        while (true)
        {
            www = NewWWW(sUrl);
            m_WWW = www;
            www.threadPriority = UnityEngine.ThreadPriority.Low;
            while ((www.isDone == false) && (string.IsNullOrEmpty(www.error) == true))
            {
                yield return new WaitForSeconds(1.5f);
            }
            // A failed request is disposed and a new one starts immediately on the next pass of
            // the loop.
            if (string.IsNullOrEmpty(www.error) == false)
            {
                www.Dispose();
                m_WWW = null;
            }
            else
            {
                byte[] input = www.bytes;
                byte[] bytes = GZip.UnZip(input, 0, -1);

                string sPath = VersionChecker.GetSavePath(sBundle);
                yield return StartCoroutine(SaveBundle(sPath, bytes));
                www.Dispose();
                m_WWW = null;
                break;
            }
        }
    }
    /// <summary>
    /// Writes the data to a temporary file and only then moves it to sPath, so sPath appears only
    /// after a complete write. On any error the whole sequence is repeated after 2 s.
    /// </summary>
    IEnumerator SaveBundle(string sPath, byte[] bytes)
    {
        string sDir = System.IO.Path.GetDirectoryName(sPath);
        // The suffix is computed once, so every retry reuses the same temporary name.
        string sTmpPath = sPath + "_tmp_" + DateTime.Now.Millisecond.ToString();
        while (true)
        {
            bool bError = false;
            try
            {
                if (!Directory.Exists(sDir))
                {
                    Directory.CreateDirectory(sDir);
                }
                // Removes a temporary file left by an earlier failed attempt with the same name.
                if (File.Exists(sTmpPath))
                {
                    File.Delete(sTmpPath);
                }
            }
            catch (Exception ex)
            {
                bError = true;
                Debug.LogException(ex);
            }
            if (!bError)
            {
                FileStream fs = null;
                try
                {
                    fs = File.Create(sTmpPath);
                }
                catch (Exception ex)
                {
                    bError = true;
                    Debug.LogException(ex);
                }

                if (!bError)
                {
                    int iLen = bytes.Length;
                    for (int i = 0; i < iLen; i += WRITE_PER_TIME)
                    {
                        int iWriteLen = WRITE_PER_TIME;
                        // The last chunk is cut to the bytes that remain.
                        if (i + iWriteLen > iLen)
                        {
                            iWriteLen = iLen - i;
                        }
                        try
                        {
                            fs.Write(bytes, i, iWriteLen);
                        }
                        catch (Exception ex)
                        {
                            bError = true;
                            Debug.LogException(ex);
                        }
                        if (!bError)
                        {
                            // Yielding between chunks spreads the disk writes over several frames.
                            yield return new WaitForSeconds(0.05f);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                // The stream is closed on both the success and the error path, before the move.
                if (fs != null)
                {
                    fs.Dispose();
                    fs = null;
                }
                if (!bError)
                {
                    File.Move(sTmpPath, sPath);
                }
            }
            if (bError)
            {
                // Only bundles whose path contains "Scene" show the storage or permission alert;
                // the others retry silently.
                if (sPath.IndexOf("Scene") >= 0)
                {
                    UIAlertView.ShowAlert("提示", "由于存储空间不足或权限不足一些游戏资源不能成功保存，请再试一次。");
                }
                yield return new WaitForSeconds(2);
                continue;
            }
            break;
        }
        yield break;
    }
    /// <summary>
    /// Runs when StopDownload destroys the object. It marks the HttpHelper transfer as canceled,
    /// frees the lock and empties the queue, so a later StartDownload begins with an empty queue.
    /// </summary>
    void OnDestroy()
    {
        if (m_Http != null)
        {
            m_Http.SetStatus(HttpHelper.HTTP_STATUS.HTTP_STATUS_CANCELED);
        }
        ReleaseFileLock();
        if (m_LstAll != null)
        {
            m_LstAll.Clear();
        }
    }
    /// <summary>
    /// Downloads a test file twice on a worker thread: the wifi file on a local-area network,
    /// otherwise the 4G file. It switches to the 4G file if a download takes over 0.5 s. Two
    /// 200000-byte downloads of 1 s each sum to 400000 B/s, and 400000 / 4 / 2 = 50000 is stored. A
    /// failed download gives 20480 * 2 / 4 / 2 = 5120, which is below m_DefaultSpeed, so no
    /// auto-download starts.
    /// </summary>
    public static void SpeedTest()
    {
        string sUrl1 = Config.UPDATE_URL + "patch/" + Config.GAME_NAME + "/speed_test_wifi";
        string sUrl2 = Config.UPDATE_URL + "patch/" + Config.GAME_NAME + "/speed_test_4g";

        string sUrl = sUrl2;
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            sUrl = sUrl1;
        }

        Thread thd = new Thread(new ThreadStart(delegate()
        {
            double totalSpeed = 0;
            int TOTAL_LOOP = 2;
            while (true)
            {
                try
                {
                    totalSpeed = 0;
                    for (int i = 0; i < TOTAL_LOOP; i++)
                    {
                        LogException("speedtest " + sUrl);
                        WebDownload wc = new WebDownload(1800);
                        System.DateTime start = System.DateTime.Now;
                        byte[] download = null;
                        int iLen = -1;
                        // A WebException is ignored and any other exception is logged; both leave
                        // iLen at -1, which selects the fallback speed.
                        try
                        {
                            download = wc.DownloadData(sUrl);
                            if (download != null)
                            {
                                iLen = download.Length;
                            }
                        }
                        catch (WebException)
                        {
                        }
                        catch (System.Exception ex)
                        {
                            LogException(ex);
                        }
                        wc.Dispose();
                        if (iLen == -1)
                        {
                            totalSpeed = m_DefaultSpeed * TOTAL_LOOP;
                            Debug.Log("timeout " + m_DefaultSpeed);
                            break;
                        }
                        double second = (System.DateTime.Now - start).TotalSeconds;
                        if (second > 0.5)
                        {
                            sUrl = sUrl2;
                        }
                        totalSpeed += iLen / second;
                    }
                    break;
                }
                catch (System.Exception ex)
                {
                    // An unexpected error repeats the whole measurement after 10 ms.
                    LogException(ex);
                    Thread.Sleep(10);
                    continue;
                }
            }
            long tmpSpeed = (long)((totalSpeed / 4) / TOTAL_LOOP + 0.5);
            SetSpeed(tmpSpeed);
            LogException("speed " + tmpSpeed);
            return;
        }
        ));
        thd.Start();
    }
    /// <summary>
    /// Clamps the value to 5120..102400: a positive value below the minimum is raised, and a value
    /// above the maximum or a negative one becomes 102400; 0 is stored unchanged.
    /// </summary>
    public static void SetSpeed(long speed)
    {
        long min = 1024 * 5;
        long max = 1024 * 100;
        if (speed < min && speed > 0)
        {
            speed = min;
        }
        else if (speed > max || speed < 0)
        {
            speed = max;
        }
        m_Speed = speed;
    }

    IEnumerator Start()
    {
        if (Application.isEditor == false)
        {
            // Outside the editor, waits until some network is reachable before measuring.
            while (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return new WaitForSeconds(0.5f);
            }
        }

        m_Speed = -1;
        // The speed test runs in the editor and on every platform except a Windows player with
        // Config.DEBUG_WINDOWS set.
        if (Application.isEditor)
        {
            SpeedTest();
        }
        else if (Application.platform != RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsPlayer && !Config.DEBUG_WINDOWS)
        {
            SpeedTest();
        }
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            // m_Speed is written by the speed-test thread, so it is read here under m_Locker.
            lock (m_Locker)
            {
                if (m_Speed > 0)
                {
                    break;
                }
            }
        }

        // Keeps the downloader alive across scene loads.
        DontDestroyOnLoad(gameObject);
        JSONObject lstBundle = VersionChecker.m_ServerVersion["RuntimeBundle"].Obj;

        if (m_DownloadAuto && m_Speed > m_DefaultSpeed)
        {
            m_IsNowDownloadAuto = true;
            SetNeedDownload("_all_");
            Debug.Log("start auto download");
        }

        while (true)
        {
            for (; m_LstAll.Count > 0; )
            {
                // If the speed drops during the auto-download, every entry except the head is
                // dropped and auto mode ends; later SetNeedDownload calls then append again.
                if (m_IsNowDownloadAuto && m_Speed < m_DefaultSpeed)
                {
                    int iLen = m_LstAll.Count;
                    if (iLen > 1)
                    {
                        m_LstAll.RemoveRange(1, iLen - 1);
                    }
                    m_IsNowDownloadAuto = false;
                    Debug.Log("disable auto download");
                }
                string sBundle = m_LstAll[0];
                while (GetFileLock() == false)
                {
                    Debug.Log("can not get lock " + sBundle);
                    yield return new WaitForSeconds(5);
                }

                // The target replaces the head for this pass unless it is already on disk or is
                // the head itself. With queue [A,B] and target C not on disk, C is fetched now and
                // A stays at index 0 for a later pass.
                if (string.IsNullOrEmpty(m_TargetBundle) == false && m_TargetBundle != sBundle && HasDownloaded(m_TargetBundle) == false)
                {
                    sBundle = m_TargetBundle;
                }
                else
                {
                    m_TargetBundle = string.Empty;
                }

                string sMd5 = lstBundle[sBundle].Str;

                string sSavePath = VersionChecker.GetSavePath(sBundle);

                // Bundles already on disk are removed, and the lock is released before the next
                // pass.
                if (HasDownloaded(sBundle))
                {
                    m_LstAll.Remove(sBundle);
                    ReleaseFileLock();
                    yield return new WaitForSeconds(0.33f);
                    continue;
                }

                // The WWW path is used when multithreaded mode is off, or in the editor without
                // Config.DEBUG_EDITOR.
                if (m_MultThreadMode == false || (Application.isEditor && !Config.DEBUG_EDITOR))
                {
                    yield return StartCoroutine(DownloadAssetBundle(sBundle));
                    m_WWW = null;
                    yield return new WaitForSeconds(2);
                }
                else
                {
                    if (m_Http == null)
                    {
                        m_Http = new HttpHelper();
                        string sUrl = string.Empty;

                        if (m_IsRT)
                        {
                            sUrl = Config.PATCH_URL + "rt/" + VersionChecker.GetSaveName(sBundle);
                        }
                        else
                        {
                            sUrl = Config.PATCH_URL + VersionChecker.GetSaveName(sBundle);
                        }
                        if (sBundle.IndexOf("script") < 0)
                        {
                            sUrl += ".gz";
                        }
                        m_Http.StartDownload(sUrl, sSavePath);
                    }

                    // Polls every 5 s. A save failure shows the alert for Scene bundles and keeps
                    // polling. On FINISHED the bundle stays queued, and the next pass removes it
                    // as downloaded. Any other status except downloading drops it from the queue.
                    while (true)
                    {
                        int iStatus = m_Http.GetStatus();
                        if (iStatus == HttpHelper.HTTP_STATUS.HTTP_STATUS_SAVEFAILED)
                        {
                            if (sBundle.IndexOf("Scene") >= 0)
                            {
                                UIAlertView.ShowAlert("提示", "由于存储空间不足或权限不足一些游戏资源不能成功保存，请再试一次。");
                            }
                        }
                        else if (iStatus == HttpHelper.HTTP_STATUS.HTTP_STATUS_FINISHED)
                        {
                            break;
                        }
                        else if (iStatus != HttpHelper.HTTP_STATUS.HTTP_STATUS_DOWLOADING)
                        {
                            m_LstAll.Remove(sBundle);
                            break;
                        }
                        yield return new WaitForSeconds(5);
                    }
                    // Cleared so that the next bundle gets a fresh HttpHelper.
                    m_Http = null;
                }
                ReleaseFileLock();
            }
            // The lock is also freed while the queue is empty, and the queue is checked again
            // every second.
            ReleaseFileLock();
            yield return new WaitForSeconds(1);
        }
    }
    UnityEngine.WWW NewWWW(string sUrl)
    {
        WWW www = new WWW(sUrl);
        return www;
    }
    /// <summary>
    /// Destroying the object triggers OnDestroy, which cancels the transfer and clears the queue.
    /// </summary>
    public static void StopDownload()
    {
        GameObject go = GameObject.Find(RUNTIME_BUNDLE_OBJECT);
        if (go != null)
        {
            GameObject.Destroy(go);
        }
    }
    /// <summary>
    /// Deletes the previous log, then creates the downloader object only if none exists by name, so
    /// repeated calls do not start a second Start loop.
    /// </summary>
    public static void StartDownload()
    {
        Debug.Log("runtimebundle start");
        if (string.IsNullOrEmpty(m_LogPath))
        {
            m_LogPath = Config.SAVE_PATH + "rt.log";
        }
        if (File.Exists(m_LogPath))
        {
            File.Delete(m_LogPath);
        }
        GameObject go = GameObject.Find(RUNTIME_BUNDLE_OBJECT);
        if (go == null)
        {
            go = new GameObject(RUNTIME_BUNDLE_OBJECT);
            go.AddComponent<RuntimeBundle>();
        }
    }
    /// <summary>
    /// Appends the object's ToString to m_LogPath and opens the file on each call; it is called
    /// from the speed-test thread as well.
    /// </summary>
    public static void LogException(object e)
    {
        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(m_LogPath, true, System.Text.Encoding.UTF8))
        {
            sw.WriteLine(e.ToString());
        }
    }

    /// <summary>
    /// "_all_" queues every server bundle that is not already queued, grouped in this order: Scene,
    /// Ani or Model, Terrain, Music, MapRuntime, Mozhen, then the rest. The first matching
    /// substring decides the group, so a name containing both Scene and Model counts as Scene, and
    /// Terrain names that contain Mozhen fall through to the Mozhen group.
    /// </summary>
    public static void SetNeedDownload(string sPack)
    {
        Debug.Log("SetNeedDownload " + sPack);
        JSONObject lstBundle = VersionChecker.m_ServerVersion["RuntimeBundle"].Obj;
        if (sPack == "_all_")
        {
            List<string> lstScene = new List<string>();
            List<string> lstModel = new List<string>();
            List<string> lstTerrain = new List<string>();
            List<string> lstMapRuntime = new List<string>();
            List<string> lstMusic = new List<string>();
            List<string> lstMozhen = new List<string>();
            List<string> lstOther = new List<string>();

            foreach (KeyValuePair<string, JSONValue> kv in lstBundle)
            {
                string sBundle = kv.Key;

                if (m_LstAll.Contains(sBundle))
                {
                    continue;
                }

                if (sBundle.IndexOf("Scene") >= 0)
                {
                    lstScene.Add(sBundle);
                    continue;
                }
                if (sBundle.IndexOf("Ani") >= 0)
                {
                    lstModel.Add(sBundle);
                    continue;
                }
                if (sBundle.IndexOf("Model") >= 0)
                {
                    lstModel.Add(sBundle);
                    continue;
                }
                if (sBundle.IndexOf("Terrain") >= 0 && sBundle.IndexOf("Mozhen") < 0)
                {
                    lstTerrain.Add(sBundle);
                    continue;
                }
                if (sBundle.IndexOf("Music") >= 0)
                {
                    lstMusic.Add(sBundle);
                    continue;
                }
                if (sBundle.IndexOf("MapRuntime") >= 0)
                {
                    lstMapRuntime.Add(sBundle);
                    continue;
                }
                if (sBundle.IndexOf("Mozhen") >= 0)
                {
                    lstMozhen.Add(sBundle);
                    continue;
                }
                lstOther.Add(sBundle);
            }

            m_LstAll.AddRange(lstScene);
            m_LstAll.AddRange(lstModel);
            m_LstAll.AddRange(lstTerrain);
            m_LstAll.AddRange(lstMusic);
            m_LstAll.AddRange(lstMapRuntime);
            m_LstAll.AddRange(lstMozhen);
            m_LstAll.AddRange(lstOther);
        }
        else
        {
            // A bundle already queued during auto mode moves to index 1, right behind the current
            // head: [A,B,C,D] requesting D becomes [A,D,B,C]. New names are appended at the end.
            if (m_LstAll.Contains(sPack))
            {
                if (m_IsNowDownloadAuto)
                {
                    int idx = m_LstAll.IndexOf(sPack);
                    if (idx >= 2)
                    {
                        m_LstAll.RemoveAt(idx);
                        m_LstAll.Insert(1, sPack);
                    }
                }
                return;
            }
            m_LstAll.Add(sPack);
        }
    }
    /// <summary>
    /// When true, every bundle URL gets an "rt/" subfolder under Config.PATCH_URL.
    /// </summary>
    public static bool m_IsRT = true;
}

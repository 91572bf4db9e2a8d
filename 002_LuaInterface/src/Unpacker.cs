/*
 * Copies bundles out of the streaming assets into the save path. UnpackAssetBundle loads a bundle
 * with WWW and reports unpack progress once all needed downloads are done. It then writes the
 * bundle with SaveBundle, decrements m_TolUnpacker, destroys the unpacker's object and adds the
 * bundle to VersionChecker.m_UnpackBundleOK. A load error instead sets
 * VersionChecker.m_VersionError after 2 s.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;
using ICSharpCode.SharpZipLib.Zip;

public class Unpacker : MonoBehaviour
{
    public static int m_TolUnpacker = 0;

    public static IEnumerator UnpackAssetBundle(Unpacker unpacker, string sBundle)
    {
        UnityEngine.WWW www = null;
        string sUrl = Config.STREAMING_ASSETS_PATH + VersionChecker.GetSaveName(sBundle);
        www = VersionChecker.NewWWW(sUrl);
        www.threadPriority = ThreadPriority.Low;
        while (www != null && string.IsNullOrEmpty(www.error) && (www.isDone == false))
        {
            if (VersionChecker.m_UnpackBundle.Count > 0 && VersionChecker.m_DownloadOK.Count >= VersionChecker.m_NeedDownload.Count)
            {
                // Completed bundles plus the fraction of the current one, over the total: with 3
                // bundles, 1 done and the current one at 0.5, (1 + 0.5) / 3 = 0.5.
                float fProgress = (VersionChecker.m_UnpackBundleOK.Count + www.progress) * 1.0f / VersionChecker.m_UnpackBundle.Count;
                VersionChecker.SetProgress("解压资源", fProgress);
            }
            yield return null;
        }
        if (string.IsNullOrEmpty(www.error) == false)
        {
            Debug.LogError(sUrl + " " + www.error);
            www.Dispose();
            yield return new WaitForSeconds(2f);
            VersionChecker.m_VersionError = true;
            yield break;
        }
        UIAlertView.Close();
        byte[] input = www.bytes;
        www.Dispose();
        www = null;
        byte[] bytes = null;

        if (sBundle.IndexOf("script_data") >= 0 || sBundle.IndexOf("script_info") >= 0)
        {
            bytes = input;
        }
        else
        {
            bytes = input;
        }

        string sPath = VersionChecker.GetSavePath(sBundle);
        // The save runs as a coroutine on the unpacker and finishes before that unpacker's object
        // is destroyed.
        yield return unpacker.StartCoroutine(SaveBundle(sPath, bytes));
        bytes = null;
        input = null;
        m_TolUnpacker--;
        UnityEngine.Object.Destroy(unpacker.gameObject);
        VersionChecker.m_UnpackBundleOK.Add(sBundle);
        yield break;
    }
    /// <summary>
    /// Replaces any existing file with the whole byte array, then extracts files whose path
    /// contains script_data or script_info (ignoring case) with Config.ZIP_PWD. On any failure it
    /// deletes the partial file, shows an alert naming the path, waits 2 s and tries again until it
    /// succeeds.
    /// </summary>
    public static IEnumerator SaveBundle(string sPath, byte[] bytes)
    {
        while (true)
        {
            bool bError = false;
            try
            {
                string sDir = System.IO.Path.GetDirectoryName(sPath);
                if (!Directory.Exists(sDir))
                {
                    Directory.CreateDirectory(sDir);
                }
                if (File.Exists(sPath))
                {
                    File.Delete(sPath);
                }
                File.WriteAllBytes(sPath, bytes);
                if (sPath.ToLower().IndexOf("script_data") >= 0 || sPath.ToLower().IndexOf("script_info") >= 0)
                {
                    LuaPatch.Unzip(sPath, Config.ZIP_PWD);
                }
                UIAlertView.Close();
                bytes = null;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                try
                {
                    if (File.Exists(sPath))
                    {
                        File.Delete(sPath);
                    }
                }
                catch (Exception ex1)
                {
                    Debug.LogException(ex1);
                }
                bError = true;
            }
            if (!bError)
            {
                break;
            }
            UIAlertView.ShowAlert("提示", "由于存储空间不足或权限不足， " + sPath + " 不能成功保存，请再试一次。");
            yield return new WaitForSeconds(2);
        }
        yield break;
    }
}

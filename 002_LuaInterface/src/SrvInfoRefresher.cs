/*
 * Fetches the gzip-compressed config from a list of base URLs and passes it to
 * VersionChecker.LoadConfig, then calls libs.resmgr.OnDownloadServerList and OnDownloadGongGao
 * through the Lua proxy. RefreshSrvInfo creates a single named game object whose Start runs the
 * download and destroys the object when done, so a call made while one is running does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using ICSharpCode.SharpZipLib.Zip;

public class SrvInfoRefresher : MonoBehaviour
{
    public static string GLOBAL_OBJECT = "SrvInfoRefresher";
    /// <summary>
    /// On a request error it moves to the next base URL; after the last one it wraps to the first,
    /// shows a connection alert and waits 2 s, retrying without limit. For the "config" flag, the
    /// editor and a Windows player with Config.DEBUG_WINDOWS give up on the first error instead.
    /// Only "config" data is decoded; other flags simply stop on success.
    /// </summary>
    IEnumerator DownloadText(string[] aryBaseUrl, string sBundle, string sFlag)
    {
        LuaProxy proxy = null;
        if (LuaProxy.HasInstance() == true)
        {
            proxy = LuaProxy.GetInstance();
        }

        WWW www = null;
        int iLen = aryBaseUrl.Length;
        for (int ii = 0; ; )
        {
            string sUrl = aryBaseUrl[ii] + sBundle;
            www = VersionChecker.NewWWW(sUrl);
            yield return www;
            if (string.IsNullOrEmpty(www.error) == false)
            {
                string sError = www.error;
                www.Dispose();
                if (sFlag == "config")
                {
                    if (Application.isEditor || (Application.platform == RuntimePlatform.WindowsPlayer && Config.DEBUG_WINDOWS))
                    {
                        Debug.LogWarning("no config");
                        UIAlertView.Close();
                        break;
                    }
                }
                Debug.LogError(sUrl + " " + sError);
                if (ii >= iLen - 1)
                {
                    ii = 0;
                    UIAlertView.ShowAlert("提示", "无法连接服务器，请检查设备的网络");
                    yield return new WaitForSeconds(2f);
                }
                else
                {
                    ii++;
                }
                continue;
            }
            else
            {
                UIAlertView.Close();
                string sJson = string.Empty;
                bool bError = false;
                try
                {
                    if (sFlag == "config")
                    {
                        byte[] input = www.bytes;
                        www.Dispose();

                        sJson = System.Text.Encoding.UTF8.GetString(GZip.UnZip(input, 0, -1));
                        char[] code = sJson.ToCharArray();
                        // Encoding.UTF8.GetString keeps a leading byte-order mark, so it is
                        // stripped before the JSON is parsed.
                        if (code.Length > 0 && code[0] == 0xFEFF)
                        {
                            sJson = new string(code, 1, code.Length - 1);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    bError = true;
                }
                if (bError)
                {
                    // An undecodable config is fetched again, from the next address, after a pause.
                    ii = (ii + 1) % iLen;
                    yield return new WaitForSeconds(2f);
                    continue;
                }
                if (bError == false && sFlag == "config")
                {
                    // The Lua callbacks run only after the config has loaded, and only if a proxy
                    // existed when the coroutine began.
                    yield return StartCoroutine(VersionChecker.LoadConfig(this, sJson, false));
                    if (proxy != null)
                    {
                        proxy.Require("libs.resmgr");
                        proxy.CallFunction0("libs.resmgr.OnDownloadServerList");
                        proxy.CallFunction0("libs.resmgr.OnDownloadGongGao");
                    }
                }
                break;
            }
        }
    }
    IEnumerator Start()
    {
        yield return StartCoroutine(DownloadText(Config.RAW_PATCH_URL_LIST, Config.CONFIG_FILE, "config"));
        Destroy(gameObject);
        yield break;
    }
    public static void RefreshSrvInfo()
    {
        GameObject go = GameObject.Find(GLOBAL_OBJECT);
        if (go != null)
        {
            return;
        }
        go = new GameObject(GLOBAL_OBJECT);
        go.AddComponent<SrvInfoRefresher>();
    }
}

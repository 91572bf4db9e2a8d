/*
 * Fetches a JSON location record for an IP address in the background. GetIPLocation stores the
 * address and starts the AsyncLoad coroutine. GetJSON returns "{}" until a response that parses as
 * JSON replaces it.
 */
using System.Collections;
using UnityEngine;

public class IPLocation : MonoBehaviour
{
    string ip = string.Empty;

    string sJSON = "{}";

    public void GetIPLocation(string ip)
    {
        this.ip = ip;

        StartCoroutine(AsyncLoad());
    }

    public string GetJSON()
    {
        return sJSON;
    }

    IEnumerator AsyncLoad()
    {
        bool bTimeOut = false;
        float fTimeOut = 60.0f;
        float fCostTime = 0.0f;

        // 使用WWW类加载
        WWW www = VersionChecker.NewWWW("http://int.dpool.sina.com.cn/iplookup/iplookup.php?format=json&ip=" + ip);

        while (!www.isDone && string.IsNullOrEmpty(www.error))
        {
            yield return new WaitForSeconds(1.0f);

            fCostTime += 1.0f;
            // The request is checked once per second, so the 60-second limit trips on the 61st
            // check, about 61 seconds after the start.
            if (fCostTime > fTimeOut)
            {
                bTimeOut = true;

                www.Dispose();
                break;
            }
        }
        
        if (!bTimeOut && string.IsNullOrEmpty(www.error))
        {
            Boomlagoon.JSON.JSONObject json = Boomlagoon.JSON.JSONObject.Parse(www.text);
            if (null != json)
            {
                sJSON = www.text;
            }
        }

        www.Dispose();
        yield break;
    }
}

/*
 * Sends one analytics event per call as a signed form POST. SendEvent creates a short-lived
 * GameObject that survives scene loads and starts StartSendEvent on it. That coroutine merges the
 * caller's JSON with the event id, a millisecond timestamp and device details from
 * PlatformInterface. It then hashes the result for the key field, posts it, and destroys its
 * object when the request ends.
 */
using System;
using System.Collections;
using Boomlagoon.JSON;
using System.IO.Compression;
using UnityEngine;

public class GameDataCollect : MonoBehaviour {
    public static string API_URL = "http://eventlog.example/tweb/logapi/eventslog";//正式版

	public IEnumerator StartSendEvent(string sEventId, string sServerId, string sJsonStr)
	{
        Int64 currentTicks = DateTime.UtcNow.Ticks;
        DateTime dtFrom = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        // Ticks are 100 ns each, so dividing by TicksPerMillisecond gives milliseconds since 1970;
        // one second past 1970 is 10,000,000 ticks, or 1000 ms.
        Int64 currentMillis = (currentTicks - dtFrom.Ticks) / TimeSpan.TicksPerMillisecond;

		//组装一个json
		JSONObject jobj = null;
		// If sJsonStr is null or empty, the event starts from an empty object. Otherwise the
		// caller's keys are kept, and the fields set below overwrite any key with the same name,
		// except role_id.
		if(!string.IsNullOrEmpty(sJsonStr)) 
		{
			jobj = JSONObject.Parse (sJsonStr);
		} 
		else 
		{
			jobj = new JSONObject();
		}


        // The millisecond timestamp makes each request URL differ from earlier ones, e.g. ?t=1000
        // one second after 1970.
        string sUrl = API_URL + "?t=" + currentMillis;//有时server可以处理缓存了，所以加了个随机数

		//json
		jobj["event_id"] = sEventId;
        // role_id is set to 0 only when the caller did not supply one.
        if(!jobj.ContainsKey("role_id"))
        {
            jobj["role_id"] = 0;
        }

        jobj["happend_time"] = currentMillis;
        

		//设备信息
		string platform = string.Empty;
		string device = string.Empty;
		string account_name = string.Empty;
		string did = string.Empty;
		string game_version = string.Empty;
		string os = string.Empty;
		string os_version = string.Empty;
		string device_name = string.Empty;
		string screen = string.Empty;
		string mno = string.Empty;
		string nm = string.Empty;
		// Every device field starts as an empty string. If PlatformInterface is missing, a key is
		// absent, or an exception occurs partway through, the event is still sent with those
		// fields left blank.
		try
		{
            PlatformInterface plat = PlatformInterface.GetSharedInstance();
            if(plat == null)
            {
                plat = PlatformInterface.InitSharedInstanceByConfigFile();
            }

			if(plat != null)
			{
				os = plat.GetOS();
                account_name = plat.GetUserId();
				string deviceinfo = plat.GetDeviceInfo();
				JSONObject fninfo = JSONObject.Parse(deviceinfo);
				if(fninfo != null)
				{
					if(fninfo.ContainsKey("deviceid")) did = fninfo["deviceid"].Str;
					if(fninfo.ContainsKey("devicetype")) device = fninfo["devicetype"].Str;
					if(fninfo.ContainsKey("devicename")) device_name = fninfo["devicename"].Str;
                    if (fninfo.ContainsKey("os") && !string.IsNullOrEmpty(fninfo["os"].Str)) os = fninfo["os"].Str;
                    if (fninfo.ContainsKey("os_version")) os_version = fninfo["os_version"].Str;
					if(fninfo.ContainsKey("networkname")) nm = fninfo["networkname"].Str;
					if(fninfo.ContainsKey("screen")) screen = fninfo["screen"].Str;
					if(fninfo.ContainsKey("appver")) game_version = fninfo["appver"].Str;
					if(fninfo.ContainsKey("operatorname")) mno = fninfo["operatorname"].Str;
					// platform is set only when both ids exist, joined with an underscore; for
					// example, 12 and 34 give 12_34.
					if(fninfo.ContainsKey("fnpid") && fninfo.ContainsKey("fngid"))
					{
						platform = fninfo["fnpid"].Str + "_" + fninfo["fngid"].Str;
					}
				}
			}
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}

		jobj["platform"] = platform;
		jobj["device"] = device;
		jobj["account_name"] = account_name;
		jobj["did"] = did;
		jobj["game_version"] = game_version;
		jobj["os"] = os;
		jobj["os_version"] = os_version;
		jobj["device_name"] = device_name;
		jobj["screen"] = screen;
		jobj["mno"] = mno;
		jobj["nm"] = nm;

        string sJson = jobj.ToString();
        // key is the lowercase MD5 of the exact serialized JSON followed by a fixed suffix, so any
        // change to sJson after this line would no longer match key.
        string sKey = MD5Util.StrMD5(sJson + "YOUR_EVENT_LOG_SIGN_SECRET").ToLower();

		//www
		WWWForm form = new WWWForm();
		form.AddField ("client", 1);
		form.AddField ("serverid", sServerId);
        form.AddField("json", sJson);
        form.AddField("key", sKey);

        using (WWW www = new WWW(sUrl, form))
        {
            // Resumes when the request finishes; neither the response nor any error is examined.
            yield return www;

            www.Dispose();
        }

        Destroy(gameObject);
	}

	public static void SendEvent(string sEvent, string sServerId, string sJsonStr)
	{
		try {
            GameObject go = new GameObject("GameDataCollect_" + sEvent);
            // The timed destroy ends the object after 10 seconds even if the request never
            // completes.
            Destroy(go, 10f);//超过10s强制让gameobject消耗

            DontDestroyOnLoad(go);
            GameDataCollect comp = go.AddComponent<GameDataCollect>();
            comp.StartCoroutine(comp.StartSendEvent(sEvent, sServerId, sJsonStr));
		} catch(Exception e) {
			Debug.LogException(e);
		}
	}
}

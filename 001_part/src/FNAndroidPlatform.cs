/*
 * Bridges the game's platform layer to the current Android activity. Most overrides look up
 * UnityPlayer.currentActivity and call a Java method, taking string fields from a JSONObject when
 * a payload is given. Account getters, login, payment and role-event reports pass straight
 * through. The activity's info call returns a JSON string: GetDeviceInfo hands it back raw, while
 * InternalGetLoginJSON and APMSubmitJSON parse it and merge its fields into their own data.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class FNAndroidPlatform : PlatformInterface
{
    /// <summary>
    /// Only the UnityPlayer class handle is cached here; the activity itself is fetched again on
    /// each GetInstance call.
    /// </summary>
    AndroidJavaClass m_JavaClass = null;
	private AndroidJavaObject GetInstance()
	{
		if (m_JavaClass == null)
		{
			m_JavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		}
		return m_JavaClass.GetStatic<AndroidJavaObject>("currentActivity");
	}
	
	public override string GetUserId()
	{
		return GetInstance().Call<string>("getUserId");
	}
	
	public override string GetUserName()
	{
		return GetInstance().Call<string>("getUserName");
	}
	
	public override string GetToken()
	{
		return GetInstance().Call<string>("getToken");
	}
	
	public override void InitSDK()
	{
	}

	// 登录
	public override void Login()
	{
		GetInstance().Call("login");
	}

    public override void SetOauthData(string oauthdata)
    {
        GetInstance().Call("setOauthData", oauthdata);
    }

	// 切换账号
	public override void Logout()
	{
		GetInstance().Call("logout");
	}

	/// <summary>
	/// This makes no Java call; it dispatches OnGotoMyPlatformCenter by name to the shared message
	/// object.
	/// </summary>
	public override void GotoPlatformCenter()
	{
		PlatformInterface.m_Message.SendMessage("OnGotoMyPlatformCenter");
	}

	public override bool IsLogined()
	{
		return GetInstance().Call<bool>("isLogined");
	}

	public override void PayJSON(JSONObject obj)
	{
		string product_id = obj["product_id"].Str;
		string account = obj["acc"].Str;
		string good_name = obj["good_name"].Str;
		string desc = obj["desc"].Str;
		string money = obj["money"].Str;
		string charge_ratio = obj["charge_ratio"].Str;
		string coinName = obj["coinName"].Str;

        string order_no = obj["order_no"].Str;
        // Hyphens become underscores before the id reaches Java, so "A-12-3" is sent as "A_12_3";
        // obj itself is not modified.
        order_no = order_no.Replace("-", "_");

        string server_id = obj["server_id"].Str;
        string player_id = obj["player_id"].Str;
        string player_name = obj["player_name"].Str;
        string player_grade = obj["player_grade"].Str;

        // All twelve values go out as strings, money and charge_ratio included, so no numeric
        // conversion happens here. Their order must match the Java pay signature.
        GetInstance().Call("pay", product_id, account, good_name, desc, money, charge_ratio, coinName, order_no, server_id, player_id, player_name, player_grade);
    }

    public override void OnPayOK()
    {
        GetInstance().Call("onPayOK");
    }

    public override void Exit()
    {
        GetInstance().Call("doSdkQuit");
    }

    public override void NotifyAfterEnterGameJSON(JSONObject obj)
    {
        Debug.Log("NotifyAfterEnterGameJSON " + obj.ToString());

        string roleid = obj["roleId"].Str;
        string roleName = obj["roleName"].Str;
        string rolelevel = obj["roleLevel"].Str;
        string serverid = obj["serverId"].Str;
        string servername = obj["serverName"].Str;
        
        GetInstance().Call("logEnterGame", roleid, roleName, rolelevel, serverid, servername);
    }

    public override void NotifyAfterCreateRoleJSON(JSONObject obj)
    {
        Debug.Log("NotifyAfterCreateRoleJSON " + obj.ToString());

        string roleid = obj["roleId"].Str;
        string roleName = obj["roleName"].Str;
        
        string serverid = obj["serverId"].Str;
        string servername = obj["serverName"].Str;

        GetInstance().Call("logCreateRole", roleid, roleName, serverid, servername);
    }

    public override void NotifyAfterRoleInfoChangeJSON(JSONObject obj)
    {
        Debug.Log("NotifyAfterRoleInfoChangeJSON " + obj.ToString());

        string rolelevel = obj["roleLevel"].Str;
        
        string serverid = obj["serverId"].Str;

        GetInstance().Call("logRoleLevel", rolelevel, serverid);
    }

    public override void NotifySDKLoginFinishJSON(JSONObject obj)
    {
        Debug.Log("NotifySDKLoginFinishJSON " + obj.ToString());
        string uid = obj["uid"].Str;
        GetInstance().Call("logLoginFinish", uid);
    }

    public override void NotifySelectServerJSON(JSONObject obj)
    {
        Debug.Log("NotifySelectServerJSON " + obj.ToString());

        string roleName = obj["userName"].Str;
        string roleLevel = obj["roleLevel"].Str;
        
        string serverid = obj["serverId"].Str;
        
        // Java receives roleLevel before roleName, and the name is read from the payload's
        // userName key.
        GetInstance().Call("logSelectServer", roleLevel, roleName, serverid);
    }

    public string GetFNInfo()
	{
        return GetInstance().Call<string>("GetFNInfo");
	}

	public override string GetDeviceInfo()
	{
		return GetFNInfo();
	}

    public override JSONObject InternalGetLoginJSON() 
    {
        // The base login JSON is reused with two changes. Its token string, which must itself be
        // JSON text, is replaced by the parsed object, and the activity's info JSON is added under
        // FNInfo.
        JSONObject obj = base.InternalGetLoginJSON();
        obj["token"] = JSONObject.Parse(obj["token"].Str);
        obj["FNInfo"] = JSONObject.Parse(GetFNInfo());
        return obj;
    }

    public override void APMSubmitJSON(JSONObject obj)
    {
        // This is parsed once, and each key it holds overrides a default set below. The null check
        // further down skips every override if parsing yields null.
        JSONObject fnInfoObj = JSONObject.Parse(GetFNInfo());
        
        string url = "http://apiapm.example/api/apm/**********";
        if (obj.ContainsKey("apiUrl"))
        {
            url = obj["apiUrl"].Str;
        }        
        
        // Unlike apiUrl, server_id and uid, the code and code_msg fields are read without a
        // ContainsKey check. code must be an integer string or int.Parse throws. serverid stays 0
        // when server_id is absent.
        int code = int.Parse(obj["code"].Str);
        
        int serverid = 0;
        if (obj.ContainsKey("server_id"))
        {
            serverid = int.Parse(obj["server_id"].Str);
        }
        
        string uid = GetUserId();
        if (obj.ContainsKey("uid"))
        {
            uid = obj["uid"].Str;
        }        
        
        string code_msg = obj["code_msg"].Str;
        // These are the defaults for when the info JSON lacks a key; device_type and os both start
        // as GetOS().
        string device_id = string.Empty;
        string device_type = GetOS();
        string device_model = DeviceInfo.GetDeviceModel();
        string app_ver = "1.0.0";
        string os = GetOS();
        string os_ver = DeviceInfo.GetSystemVersion();
        string opr = string.Empty;
        string net_type = string.Empty;
        string ex = "fn";
        string exl = string.Empty;

        // Carrier data maps to "2G/3G/4G" and LAN to "wifi". With no connection, net_type stays
        // empty unless networkname overrides it.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            net_type = "2G/3G/4G";
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            net_type = "wifi";
        }

        if (fnInfoObj != null)
        {
            if (fnInfoObj.ContainsKey("deviceid"))
            {
                device_id = fnInfoObj["deviceid"].Str;
            }

            if (fnInfoObj.ContainsKey("devicetype"))
            {
                device_type = fnInfoObj["devicetype"].Str;
            }

            if (fnInfoObj.ContainsKey("devicename"))
            {
                device_model = fnInfoObj["devicename"].Str;
            }

            // Only os needs a non-empty value to win, so an empty os keeps the GetOS() default.
            // Every other key replaces its default even with an empty string.
            if (fnInfoObj.ContainsKey("os") && !string.IsNullOrEmpty(fnInfoObj["os"].Str))
            {
                os = fnInfoObj["os"].Str;
            }

            if (fnInfoObj.ContainsKey("os_version"))
            {
                os_ver = fnInfoObj["os_version"].Str;
            }

            if (fnInfoObj.ContainsKey("networkname"))
            {
                net_type = fnInfoObj["networkname"].Str;
            }

            if (fnInfoObj.ContainsKey("fnchannel"))
            {
                ex = fnInfoObj["fnchannel"].Str;
            }
            
            if (fnInfoObj.ContainsKey("appver"))
            {
                app_ver = fnInfoObj["appver"].Str;
            }
            
            if (fnInfoObj.ContainsKey("operatorname"))
            {
                opr = fnInfoObj["operatorname"].Str;
            }
        }

        // exl is sent empty in every case.
        APM.Submit(url, code, serverid, uid, code_msg, device_id, device_type, device_model, app_ver, os, os_ver, opr, net_type, ex, exl);
    }
}

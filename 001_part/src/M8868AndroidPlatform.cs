/*
 * Forwards login, payment and exit to the current Android activity. Payments carry the player and
 * server ids and a float amount.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class M8868AndroidPlatform : PlatformInterface
{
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
        // The name is always empty, with no Java call.
        return string.Empty;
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

	// 切换账号
	public override void Logout()
	{
		GetInstance().Call("logout");
	}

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
		//支付
		string orderno = obj["order_no"].Str;
		string good_name = obj["good_name"].Str;
		string playerId = obj["player_id"].Str;
		string serverId = obj["server_id"].Str;
		// The amount is kept as a float rather than truncated, so "12.5" stays 12.5. The
		// culture-invariant parse needs a dot separator.
		float money = float.Parse(obj["money"].Str, System.Globalization.CultureInfo.InvariantCulture);
		
        // The order is order number, player id, goods name, server id, then the float amount.
        GetInstance().Call("pay", orderno, playerId, good_name, serverId, money);
	}

    public override void Exit()
    {
        GetInstance().Call("doSdkQuit");
    }
}

/*
 * Forwards login and account calls to the current Android activity. Payments are sent with a
 * notify URL and the amount converted to an integer.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class HTCAndroidPlatform : PlatformInterface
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
		string order_no = obj["order_no"].Str;
		string product_id = obj["product_id"].Str; 
		string good_name = obj["good_name"].Str;
		string desc = obj["desc"].Str;
		string notify_url = obj["notify_url"].Str;
		// The amount is multiplied by 100 in decimal, then truncated, so "12.34" gives 1234 and
		// "0.015" gives 1. The parse is culture-invariant, so a dot separator is required.
		int money = (int)(decimal.Parse(obj["money"].Str, System.Globalization.CultureInfo.InvariantCulture) * 100);

        // money is the only non-string argument, so the Java pay method receives an int last.
        GetInstance().Call("pay", order_no, product_id, good_name, desc, notify_url, money);
	}
}

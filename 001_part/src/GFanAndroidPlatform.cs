/*
 * Forwards login, account and payment calls to the current Android activity through Java method
 * calls, converting the payment amount before sending it.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class GFanAndroidPlatform : PlatformInterface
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
		//支付
		string orderno = obj["order_no"].Str;
		string goodsname = obj["good_name"].Str;
		string desc = obj["desc"].Str;
		
		// 元转角
		int goodsfee = (int)(decimal.Parse(obj["money"].Str, System.Globalization.CultureInfo.InvariantCulture) * 10);
        // goodsfee is money times 10 in decimal, truncated by the int cast, so "6.5" gives 65 and
        // "6.55" also gives 65. The parse is culture-invariant, so money must use a dot separator.
        GetInstance().Call("pay", orderno, goodsfee, goodsname, desc);
	}
}

/*
 * Forwards login, logout, account switching and payment to the current Android activity, passing
 * every payment field through as a string.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class LeShiAndroidPlatform : PlatformInterface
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

	public override void Logout()
	{
		GetInstance().Call("logout");
	}

	/// <summary>
	/// This is separate from Logout and calls the Java SwitchAccount method by that exact
	/// case-sensitive name.
	/// </summary>
	public override void SwitchAccount()
	{
		GetInstance().Call("SwitchAccount");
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
		string account = obj["acc"].Str;
		// The access token comes from the payload's accesstoken key, not from GetToken().
		string accessToken = obj["accesstoken"].Str;
		string orderId = obj["order_no"].Str;
		// product_id goes out as the product name and good_name as the description, alongside
		// desc.
		string productName = obj["product_id"].Str;
		string description = obj["good_name"].Str;
		string desc = obj["desc"].Str;
		string notifyUrl = obj["notify_url"].Str;
		string payAmount = obj["money"].Str;

		// payAmount is the raw money string; nothing is converted before the call.
		GetInstance().Call("pay", account, accessToken, orderId, productName, description, desc, notifyUrl, payAmount);
	}

	public override void Exit()
	{
		GetInstance().Call("doSdkQuit");
	}
}

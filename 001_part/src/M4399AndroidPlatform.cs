/*
 * Forwards login, payment and exit to the current Android activity, and reports the server id
 * after the player enters the game.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class M4399AndroidPlatform : PlatformInterface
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
        // The name is always empty; only the user id and token come from Java.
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
		// The float parse followed by the int cast truncates, so "30.9" gives 30. Java pay
		// receives the order number, the int amount and the goods name, in that order.
		int money = (int)(float.Parse(obj["money"].Str, System.Globalization.CultureInfo.InvariantCulture));
		
        GetInstance().Call("pay", orderno, money, good_name);
	}

    public override void Exit()
    {
        GetInstance().Call("doSdkQuit");
    }

    public void SubmitPlayerInfo(string serverId)
    {
        this.GetInstance().Call("SubmitPlayerInfo", serverId);
    }

    public override void NotifyAfterEnterGameJSON(JSONObject obj)
    {
        // Reads p_server_id, a different key from the server_id used in payment payloads.
        string sid = obj["p_server_id"].Str;    //服务器id
        SubmitPlayerInfo(sid);
    }
}

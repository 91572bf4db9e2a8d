/*
 * Forwards the game's platform calls to the current Android activity. Exit uses exitGame, and the
 * enter-game and create-role events both report just the server id.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class IQIYIAndroidPlatform : PlatformInterface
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

	public override void Exit()
	{
        // Uses the Java exitGame method, and this platform's message class quits the app from
        // OnExitGame.
        GetInstance().Call("exitGame");
	}

	public override bool IsLogined()
	{
        return GetInstance().Call<bool>("isLogined");
	}

    public void SubmitPlayerInfo(string serverId)
    {
        GetInstance().Call("SubmitPlayerInfo", serverId);
    }
	
	public override void NotifyAfterEnterGameJSON(JSONObject obj)
    {
        string serverId = obj["server_id"].Str;

        SubmitPlayerInfo(serverId);
    }

    public override void NotifyAfterCreateRoleJSON(JSONObject obj)
    {
        // Create-role reuses the enter-game report, so only server_id is read.
        NotifyAfterEnterGameJSON(obj);
    }

	public override void PayJSON(JSONObject obj)
	{
		// 充值
		string roleId = obj["player_id"].Str;
		string serverId = obj["server_id"].Str;
		string orderno = obj["order_no"].Str;
		// The value is parsed as a float and truncated toward zero, so "6.99" becomes 6 and "0.5"
		// becomes 0.
		int money = (int)(float.Parse(obj["money"].Str, System.Globalization.CultureInfo.InvariantCulture));
		
        // money leads the argument list as an int, followed by three strings.
        GetInstance().Call("pay", money, roleId, serverId, orderno);
	}
}

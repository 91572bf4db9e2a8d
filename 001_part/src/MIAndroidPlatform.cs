/*
 * Forwards the game's platform calls to the current Android activity. InitSDK sends the app id and
 * key from GetAppInfo, and payment sends role details with an integer amount.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class MIAndroidPlatform : PlatformInterface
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
        //取得相关参数：miAppId,miAppKey
        AppInfo info = GetAppInfo(GetGameName(), GetPlatformName(), GetOS());
        // The AppInfo object is logged before the Java call.
        Debug.Log(info);
        // Only m_AppId and m_AppKey are passed, in that order.
        GetInstance().Call("initSDK", info.m_AppId, info.m_AppKey);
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
		string balance = obj["balance"].Str;	//该角色余额
		string playerId = obj["player_id"].Str;
		string player_name = obj["player_name"].Str;
		string roleLevel = obj["player_grade"].Str;
		string orderno = obj["order_no"].Str;
		string payType = obj["charge_type"].ToString();
		string vip = obj["vip"].Str;
        int money = (int)float.Parse(obj["money"].Str, System.Globalization.CultureInfo.InvariantCulture);	//购物币金额，单位为元，取值为大于0的整数
		
		// The int cast above truncates any fractional amount, so "6.9" becomes 6.
		string serverName = obj["server_name"].Str;    //角色所属服务器名称
		string guildName = obj["guild"].Str;     //角色所属帮派名称

        // money is the only int argument and comes second, after orderno; balance, vip and level
        // stay strings.
        GetInstance().Call("pay", orderno, money, balance, vip, roleLevel, guildName, player_name, playerId, serverName, payType);
	}
}

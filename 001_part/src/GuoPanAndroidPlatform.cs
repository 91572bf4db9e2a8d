/*
 * Forwards the game's platform calls to the current Android activity, passing payment fields as
 * strings. Enter-game, create-role, role-change and disconnect notifications all funnel into one
 * player-info report. Its type field marks which event occurred.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class GuoPanAndroidPlatform : PlatformInterface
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
		string goodsId = obj["product_id"].Str; 
		string goodsname = obj["good_name"].Str;
		string desc = obj["desc"].Str;
		string roleId = obj["player_id"].Str;
		string roleName = obj["player_name"].Str;
		string money = obj["money"].Str;
		string serverId = obj["server_id"].Str;
		string serverName = obj["server_name"].Str;

		// The argument order differs from the read order: goods id, name, description and money
		// come before the order number, followed by the role and server fields.
		GetInstance().Call("pay", goodsId, goodsname ,desc, money, orderno, roleId, roleName, serverId, serverName);
	}

    public override void Exit()
    {
        GetInstance().Call("doSdkQuit");
    }

    /// <summary>
    /// Passes all nine strings straight to the Java SubmitPlayerInfo method; the notify overrides
    /// build them from a payload.
    /// </summary>
    public void SubmitPlayerInfo(string type, string serverid, string serverName, string roleid, string roleName, string roleLevel, string balance, string vip, string guildname)
    {
        GetInstance().Call("SubmitPlayerInfo", type, serverid, serverName, roleid, roleName, roleLevel, balance, vip, guildname);
    }

    public override void NotifyAfterEnterGameJSON(JSONObject obj)
    {
        string type = obj["type"].Str;  //事件类型（createrole:创建角色）/ （levelup:角色升级） /（entergame:其他事件：如登陆、进入游戏）
        // These keys use the payment naming (server_id, player_name, player_grade, player_id), not
        // the camelCase keys read elsewhere.
        string serverid = obj["server_id"].Str;
        string serverName = obj["server_name"].Str;
        string roleName = obj["player_name"].Str;
        string roleLevel = obj["player_grade"].Str;
        string balance = obj["balance"].Str;
        string vip = obj["vip"].Str;
        string guildname = obj["guild_name"].Str;
        string roleid = obj["player_id"].Str;

        // The raw payload is logged before the Java call.
        Debug.Log("SubmitPlayerInfo " + obj.ToString());
        SubmitPlayerInfo(type, serverid, serverName, roleid, roleName, roleLevel, balance, vip, guildname);
    }

    /// <summary>
    /// These reuse the enter-game report, whose "type" tells the events apart.
    /// </summary>
    public override void NotifyAfterCreateRoleJSON(JSONObject obj)
    {
        NotifyAfterEnterGameJSON(obj);
    }

    public override void NotifyAfterRoleInfoChangeJSON(JSONObject obj)
    {
        NotifyAfterEnterGameJSON(obj);
    }

    /// <summary>
    /// Disconnect is reported the same way, so its payload needs every key the enter-game report
    /// reads, including type.
    /// </summary>
    public override void NotifyOnDisconnectJSON(JSONObject obj)
    {
        NotifyAfterEnterGameJSON(obj);
    }
}

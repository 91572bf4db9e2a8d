using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// DJOY.COM的Android平台接口实现实现.
/// </summary>
public class DownjoyAndroidPlatform : PlatformInterface
{
    private AndroidJavaClass m_JavaClass;

    /// <summary>
    /// 获取平台SDK上下文.
    /// </summary>
    /// <returns>平台SDK上下文.</returns>
    private AndroidJavaObject GetInstance()
    {
        if (m_JavaClass == null)
        {
            m_JavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        }

        // Only the class is cached; currentActivity is fetched on every call, so it follows the
        // current activity.
        return m_JavaClass.GetStatic<AndroidJavaObject>("currentActivity");
    }

    /// <summary>
    /// Gets the user identifier.
    /// </summary>
    /// <returns>
    /// The user identifier.
    /// </returns>
    public override string GetUserId()
    {
        return this.GetInstance().Call<string>("getUserId");
    }
    /// <summary>
    /// Gets the name of the user.
    /// </summary>
    /// <returns>
    /// The user name.
    /// </returns>
    public override string GetUserName()
    {
        return this.GetInstance().Call<string>("getUserName");
    }

    /// <summary>
    /// Gets the token.
    /// </summary>
    /// <returns>
    /// The token.
    /// </returns>
    public override string GetToken()
    {
        return this.GetInstance().Call<string>("getToken");
    }

    /// <summary>
    /// Inits the SDK.
    /// </summary>
    public override void InitSDK()
    {
        
    }

    /// <summary>
    /// Login this instance.
    /// </summary>
    public override void Login()
    {
        this.GetInstance().Call("login");
    }

    /// <summary>
    /// Logout this instance.
    /// </summary>
    public override void Logout()
    {
        this.GetInstance().Call("logout");
    }

    /// <summary>
    /// Gotos the platform center.
    /// </summary>
    public override void GotoPlatformCenter()
    {
        PlatformInterface.m_Message.SendMessage("OnGotoMyPlatformCenter");   
    }

    /// <summary>
    /// Determines whether this instance is logined.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is logined; otherwise, <c>false</c>.
    /// </returns>
    public override bool IsLogined()
    {
        return this.GetInstance().Call<bool>("isLogined");
    }

    /// <summary>
    /// Pays for json.
    /// </summary>
    /// <param name='obj'>
    /// Object. 参数包括 订单号 order_no, 价格 money， 商品名称 good_name, 商品描述 desc, 服务器ID server_id, 服务器名称 server_name, 人物姓名 player_name, 玩家ID player_id.
    /// </param>
    public override void PayJSON(JSONObject obj)
    {
        string strOrderId = obj["order_no"].Str;
        string strProductName = obj["good_name"].Str;
        string strProductDesc = obj["desc"].Str;
        string strRoleId = obj["player_id"].Str;
        // Passed as a float without scaling or rounding, unlike the integer amounts of the other
        // adapters.
        float fMoney = float.Parse(obj["money"].Str, System.Globalization.CultureInfo.InvariantCulture);
        string strServerName = obj["server_name"].Str;
        string strRoleName = obj["player_name"].Str;
        string strServerId = obj["server_id"].Str;
        // The Java pay method takes money first and order id fourth, so this order differs from
        // the reads above.
        this.GetInstance().Call("pay", new object[] { fMoney, strProductName, strProductDesc, strOrderId, strServerId, strServerName, strRoleId, strRoleName});

    }

    public override void Exit()
    {
    	// Asks the SDK to quit; Application.Quit is not called here.
    	this.GetInstance().Call("doSdkQuit");      
    }
    
    public void SubmitPlayerInfo(string serverid, string serverName, string roleid, string roleName, string roleLevel, string rolectime, string rolelevelmtime)
    {
		// Positional order must match the Java SubmitPlayerInfo method.
		this.GetInstance().Call("SubmitPlayerInfo", new object[] { serverid,  serverName,  roleid, roleName, roleLevel, rolectime, rolelevelmtime});
		
    }
    
    /// <summary>
    /// Reads seven keys from the object; player_grade is reported as the role level.
    /// </summary>
    public override void NotifyAfterEnterGameJSON(JSONObject obj)
    {
        string strServerName = obj["server_name"].Str;
        string strRoleName = obj["player_name"].Str;
        string strRoleGrade = obj["player_grade"].Str;
        string strServerId = obj["server_id"].Str;
        string strRoleId = obj["player_id"].Str;
        string strRolelevelmtime = obj["rolelevelmtime"].Str;
        string strRolectime = obj["rolectime"].Str;
        // Creation time is passed before level-change time, the reverse of the order they are read
        // in.
        this.SubmitPlayerInfo(strServerId, strServerName, strRoleId, strRoleName, strRoleGrade, strRolectime, strRolelevelmtime);
    }
    
}

using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// 酷派的Android平台接口实现实现.
/// </summary>
public class CoolPadAndroidPlatform : PlatformInterface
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
        // Always empty, unlike the token and login state, which come from the activity.
        return string.Empty;
    }

    /// <summary>
    /// Gets the name of the user.
    /// </summary>
    /// <returns>
    /// The user name.
    /// </returns>
    public override string GetUserName()
    {
        return string.Empty;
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
        // Sends a message through m_Message instead of calling the activity.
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
    /// Object. 参数包括 订单号 order_no, 价格 money， 商品编号 waresid, 账号 acc, 令牌 accesstoken, 商品名称 good_name.
    /// </param>
    public override void PayJSON(JSONObject obj)
    {
        string strOrderId = obj["order_no"].Str;
		string strWaresid = obj["waresid"].Str;
		string strAcc = obj["acc"].Str;
		string strAccesstoken = obj["accesstoken"].Str;
        string strProductName = obj["good_name"].Str;
        // Sent as an integer number of hundredths, so "6.5" becomes 650; any fraction below a
        // hundredth is truncated.
        int iMoney = (int)(decimal.Parse(obj["money"].Str, System.Globalization.CultureInfo.InvariantCulture) * 100);
        // Positional order must match the Java pay method: order, wares id, account, access token,
        // product name, money.
        this.GetInstance().Call("pay", new object[] { strOrderId, strWaresid, strAcc, strAccesstoken, strProductName, iMoney });
        

    }
    
}

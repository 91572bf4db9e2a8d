using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
///  百度应用的Android平台接口实现实现.
/// </summary>
public class BaiduAndroidPlatform : PlatformInterface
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

        // Only the UnityPlayer class is cached; currentActivity is read on every call, so the
        // current activity is always used.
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
        // Always empty; this adapter does not read a user name.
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
        // Handled on the Unity side by messaging m_Message; the Java activity is not called.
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
    /// Object. 参数包括 订单号 order_no, 价格 money, 支付方式 charge_type，商品名称 good_name， 回调地址 notify_url.
    /// </param>
    public override void PayJSON(JSONObject obj)
    {
        string strOrderId = obj["order_no"].Str;

		string charge_type = obj["charge_type"].ToString();
		string strProductName = obj["good_name"].Str;
		string strNotifyUrl = obj["notify_url"].Str;
		// Truncated toward zero and sent unscaled, so "6.5" becomes 6. float.Parse throws if money
		// is not numeric.
		int iMoney = (int)float.Parse(obj["money"].Str, System.Globalization.CultureInfo.InvariantCulture);
        // Positional order must match the Java pay method: order, charge type, product name,
        // money, notify URL.
        this.GetInstance().Call("pay", new object[] { strOrderId, charge_type, strProductName, iMoney, strNotifyUrl});
       

    }

    /// <summary>
    /// Exit this instance.
    /// </summary>
    public override void Exit()
    {
        this.GetInstance().Call("GameExit");
    }
    
}

/*
 * Forwards login, token and payment calls to the current Android activity. The user id and name
 * are always empty here, so only the token comes from Java.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class LenovoAndroidPlatform : PlatformInterface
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
        // Returns an empty string without asking Java, as GetUserName does.
        return string.Empty;
    }

    public override string GetUserName()
    {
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
        string orderno = obj["order_no"].Str;
        // waresid is read straight from the payload rather than product_id.
        string waresid = obj["waresid"].Str;

        // 元转分
        int money = (int)(decimal.Parse(obj["money"].Str, System.Globalization.CultureInfo.InvariantCulture) * 100);

        // Yuan becomes fen through decimal times 100, then truncation, so "18.88" gives 1888 and
        // "0.999" gives 99. The amount is the last argument and is an int.
        GetInstance().Call("pay", orderno, waresid, money);
    }
	
    public override void Exit()
    {
        GetInstance().Call("doSdkQuit");
    }
}

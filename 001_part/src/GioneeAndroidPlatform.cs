/*
 * Connects the game's platform calls to the current Android activity. The user name is always
 * empty here, and payment sends only the order number and its submit time.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class GioneeAndroidPlatform : PlatformInterface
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
        // Returns an empty name without asking Java.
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
        string submit_time = obj["submit_time"].Str;
        // Only order_no and submit_time are forwarded; any other payment fields in obj are
        // ignored.
        GetInstance().Call("pay", orderno, submit_time);
    }

    public override void Exit()
    {
        // Quitting goes through the Java doSdkQuit method, while Application.Quit lives in this
        // platform's message class.
        GetInstance().Call("doSdkQuit");
    }
}

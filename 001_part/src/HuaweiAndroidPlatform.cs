/*
 * Drives the Android activity for initialisation, login and payment. InitSDK passes app
 * credentials from GetAppInfo to Java. Enter-game and role-change events share one player-info
 * report, whose grade is parsed to an integer.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class HuaweiAndroidPlatform : PlatformInterface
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
        // The name is always empty, and GetToken returns the user id in place of a separate token.
        return string.Empty;
    }

    public override string GetToken()
    {
        return GetUserId();
    }

    public override void InitSDK()
    {
        // Credentials are looked up by game, platform name and OS, then passed to the Java initSDK
        // as four strings.
        AppInfo info = GetAppInfo(GetGameName(), GetPlatformName(), GetOS());
        GetInstance().Call("initSDK", info.m_AppId, info.m_CPId, info.m_AppKey ,info.m_SecurityKey);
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
        string company_name = obj["company_name"].Str;
        string money = obj["money"].Str;
        string good_name = obj["good_name"].Str;
        string orderno = obj["order_no"].Str;
        string desc = obj["desc"].Str;
        string notify_url = obj["notify_url"].Str;

        // money is sent as the raw string, with no unit conversion here.
        GetInstance().Call("pay", company_name, money, good_name, orderno, desc, notify_url);
    }

    public void SubmitPlayerInfo(int grade, string roleName, string serverName, string guildName)
    {        
        GetInstance().Call("SubmitPlayerInfo", grade, roleName, serverName, guildName);
    }

    public override void NotifyAfterEnterGameJSON(JSONObject obj)
    {
        string serverName = obj["server_name"].Str;
        string roleName = obj["player_name"].Str;
        string guildName = obj["guild_name"].Str;
        // player_grade must be an integer string, or int.Parse throws and no report is sent.
        int grade = int.Parse(obj["player_grade"].Str);

        SubmitPlayerInfo(grade, roleName, serverName, guildName);
    }

    public override void NotifyAfterRoleInfoChangeJSON(JSONObject obj)
    {
        // Role changes resend the same report, so this payload must carry the enter-game keys.
        NotifyAfterEnterGameJSON(obj);
    }
}

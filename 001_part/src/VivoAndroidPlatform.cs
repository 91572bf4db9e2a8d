/*
 * Passes the platform interface through to Java methods on the current Unity Android activity
 * using AndroidJavaObject calls. Account queries, login and logout go straight to the activity.
 * PayJSON and NotifyAfterEnterGameJSON first unpack string fields from a JSON object, convert the
 * numeric ones and pass them as positional arguments. Java calls are matched by method name and
 * argument list, so the order and types here must match the Java side.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class VivoAndroidPlatform : PlatformInterface
{
    private AndroidJavaClass m_JavaClass = null;
    public VivoAndroidPlatform()
    { 
    }
    /// <summary>
    /// The UnityPlayer class handle is created on first use and then reused. currentActivity is
    /// read on every call, so each call goes to whatever activity is current.
    /// </summary>
    AndroidJavaObject GetInstance()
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

    /// <summary>
    /// Left empty, so no OnInitSDK message is sent from here.
    /// </summary>
    public override void InitSDK()
    {
    }
    public override void Login()
    {
        GetInstance().Call("login");
    }
    public override void Logout()
    {
        GetInstance().Call("logout");
    }
    public override void GotoPlatformCenter()
    {
        m_Message.SendMessage("OnGotoMyPlatformCenter");
    }
    public override bool IsLogined()
    {
        return GetInstance().Call<bool>("isLogined");
    }
    public override void PayJSON(JSONObject obj)
    {
        AppInfo info = GetAppInfo();

        string p_order_no = obj["p_order_no"].Str;
        string p_access_key = obj["p_access_key"].Str;

        string p_app_id = info.m_AppId;
        string order_no = obj["order_no"].Str;
        // Money arrives as a decimal string in invariant culture and is scaled to hundredths,
        // dropping any remainder: "6.5" gives 650 and "0.015" gives 1.
        int money = (int)(decimal.Parse(obj["money"].Str, System.Globalization.CultureInfo.InvariantCulture) * 100);
        string good_name = obj["good_name"].Str;
        string desc = obj["desc"].Str;
        string balance = obj["balance"].Str;
        string vip = obj["vip"].Str;
        // int.Parse throws a FormatException if the grade is not a plain integer.
        int player_grade = int.Parse(obj["player_grade"].Str);
        string player_name = obj["player_name"].Str;
        string guildname = obj["guildname"].Str;
        string server_name = obj["server_name"].Str;
        string player_id = obj["player_id"].Str;
        // Arguments are positional, so player_id must stay before player_name even though the
        // locals are read in the other order.
        GetInstance().Call("pay",
                           p_order_no, 
                           p_access_key,
                           p_app_id,
                           order_no,
                           money,
                           good_name,
                           desc,
                           balance,
                           vip,
                           player_grade,
                           player_id,
                           player_name,
                           guildname,
                           server_name);
    }
    public void SubmitPlayerInfo(string roleId, int roleLevel, int serverId, string roleName, string serverName)
    {
        GetInstance().Call("SubmitPlayerInfo", 
                           roleId, //角色id
                           roleLevel, //角色等级
                           serverId, //区服
                           roleName, //角色
                           serverName //区服
                           );
    }
    public override void NotifyAfterEnterGameJSON(JSONObject obj)
    {
        string server_name = obj["server_name"].Str;
        string player_name = obj["player_name"].Str;
        // server_id and player_grade are parsed here because SubmitPlayerInfo sends them to Java
        // as ints, and a non-integer string throws.
        int server_id = int.Parse(obj["server_id"].Str);
        int player_grade = int.Parse(obj["player_grade"].Str);
        string player_id = obj["player_id"].Str;
        SubmitPlayerInfo(player_id, player_grade, server_id, player_name, server_name);
    }
}

/*
 * Connects the platform interface to a native helper library through P/Invoke, passing the current
 * activity's raw Java object as the context for each entry point. Results come back asynchronously
 * by name: native calls receive the GameObject name "GamePlatform" and a listener method name.
 * YJAndroidPlatformMessage.OnLoginResult fills the user id, name and token fields that the getters
 * here return. Pay, role and event JSON from the game is unpacked and routed to pay or charge, and
 * to setRoleData or setData under fixed keys.
 */
using UnityEngine;   
using System;
using System.Runtime.InteropServices;
using Boomlagoon.JSON;

public class YJAndroidPlatform : PlatformInterface
{
    /// <summary>
    /// Account data is filled in by the setters, and IsLogined checks only that m_Token is
    /// non-empty.
    /// </summary>
    public string m_UserId = string.Empty;
    public string m_UserName = string.Empty;
    public string m_Token = string.Empty;

    public YJAndroidPlatform()
    {
    }

    public override string GetUserId() { return m_UserId; }
    public override void SetUserId( string sUserId ) { m_UserId = sUserId; }

    public override string GetUserName() { return m_UserName; }
    public void SetUserName( string sUserName ) { m_UserName = sUserName; }

    public override string GetToken() { return m_Token; }
    public override void SetToken( string sToken ) { m_Token = sToken; }

    /// <summary>
    /// Each native entry point takes the activity's raw JNI object as context. Where present,
    /// gameObject and listener name the receiver of the asynchronous result.
    /// </summary>
    [DllImport("gangaOnlineUnityHelper", EntryPoint = "login")]
    static extern void login(IntPtr context, string customParams);
    [DllImport("gangaOnlineUnityHelper", EntryPoint = "logout")]
    static extern void logout(IntPtr context, string customParams);
    [DllImport("gangaOnlineUnityHelper", EntryPoint = "exit")]
    static extern void exit(IntPtr context, string gameObject, string listener);
    [DllImport("gangaOnlineUnityHelper", EntryPoint = "setLoginListener")]
    static extern void setLoginListener(IntPtr context, string gameObject, string listener);
    [DllImport("gangaOnlineUnityHelper", EntryPoint = "pay")]
    static extern void pay(IntPtr context, string gameObject, int unitPrice, string unitName, int count, string callBackInfo, string callBackUrl, string payResultListener);
    [DllImport("gangaOnlineUnityHelper", EntryPoint = "charge")]
    static extern void charge(IntPtr context, string gameObject, string itemName, int unitPrice, int count, string callBackInfo, string callBackUrl, string payResultListener);
    [DllImport("gangaOnlineUnityHelper", EntryPoint = "setRoleData")]
    static extern void setRoleData(IntPtr context, string roleId, string roleName, string roleLevel, string zoneId, string zoneName);
    [DllImport("gangaOnlineUnityHelper", EntryPoint = "setData")]
    static extern void setData(IntPtr context, string key, string value);
    [DllImport("gangaOnlineUnityHelper", EntryPoint = "extend")]
    static extern void extend(IntPtr context, string data, string gameObject, string listener);

    /// <summary>
    /// No setup happens here and no init message is sent.
    /// </summary>
    public override void InitSDK() { }
    public override void Login() { InternalLogin(); }
    public override void Logout() { InternalLogout(); }
    public override void GotoPlatformCenter() { m_Message.SendMessage("OnGotoMyPlatformCenter"); }
    public override bool IsLogined() { return !string.IsNullOrEmpty(m_Token); }
    public override void PayJSON(JSONObject obj)
    { 
        string order_no = obj["order_no"].Str;
        int money = (int)(decimal.Parse(obj["money"].Str, System.Globalization.CultureInfo.InvariantCulture) * 100);
        string good_name = obj["good_name"].Str;
        string notify_url = obj["notify_url"].Str;
        // Only a change_money value of exactly the string "1" selects charge, and a missing key or
        // any other value uses pay.
        if( obj.ContainsKey("change_money") && obj["change_money"].Str == "1" )
        {
            // Count is always 1, order_no travels as the callback info and notify_url as the
            // callback URL. Money is in hundredths, so "12.34" becomes 1234.
            InternalCharge(money, good_name, 1, order_no, notify_url);
        }
        else
        {
            InternalPay(money, good_name, 1, order_no, notify_url);
        }
    }
    public override void NotifyAfterEnterGameJSON(JSONObject obj)
    {
        string roleId = obj["roleId"].Str;
        string roleName = obj["roleName"].Str;
        string zoneId = obj["zoneId"].Str;
        string roleLevel = obj["roleLevel"].Str;
        string zoneName = obj["zoneName"].Str;
        string balance = obj["balance"].Str;
        string vip = obj["vip"].Str;
        string partyName = obj["partyName"].Str;
        // Only five fields go to setRoleData, and the full JSON, including any other fields, is
        // also sent as text under the enterServer key.
        InternalSetRoleData(roleId, roleName, roleLevel, zoneId, zoneName);
        InternalSetData("enterServer", obj.ToString());
    }
    /// <summary>
    /// Role creation and role info changes forward the whole object as text, keyed createrole and
    /// levelup respectively.
    /// </summary>
    public override void NotifyAfterCreateRoleJSON(JSONObject obj)
    {
        InternalSetData("createrole", obj.ToString());
    }
    public override void NotifyAfterRoleInfoChangeJSON(JSONObject obj)
    {
        InternalSetData("levelup", obj.ToString());
    }
    public override void Exit() { InternalExit(); }

    /// <summary>
    /// Each static helper holds the UnityPlayer class and the current activity in using blocks, so
    /// both Java references are released after the native call. The raw context pointer is
    /// therefore only usable inside the block.
    /// </summary>
    public static void InternalLogin()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            IntPtr context = jo.GetRawObject();

            // The listener is registered before login so that the result reaches
            // GamePlatform.OnLoginResult.
            setLoginListener(context, "GamePlatform", "OnLoginResult");
            login(context, "Login");
        }
    }
    public static void InternalLogout()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            IntPtr context = jo.GetRawObject();

            // The same login listener is registered before logout. In OnLoginResult, a result of
            // "0" clears the account fields and raises OnLogout.
            setLoginListener(context, "GamePlatform", "OnLoginResult");
            logout(context, "Logout");
        }
    }
    public static void InternalExit()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            IntPtr context = jo.GetRawObject();

            // The native exit reports to GamePlatform.OnQuit, which quits the application.
            exit(context, "GamePlatform", "OnQuit");
        }
    }
    public static void InternalPay(int unitPrice, string unitName, int count, string callBackInfo, string callBackUrl)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            IntPtr context = jo.GetRawObject();

            pay(context, "GamePlatform", unitPrice, unitName, count, callBackInfo, callBackUrl, "OnPay");
        }
    }
    public static void InternalCharge(int unitPrice, string unitName, int count, string callBackInfo, string callBackUrl)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            IntPtr context = jo.GetRawObject();

            // Native charge takes the item name before the unit price, the reverse of pay, so the
            // two are swapped here.
            charge(context, "GamePlatform", unitName, unitPrice, count, callBackInfo, callBackUrl, "OnPay");
        }
    }
    public static void InternalSetRoleData(string roleId, string roleName, string roleLevel, string zoneId, string zoneName)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            IntPtr context = jo.GetRawObject();

            setRoleData(context, roleId, roleName, roleLevel, zoneId, zoneName);
        }
    }
    public static void InternalSetData(string key, string value)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            IntPtr context = jo.GetRawObject();
            setData(context, key, value);
        }
    }
    public static void Extend(string data)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            IntPtr context = jo.GetRawObject();

            // Results of extend are sent to GamePlatform.OnExtend.
            extend(context, data, "GamePlatform", "OnExtend");
        }
    }
}

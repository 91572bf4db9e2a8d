/*
 * Runs account login, registration and logout against an HTTP account service, keeping the session
 * token, user name, password and user id in static fields. Requests go through PlatformWWWTask,
 * whose callbacks parse a JSON reply with a numeric "state", where 0 means success. Results are
 * reported by SendMessage to the object named by PlatformInterface.PLATFORM_MESSAGE_OBJECT. Saved
 * accounts, the last account used and an auto-login flag live in one JSON string stored through
 * PlatformData under "sj_plat"/"login_info", and each helper reads, edits and writes back that
 * whole string. InitSDK must run first, because it supplies the app id and key sent with every
 * request and may start an auto-login.
 */
using System;
using Boomlagoon.JSON;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;


public class MeldarixPlatform {
	public static string PROTOCOL = "http"; // http, https
	public static string PORT = "8000";

	private static string m_AppID = string.Empty;
	private static string m_AppKey = string.Empty;
	/// <summary>
	/// Non-empty only after a successful login reply; IsLogined tests exactly this field.
	/// </summary>
	private static string m_LoginToken = string.Empty;
	private static string m_UserName = string.Empty;
	/// <summary>
	/// Holds the password from the latest login or register attempt, so the success callbacks can
	/// save it or log in with it.
	/// </summary>
	private static string m_Password = string.Empty;
	private static string m_UserID = string.Empty;

    public static string LOGIN_HOST
    {
        get
        {
            // The debug switches are read by reflection on every access. A type named Config with
            // public static bool fields DEBUG_EDITOR and DEBUG_WINDOWS must exist in
            // Assembly-CSharp.
            Type configType = UnityEngine.Types.GetType("Config", "Assembly-CSharp");
            System.Reflection.FieldInfo fi = null;

            fi = configType.GetField("DEBUG_EDITOR", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy);
            // In the editor, the debug host is used when DEBUG_EDITOR is false and the public host
            // when it is true.
            if (Application.isEditor && !(bool)fi.GetValue(null))
            {
                return "192.168.2.19";
            }

            // A Windows standalone build uses the debug host only when DEBUG_WINDOWS is true.
            // Every other case falls through to the public host.
            if (Application.platform == RuntimePlatform.WindowsPlayer) {
                fi = configType.GetField("DEBUG_WINDOWS", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy);
                if ((bool)fi.GetValue(null)) {
                    return "192.168.2.19";
                }
            }
            return "login.platform.example";
        }
    }
    public static string LOGIN_URL {
        get {
            return PROTOCOL + "://" + LOGIN_HOST + ":" + PORT + "/gameweb/account/login";
        }
    }

    public static string REG_URL {
        get {
			return PROTOCOL + "://" + LOGIN_HOST + ":" + PORT + "/gameweb/account/register";
        }
    }

    /// <summary>
    /// Clears any previous session before storing the app credentials. The auto-login check comes
    /// last, so the request it starts carries the new id and key.
    /// </summary>
    public static void InitSDK(string sAppID, string sAppKey) {
        m_LoginToken = string.Empty;
        m_UserName = string.Empty;
        m_Password = string.Empty;
        m_UserID = string.Empty;
        m_AppID = sAppID;
        m_AppKey = sAppKey;

        if (IsAutoLogin()) {
            LoginWithLastAcc();
        }
    }
    
    /// <summary>
    /// A second call while a token is held only logs and returns, so Logout must come first to
    /// switch accounts.
    /// </summary>
    public static void Login(string sAccount, string sPassword) {
        if (IsLogined()) {
            Debug.Log("已经登录了");

            return;
        }

        InternalLogin(sAccount, sPassword);        
    }

    /// <summary>
    /// Logs in with a saved account. It returns silently if any of these is missing: the stored
    /// data, the account list, the entry, its "pwd" key, or a "usr" equal to the requested name.
    /// </summary>
    public static void LoginWithAcc(string sUserName) {
        JSONObject loginInfo = null;
        string strLoginInfo = PlatformData.Get("sj_plat", "login_info");
        if (string.IsNullOrEmpty(strLoginInfo)) {
            return;
        } 
        
        loginInfo = JSONObject.Parse(strLoginInfo);

        JSONObject accLst = null;
        if (!loginInfo.ContainsKey("acc_lst")) {
            return;
        }

        accLst = loginInfo.GetObject("acc_lst");

        if (accLst == null) {
            return;
        }

        if (!accLst.ContainsKey(sUserName)) {
            return;
        }

        JSONObject acc = accLst.GetObject(sUserName);
        if (acc == null) {
            return;
        }

        if (!acc.ContainsKey("pwd")) {
            return;
        }

        if (!acc.ContainsKey("usr") || acc["usr"].Str != sUserName) {
            return;
        }

        InternalLogin(sUserName, acc["pwd"].Str);
    }
    
    private static void InternalLogin(string sAccount, string sPassword) {

        // A login already in flight for the same URL turns this call into a no-op, so duplicate
        // requests are dropped.
        if (PlatformWWWTask.IsInTask(LOGIN_URL)) {
            Debug.Log("已经在请求 " + LOGIN_URL);
            return;
        }

        WWWForm form = new WWWForm();

        form.AddField("account", sAccount);
        form.AddField("password", sPassword);
        form.AddField("appid", m_AppID);
        form.AddField("appkey", m_AppKey);

        // Credentials are kept before the request so OnLoginWWWFinish can persist them through
        // SaveLoginInfo. The old user id stays cleared until a reply brings a new one.
        m_UserName = sAccount;
        m_Password = sPassword;
        m_UserID = string.Empty;
        
        
        PlatformWWWTask.StartWWWTask(LOGIN_URL, form, OnLoginWWWFinish, OnLoginWWWError);
    }

    public static void OnLoginWWWFinish(WWW www) {
 
        string txtResponse = www.text;

        JSONObject responseJson = JSONObject.Parse(txtResponse);

        // -1 stands for an unreadable reply. A parse failure or a missing "state" leaves this
        // value in place, and the reply then counts as a failed login.
        int state = -1;
        
        try {
            state = (int)responseJson["state"].Number;            
        } catch (System.Exception ex) {
            Debug.LogException(ex);
        }

        try {
            // On success, the token and user id are stored and the account is saved. Any other
            // state turns auto-login off, so a rejected saved password is not retried at the next
            // InitSDK.
            if (state == 0) {
                string token = responseJson["token"].Str;
                m_UserID = responseJson["userid"].ToString();

                m_LoginToken = token;

                // save account
                SaveLoginInfo();
            } else {
                // reset auto login
                SetAutoLogin(false);
            }
        } catch (System.Exception ex) {
            Debug.LogException(ex);
        }
        
        // Listeners get the state as text, for example "0" with OnLogin, or "-1" with OnLoginError
        // when the reply could not be read.
        GameObject Message = GameObject.Find(PlatformInterface.PLATFORM_MESSAGE_OBJECT);
        if (state == 0) {
            Message.SendMessage("OnLogin", state.ToString(), SendMessageOptions.DontRequireReceiver);        
        } else {            
            Message.SendMessage("OnLoginError", state.ToString(), SendMessageOptions.DontRequireReceiver);       
        }
                
    }

    /// <summary>
    /// 加载账号列表
    /// </summary>
    /// <returns></returns>
    public static JSONObject LoadAccList() {
        // Returns the saved account map, keyed by user name with each entry holding "usr" and
        // "pwd". Returns null when nothing is saved.
        string strLoginInfo = PlatformData.Get("sj_plat", "login_info");
        if (string.IsNullOrEmpty(strLoginInfo)) {
            return null;
        }

        JSONObject loginInfo = JSONObject.Parse(strLoginInfo);

        if (loginInfo == null || !loginInfo.ContainsKey("acc_lst")) {
            return null;
        }

        return loginInfo.GetObject("acc_lst");        
    }

    /// <summary>
    /// 保存登录信息
    /// </summary>
    public static void SaveLoginInfo() {

        // Read-modify-write of the stored JSON: other keys such as "auto_login" survive, the
        // current user's entry is added or replaced, and "last_login" becomes that user. For
        // example, saving "bob" over {"acc_lst":{"amy":{...}}} keeps both entries and sets
        // "last_login" to "bob".
        JSONObject loginInfo = null;

        string strLoginInfo = PlatformData.Get("sj_plat", "login_info");

        if (string.IsNullOrEmpty(strLoginInfo)) {
            loginInfo = new JSONObject();
        } else {
            loginInfo = JSONObject.Parse(strLoginInfo);
        }
        
        // saving account
        JSONObject accLst = null;
        if (loginInfo.ContainsKey("acc_lst")) {
            accLst = loginInfo.GetObject("acc_lst");
        }

        if (accLst == null) {
            accLst = new JSONObject();
        }

        JSONObject acc = new JSONObject();
        acc["usr"] = m_UserName;
        acc["pwd"] = m_Password;

        accLst[m_UserName] = acc;
        
        loginInfo["acc_lst"] = accLst;
        loginInfo["last_login"] = m_UserName;

        // finally save the login info
        PlatformData.Set("sj_plat", "login_info", loginInfo.ToString());
    }

    /// <summary>
    /// 设置是否自动登录
    /// </summary>
    /// <param name="bAutoLogin"></param>
    public static void SetAutoLogin(bool bAutoLogin) {
        // Rewrites the whole stored string but changes only "auto_login", and creates the object
        // when nothing is saved yet.
        JSONObject loginInfo = null;

        string strLoginInfo = PlatformData.Get("sj_plat", "login_info");

        if (string.IsNullOrEmpty(strLoginInfo)) {
            loginInfo = new JSONObject();
        } else {
            loginInfo = JSONObject.Parse(strLoginInfo);
        }

        loginInfo["auto_login"] = bAutoLogin;

        PlatformData.Set("sj_plat", "login_info", loginInfo.ToString());

        Debug.Log("SetAutoLogin " + bAutoLogin);
    }

    /// <summary>
    /// 获取是否自动登录
    /// </summary>
    /// <returns></returns>
    public static bool IsAutoLogin() {
        JSONObject loginInfo = null;

        string strLoginInfo = PlatformData.Get("sj_plat", "login_info");

        if (string.IsNullOrEmpty(strLoginInfo)) {
            loginInfo = new JSONObject();
        } else {
            loginInfo = JSONObject.Parse(strLoginInfo);
        }

        // No stored data and no key both read as false, so auto-login stays off until something
        // sets it.
        if (!loginInfo.ContainsKey("auto_login")) {
            return false;
        }

        return loginInfo["auto_login"].Boolean;
    }

    /// <summary>
    /// 用上一次登录的帐号登录
    /// </summary>
    private static void LoginWithLastAcc() {

        // Does nothing when GetLastAccInfo finds no complete entry.
        JSONObject acc = GetLastAccInfo();
        if (acc == null) {
            return;
        }

        InternalLogin(acc["usr"].Str, acc["pwd"].Str);
    }


    /// <summary>
    /// Follows "last_login" into "acc_lst" and returns that entry only when it has "pwd" and a
    /// "usr" equal to its key. Any gap along the way returns null.
    /// </summary>
    public static JSONObject GetLastAccInfo() {
        JSONObject loginInfo = null;

        string strLoginInfo = PlatformData.Get("sj_plat", "login_info");
        if (string.IsNullOrEmpty(strLoginInfo)) {
            return null;
        }

        loginInfo = JSONObject.Parse(strLoginInfo);

        JSONObject accLst = null;
        if (!loginInfo.ContainsKey("acc_lst")) {
            return null;
        }

        accLst = loginInfo.GetObject("acc_lst");

        if (accLst == null) {
            return null;
        }

        if (!loginInfo.ContainsKey("last_login")) {
            return null;
        }

        string strLastLogin = loginInfo["last_login"].Str;
        if (!accLst.ContainsKey(strLastLogin)) {
            return null;
        }

        JSONObject acc = accLst.GetObject(strLastLogin);
        if (acc == null) {
            return null;
        }

        if (!acc.ContainsKey("pwd")) {
            return null;
        }

        if (!acc.ContainsKey("usr") || acc["usr"].Str != strLastLogin) {
            return null;
        }

        return acc;
    }


    public static void OnLoginWWWError(string sError) {
        // reset auto login
        try {
            // Transport errors also turn auto-login off. The try keeps a storage failure from
            // blocking the error message below.
            SetAutoLogin(false);
        } catch (System.Exception ex) {
            Debug.LogException(ex);
        }

        GameObject Message = GameObject.Find(PlatformInterface.PLATFORM_MESSAGE_OBJECT);
        Message.SendMessage("OnLoginError", sError, SendMessageOptions.DontRequireReceiver);
    }

    public static string GetToken() {
        return m_LoginToken;
    }

    public static bool IsLogined() {
        return !string.IsNullOrEmpty(GetToken());
    }


    public static void Logout() {

        // Without a token there is no session to end, so no OnLogout is sent.
        if (string.IsNullOrEmpty(m_LoginToken)) {
            return;
        }

        // Only the token is cleared; the user name, password and user id keep their last values.
        m_LoginToken = string.Empty;

        // reset auto login
        try {
            SetAutoLogin(false);
        } catch (System.Exception ex) {
            Debug.LogException(ex);
        }

        GameObject Message = GameObject.Find(PlatformInterface.PLATFORM_MESSAGE_OBJECT);
        Message.SendMessage("OnLogout", string.Empty, SendMessageOptions.DontRequireReceiver);
    }


    public static void Register(string sAccount, string sPassword, string sMobile, string sEmail) {
        // Uses the same duplicate guard as login, keyed on the register URL. No message is sent
        // when a call is dropped.
        if (PlatformWWWTask.IsInTask(REG_URL)) {
            return;
        }

        WWWForm form = new WWWForm();

        form.AddField("account", sAccount);
        form.AddField("password", sPassword);
        form.AddField("mobile", sMobile);
        form.AddField("email", sEmail);
        form.AddField("appid", m_AppID);
        form.AddField("appkey", m_AppKey);

        // Stored so that a successful OnRegWWWFinish can log straight in with the same pair.
        m_UserName = sAccount;
        m_Password = sPassword;

        PlatformWWWTask.StartWWWTask(REG_URL, form, OnRegWWWFinish, OnRegWWWError);
    }

    /// <summary>
    /// Hashes the bytes and writes each digest byte as two lowercase hex digits. For example, 0x0a
    /// becomes "a" and is padded to "0a", giving 32 characters for the 16-byte digest.
    /// </summary>
    public static string MD5(byte[] bytes) {
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] retVal = md5.ComputeHash(bytes);

        StringBuilder sb = new StringBuilder(32);
        for (int i = 0; i < retVal.Length; i++) {
            sb.Append(retVal[i].ToString("x").PadLeft(2, '0'));
        }

        return sb.ToString();

    }

    public static void OnRegWWWFinish(WWW www) {
        string txtResponse = www.text;

        JSONObject responseJson = JSONObject.Parse(txtResponse);

        int state = -1;

        try {
            state = (int)responseJson["state"].Number;
        } catch (System.Exception ex) {
            Debug.LogException(ex);
        }

        GameObject Message = GameObject.Find(PlatformInterface.PLATFORM_MESSAGE_OBJECT);
        // OnReg is always sent first with the state text. Any follow-up login reports through its
        // own OnLogin or OnLoginError.
        Message.SendMessage("OnReg", state.ToString(), SendMessageOptions.DontRequireReceiver);

        // On failure, the held credentials are wiped. On success, they go to InternalLogin, which
        // does not pass through Login's IsLogined check.
        if (state != 0) {
            m_UserName = string.Empty;
            m_Password = string.Empty;
        } else {
            InternalLogin(m_UserName, m_Password);
        }
    }

    /// <summary>
    /// Only relays the transport error; held credentials and auto-login are left unchanged.
    /// </summary>
    public static void OnRegWWWError(string sError) {
        GameObject Message = GameObject.Find(PlatformInterface.PLATFORM_MESSAGE_OBJECT);
        Message.SendMessage("OnRegError", sError, SendMessageOptions.DontRequireReceiver);
    }


    public static string GetUserName() {
        return m_UserName;
    }

    public static string GetUserId() {
        return m_UserID;
    }

}

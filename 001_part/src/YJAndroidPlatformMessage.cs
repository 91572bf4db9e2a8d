/*
 * Handles the native login callback for YJAndroidPlatform and the exit callback. On login results
 * it stores or clears the platform's account fields before raising the base OnLogin or OnLogout,
 * so handlers already see the new state. On exit it quits the application.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class YJAndroidPlatformMessage : PlatformMessage
{
    public YJAndroidPlatformMessage() : base()
    {
    }

    public void OnLoginResult(string sJson)  
    {
        UnityEngine.Debug.Log("OnLoginResult");

        // The cast assumes the active platform is a YJAndroidPlatform, and any other type throws
        // InvalidCastException.
        YJAndroidPlatform p = (YJAndroidPlatform)GetPlatformInterface();

        JSONObject obj = JSONObject.Parse(sJson);
        string result = obj["result"].Str;
        // Result values other than "0" and "1" change nothing and raise no event.
        if( result == "0" )
        {
            p.SetToken(string.Empty);
            p.SetUserId(string.Empty);
            p.SetUserName(string.Empty);
            OnLogout(sJson);
        }
        else if( result == "1" )
        {
            JSONObject userinfo = obj["userinfo"].Obj;
            string channeluserid = userinfo["channeluserid"].Str;
            string channelid = userinfo["channelid"].Str;
            string username = userinfo["username"].Str;
            string token = userinfo["token"].Str;
            string productcode = userinfo["productcode"].Str;
            // The token is three fields joined by semicolons: channelid "7", token "ab" and
            // productcode "p" give "7;ab;p".
            p.SetToken(channelid + ";" + token + ";" + productcode);
            p.SetUserId(channeluserid);
            p.SetUserName(username);
            OnLogin(sJson);
        }
    }
    public void OnQuit(string sResult )
    {
		UnityEngine.Debug.Log( sResult);
        Application.Quit();
    }
}

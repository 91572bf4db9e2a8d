/*
 * Maps the PlatformInterface contract onto the static MeldarixPlatform calls. Identity, token,
 * logout and login state pass straight through, and InitSDK hands over the app id and key from
 * GetAppInfo. Login and PayJSON have empty bodies.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class MeldarixWindowsPlatform : PlatformInterface
{
    public MeldarixWindowsPlatform()
    {

    }

    public override string GetUserId() {
		return MeldarixPlatform.GetUserId();
	}
	public override string GetUserName() {
		return MeldarixPlatform.GetUserName();
	}
	public override string GetToken() {
		return MeldarixPlatform.GetToken();
	}
	
	public override void InitSDK() {
        AppInfo appInfo = GetAppInfo();
        MeldarixPlatform.InitSDK(appInfo.m_AppId, appInfo.m_AppKey);
	}
	
	public override void Login() {

    }
    	
	public override void Logout() {
		MeldarixPlatform.Logout();
	}
	
	public override bool IsLogined() {
		return MeldarixPlatform.IsLogined();
	}


    /// <summary>
    /// 支付
    /// </summary>
    /// <param name="obj"></param>
    public override void PayJSON(JSONObject obj) {
    }

    /// <summary>
    /// 跳转到自己的平台中心
    /// </summary>
    public override void GotoPlatformCenter() {
        // Sent through the base class's m_Message rather than the object MeldarixPlatform finds by
        // name.
        m_Message.SendMessage("OnGotoMyPlatformCenter");
    }
}

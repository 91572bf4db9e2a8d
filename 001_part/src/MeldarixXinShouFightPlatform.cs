/*
 * Single-player fight platform that contacts no server: it reports a fixed token and always counts
 * as logged in. InitSDK, Login and Logout each answer at once by sending their matching message
 * with an empty argument.
 */
using UnityEngine;

//
// 单机战斗平台
//
public class MeldarixXinShouFightPlatform : PlatformInterface {
	public override string GetUserId() {
		return string.Empty;
	}
	public override string GetUserName () {
		return string.Empty;
	}
	public override string GetToken () {
        return "MeldarixXinShouFightToken";
	}

    public override void InitSDK()
    {
        PlatformMessage msg = GetMessageObject();
        msg.SendMessage("OnInitSDK", string.Empty);
    }

    public override void Login()
    {
        PlatformMessage msg = GetMessageObject();
        msg.SendMessage("OnLogin", string.Empty);
    }

    public override void Logout()
    {
        PlatformMessage msg = GetMessageObject();
        msg.SendMessage("OnLogout", string.Empty);
    }

    public override bool IsLogined()
    {
        return true;
    }
}

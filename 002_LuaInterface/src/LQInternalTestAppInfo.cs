/*
 * Returns a new AppInfo per call with only m_WXAppId and m_FBAppID filled; all other fields are
 * left as constructed.
 */
using UnityEngine;



public class LQInternalTestAppInfo : AppInfoInterface {
    public override AppInfo GetAppInfo()
    {
        AppInfo info = new AppInfo();

		info.m_WXAppId = "YOUR_WECHAT_APP_ID";
		info.m_FBAppID = "YOUR_FACEBOOK_APP_ID";
		
        return info;
    }

}

/*
 * Builds a new AppInfo per call with m_AppId, m_AppKey, m_ApiKey and m_WXAppId set; every other
 * field is left as constructed.
 */
using UnityEngine;

public class SJCoolPadAndroidAppInfo : AppInfoInterface {
    public override AppInfo GetAppInfo()
    {
        AppInfo info = new AppInfo();

		info.m_AppId = "YOUR_COOLPAD_APP_ID"; 
		info.m_AppKey = "YOUR_COOLPAD_APP_KEY"; 
		info.m_ApiKey = "YOUR_COOLPAD_API_KEY";
		info.m_WXAppId = "YOUR_WECHAT_APP_ID";
	
        return info;
    }
}

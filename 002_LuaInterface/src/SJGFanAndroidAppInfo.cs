/*
 * Builds a new AppInfo per call with only m_AppPrivate and m_WXAppId set.
 */
using UnityEngine;

public class SJGFanAndroidAppInfo : AppInfoInterface {
    public override AppInfo GetAppInfo()
    {
        AppInfo info = new AppInfo();

		info.m_AppPrivate = "YOUR_GFAN_APP_PRIVATE"; 
		info.m_WXAppId = "YOUR_WECHAT_APP_ID";

        return info;
    }
}

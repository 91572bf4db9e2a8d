/*
 * Returns a new AppInfo with app id, app key and m_WXAppId set; others default.
 */
using UnityEngine;

public class SJTTAndroidAppInfo : AppInfoInterface
{
    public override AppInfo GetAppInfo()
    {
        AppInfo appInfo = new AppInfo();
        appInfo.m_AppId = "TT_APP_ID";
        appInfo.m_AppKey = "TT_APP_KEY";
        appInfo.m_WXAppId = "WECHAT_ANDROID_APP_ID";

        return appInfo;
    }
}

/*
 * Returns a new AppInfo with m_CPId, app id, app key and m_WXAppId set, leaving other fields
 * default.
 */
using UnityEngine;

public class SJVivoAndroidAppInfo : AppInfoInterface
{
    public override AppInfo GetAppInfo()
    {
        AppInfo appInfo = new AppInfo();
        appInfo.m_CPId = "VIVO_CP_ID";
        appInfo.m_AppId = "VIVO_APP_ID";
        appInfo.m_AppKey = "VIVO_APP_KEY";
        appInfo.m_WXAppId = "WECHAT_ANDROID_APP_ID";

        return appInfo;
    }
}

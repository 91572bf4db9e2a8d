/*
 * Returns a new AppInfo carrying app id, m_CPId and m_WXAppId; no app key set.
 */
using UnityEngine;

public class SJUCAndroidAppInfo : AppInfoInterface
{
    public override AppInfo GetAppInfo()
    {
        AppInfo appInfo = new AppInfo();
        appInfo.m_AppId = "UC_APP_ID";
        appInfo.m_CPId = "UC_CP_ID";
        appInfo.m_WXAppId = "WECHAT_ANDROID_APP_ID";

        return appInfo;
    }
}

/*
 * Builds a fresh AppInfo on each call with app id, channel id, app key, private key and m_WXAppId
 * set; other fields default.
 */
using UnityEngine;

public class SJSamsungAndroidAppInfo : AppInfoInterface
{
    public override AppInfo GetAppInfo()
    {
        AppInfo appInfo = new AppInfo();
        appInfo.m_AppId = "SAMSUNG_APP_ID";
        appInfo.m_ChannelId = "SAMSUNG_CHANNEL_ID";
        appInfo.m_AppKey = "SAMSUNG_APP_KEY";
        appInfo.m_AppPrivate = "SAMSUNG_APP_PRIVATE_KEY";
        appInfo.m_WXAppId = "WECHAT_ANDROID_APP_ID";

        return appInfo;
    }
}

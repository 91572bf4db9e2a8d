using UnityEngine;

/// <summary>
/// Welnodor credentials plus the WeChat app ID shared by the Android platforms.
/// </summary>
public class SJWelnodorAndroidAppInfo : AppInfoInterface
{
    public override AppInfo GetAppInfo()
    {
        AppInfo appInfo = new AppInfo();
        appInfo.m_AppId = "WELNODOR_APP_ID";
        appInfo.m_AppKey = "WELNODOR_APP_KEY";
        appInfo.m_AppPrivate = "WELNODOR_APP_PRIVATE";
        appInfo.m_WXAppId = "WECHAT_ANDROID_APP_ID";

        return appInfo;
    }
}

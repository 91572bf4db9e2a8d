/*
 * Each call returns a new AppInfo with app id, app key and m_WXAppId set.
 */
using UnityEngine;

public class SJSougouAndroidAppInfo : AppInfoInterface
{
    public override AppInfo GetAppInfo()
    {
        AppInfo appInfo = new AppInfo();
        appInfo.m_AppId = "SOUGOU_APP_ID";
        appInfo.m_AppKey = "SOUGOU_APP_KEY";
        appInfo.m_WXAppId = "WECHAT_ANDROID_APP_ID";

        return appInfo;
    }
}

/*
 * Returns a new AppInfo with only m_WXAppId and m_WXAppKey set.
 */
using UnityEngine;

public class SJWechatiOSAppInfo : AppInfoInterface
{
    public override AppInfo GetAppInfo()
    {
        AppInfo appInfo = new AppInfo();
        appInfo.m_WXAppId = "WECHAT_IOS_APP_ID";
        appInfo.m_WXAppKey = "WECHAT_IOS_APP_KEY";

        return appInfo;
    }
}

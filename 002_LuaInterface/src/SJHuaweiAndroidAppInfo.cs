/*
 * GetAppInfo builds a new AppInfo, setting m_AppId, m_CPId, m_AppKey, m_ApiKey, m_SecurityKey and
 * m_WXAppId.
 */
using UnityEngine;

public class SJHuaweiAndroidAppInfo : AppInfoInterface {

    public SJHuaweiAndroidAppInfo()
    {
    }

    public override AppInfo GetAppInfo()
    {
        // A fresh object is built per call, so one caller's changes do not reach the next call.
        AppInfo info = new AppInfo();

        info.m_AppId            = "YOUR_HUAWEI_APP_ID";
        info.m_CPId             = "YOUR_HUAWEI_CP_ID";
        info.m_AppKey           = "YOUR_HUAWEI_APP_PUBLIC_KEY";
        info.m_ApiKey           = "YOUR_HUAWEI_API_PRIVATE_KEY";
        info.m_SecurityKey      = "YOUR_HUAWEI_SECURITY_KEY";

        info.m_WXAppId          = "YOUR_WX_APP_ID";

        return info;
    }

}

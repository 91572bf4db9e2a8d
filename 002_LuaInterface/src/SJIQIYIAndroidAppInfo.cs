/*
 * Each GetAppInfo call returns a new AppInfo holding m_AppId, m_AppKey, m_AppPrivate and
 * m_WXAppId; other fields keep whatever new AppInfo() gave them.
 */
using UnityEngine;

public class SJIQIYIAndroidAppInfo : AppInfoInterface {

    public SJIQIYIAndroidAppInfo()
    {
    }

    public override AppInfo GetAppInfo()
    {
        AppInfo info = new AppInfo();

        info.m_AppId            = "YOUR_IQIYI_APP_ID";
        info.m_AppKey           = "YOUR_IQIYI_APP_KEY";
        info.m_AppPrivate       = "YOUR_IQIYI_APP_PRIVATE";

        info.m_WXAppId          = "YOUR_WX_APP_ID";

        return info;
    }

}

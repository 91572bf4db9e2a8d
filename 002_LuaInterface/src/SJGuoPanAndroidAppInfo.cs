/*
 * Supplies this platform's app settings: each GetAppInfo call builds a new AppInfo with m_AppId,
 * m_AppKey and m_WXAppId set.
 */
using UnityEngine;

/// <summary>
/// 果盘平台的AppInfo
/// </summary>
public class SJGuoPanAndroidAppInfo : AppInfoInterface {

    public SJGuoPanAndroidAppInfo()
    {
    }

    public override AppInfo GetAppInfo()
    {
        // Other fields keep whatever new AppInfo() gave them.
        AppInfo info = new AppInfo();

        info.m_AppId            = "YOUR_GUOPAN_APP_ID";
        info.m_AppKey           = "YOUR_GUOPAN_APP_KEY";

        info.m_WXAppId          = "YOUR_WX_APP_ID";
        
        return info;
    }

}

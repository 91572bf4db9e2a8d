/*
 * GetAppInfo returns a new AppInfo with only m_AppId and m_WXAppId set; other fields keep whatever
 * new AppInfo() gave them.
 */
using UnityEngine;

public class SJHTCAndroidAppInfo : AppInfoInterface {

    public SJHTCAndroidAppInfo()
    {
    }

    public override AppInfo GetAppInfo()
    {
        AppInfo info = new AppInfo();

        info.m_AppId            = "YOUR_HTC_APP_ID";

        info.m_WXAppId          = "YOUR_WX_APP_ID";
        
        return info;
    }

}

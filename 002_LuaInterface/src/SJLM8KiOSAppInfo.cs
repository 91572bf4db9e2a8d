/*
 * GetAppInfo returns a new AppInfo with only m_WXAppId and m_WXAppKey set; other fields keep
 * whatever new AppInfo() gave them.
 */
using UnityEngine;

public class SJLM8KiOSAppInfo : AppInfoInterface {

    public SJLM8KiOSAppInfo()
    {
    }

    public override AppInfo GetAppInfo()
    {
        AppInfo info = new AppInfo();

        info.m_WXAppId      = "YOUR_IOS_WX_APP_ID";
        info.m_WXAppKey     = "YOUR_IOS_WX_APP_KEY";

        return info;
    }

}

/*
 * GetAppInfo returns a new AppInfo with only m_WXAppId and m_FBAppID set; the rest keep whatever
 * new AppInfo() gave them.
 */
using UnityEngine;

public class SJInternalTestAppInfo : AppInfoInterface {

    public SJInternalTestAppInfo()
    {
    }

    public override AppInfo GetAppInfo()
    {
        AppInfo info = new AppInfo();

        info.m_WXAppId      = "YOUR_WX_APP_ID";
        info.m_FBAppID      = "YOUR_FB_APP_ID";

        return info;
    }

}

/*
 * Each GetAppInfo call returns a fresh AppInfo carrying m_AppId, m_AppKey and m_WXAppId; fields it
 * leaves unset keep whatever new AppInfo() gave them.
 */
using UnityEngine;

public class SJLeShiAndroidAppInfo : AppInfoInterface {

    public SJLeShiAndroidAppInfo()
    {
    }

    public override AppInfo GetAppInfo()
    {
        AppInfo info = new AppInfo();

        info.m_AppId            = "YOUR_LESHI_APP_ID";
        info.m_AppKey           = "YOUR_LESHI_APP_KEY";

        info.m_WXAppId          = "YOUR_WX_APP_ID";
        
        return info;
    }

}

/*
 * Returns a new AppInfo with only the app id and app key set.
 */
using UnityEngine;

public class SJMeldarixWindowsAppInfo : AppInfoInterface
{
    public override AppInfo GetAppInfo()
    {
        AppInfo appInfo = new AppInfo();
        appInfo.m_AppId = "MELDARIX_APP_ID";
        appInfo.m_AppKey = "MELDARIX_APP_KEY";

        return appInfo;
    }
}

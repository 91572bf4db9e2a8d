/*
 * Returns a new AppInfo with every field left at default.
 */
using UnityEngine;

public class SJSaomaWindowsAppInfo : AppInfoInterface
{
    public override AppInfo GetAppInfo()
    {
        AppInfo appInfo = new AppInfo();

        return appInfo;
    }
}

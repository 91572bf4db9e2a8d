/*
 * Builds a new AppInfo on each call, setting only m_AppId, m_ApkAppId and m_AppKey.
 */
using UnityEngine;

public class SJMRAndroidAppInfo : AppInfoInterface
{
	public SJMRAndroidAppInfo()
	{
	}

	public override AppInfo GetAppInfo()
	{
		AppInfo appInfo = new AppInfo();
		appInfo.m_AppId = "YOUR_APP_ID";
		appInfo.m_ApkAppId = "YOUR_APK_APP_ID";
		appInfo.m_AppKey = "YOUR_APP_KEY";
		return appInfo;
	}
}

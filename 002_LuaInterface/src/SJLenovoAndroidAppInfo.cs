/*
 * Builds a new AppInfo on each call, setting only m_AppId, m_ApiKey and m_WXAppId.
 */
using UnityEngine;

public class SJLenovoAndroidAppInfo : AppInfoInterface
{
	public SJLenovoAndroidAppInfo()
	{
	}

	public override AppInfo GetAppInfo()
	{
		AppInfo appInfo = new AppInfo();
		appInfo.m_AppId = "YOUR_APP_ID";
		appInfo.m_ApiKey = "YOUR_API_KEY";
		appInfo.m_WXAppId = "YOUR_WX_APP_ID";
		return appInfo;
	}
}

/*
 * Builds a new AppInfo on each call, setting only m_CPId, m_AppId, m_AppKey and m_WXAppId.
 */
using UnityEngine;

public class SJM8868AndroidAppInfo : AppInfoInterface
{
	public SJM8868AndroidAppInfo()
	{
	}

	public override AppInfo GetAppInfo()
	{
		AppInfo appInfo = new AppInfo();
		appInfo.m_CPId = "YOUR_CP_ID";
		appInfo.m_AppId = "YOUR_APP_ID";
		appInfo.m_AppKey = "YOUR_APP_KEY";
		appInfo.m_WXAppId = "YOUR_WX_APP_ID";
		return appInfo;
	}
}

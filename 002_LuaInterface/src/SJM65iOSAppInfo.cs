using UnityEngine;

public class SJM65iOSAppInfo : AppInfoInterface
{
	public SJM65iOSAppInfo()
	{
	}

	/// <summary>
	/// Builds a new AppInfo on each call holding this channel's credentials.
	/// </summary>
	public override AppInfo GetAppInfo()
	{
		AppInfo appInfo = new AppInfo();
		appInfo.m_WXAppId = "YOUR_IOS_WX_APP_ID";
		appInfo.m_WXAppKey = "YOUR_IOS_WX_APP_KEY";
		return appInfo;
	}
}

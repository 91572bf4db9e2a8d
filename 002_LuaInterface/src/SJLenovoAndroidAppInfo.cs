using UnityEngine;

public class SJLenovoAndroidAppInfo : AppInfoInterface
{
	public SJLenovoAndroidAppInfo()
	{
	}

	/// <summary>
	/// Builds a new AppInfo on each call holding this channel's credentials.
	/// </summary>
	public override AppInfo GetAppInfo()
	{
        AppInfo t = new AppInfo();
        t.m_AppId = "YOUR_APP_ID";
        t.m_ApiKey = "YOUR_API_KEY";
        t.m_WXAppId = "YOUR_WX_APP_ID";
        return t;	}
}

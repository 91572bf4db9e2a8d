/*
 * Builds a new AppInfo per call with m_AppId, m_AppKey and m_WXAppId filled; other fields are left
 * as constructed.
 */
using UnityEngine;

public class SJBaiduAndroidAppInfo : AppInfoInterface {
	public override AppInfo GetAppInfo()
	{
		AppInfo info = new AppInfo();

		info.m_AppId = "YOUR_BAIDU_APP_ID";
		info.m_AppKey = "YOUR_BAIDU_APP_KEY";
		info.m_WXAppId = "YOUR_WECHAT_APP_ID";

		return info;
	}
}

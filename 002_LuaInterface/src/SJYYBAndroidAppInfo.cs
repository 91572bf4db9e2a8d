/// <summary>
/// Supplies an AppInfo with the app id and key plus the WeChat app id and key set.
/// </summary>
public class SJYYBAndroidAppInfo:AppInfoInterface
{
	public SJYYBAndroidAppInfo()
	{}
	public override AppInfo GetAppInfo()
	{
		AppInfo pAppInfo=new AppInfo();
		pAppInfo.m_AppId="YOUR_QQ_APP_ID";
		pAppInfo.m_AppKey="YOUR_QQ_APP_KEY";
		pAppInfo.m_WXAppId="YOUR_WECHAT_APP_ID";
		pAppInfo.m_WXAppKey="YOUR_WECHAT_APP_KEY";
		return pAppInfo;
	}
}

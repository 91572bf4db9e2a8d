/// <summary>
/// Supplies an AppInfo with only the WeChat app id and app key set.
/// </summary>
public class SJYDiOSAppInfo:AppInfoInterface
{
	public SJYDiOSAppInfo()
	{}
	public override AppInfo GetAppInfo()
	{
		AppInfo pAppInfo=new AppInfo();
		pAppInfo.m_WXAppId="YOUR_WECHAT_APP_ID";
		pAppInfo.m_WXAppKey="YOUR_WECHAT_APP_KEY";
		return pAppInfo;
	}
}

/// <summary>
/// Supplies an AppInfo with the channel app id and the WeChat app id set.
/// </summary>
public class SJYJAndroidAppInfo:AppInfoInterface
{
	public SJYJAndroidAppInfo()
	{}
	public override AppInfo GetAppInfo()
	{
		AppInfo pAppInfo=new AppInfo();
		pAppInfo.m_AppId="YOUR_CHANNEL_APP_ID";
		pAppInfo.m_WXAppId="YOUR_CHANNEL_WECHAT_APP_ID";
		return pAppInfo;
	}
}

/// <summary>
/// The keys and ids of one channel build. The {Game}{Platform}{OS}AppInfo classes fill what their channel
/// needs; the package name and the channel code come from the platform info file, which
/// PlatformInterface.InitSharedInstance stores in the statics.
/// </summary>
public class AppInfo
{
    public static string m_YWChannelCode = string.Empty;
    public static string m_ThePackageName = string.Empty;

    public string m_AppId = string.Empty;
    public string m_AppKey = string.Empty;
    public string m_CPId = string.Empty;
    public string m_SecurityKey = string.Empty;
    public string m_PackageName = m_ThePackageName;
    public string m_ChannelCode = m_YWChannelCode;
    public string m_WXAppId = string.Empty;
    public string m_WXAppKey = string.Empty;
    public string m_FBAppID = string.Empty;
    public string m_ApiKey = string.Empty;
    public string m_MerchantId = string.Empty;
    public string m_AppPrivate = string.Empty;
    public string m_ApkAppId = string.Empty;
    public string m_ChannelId = string.Empty;
}

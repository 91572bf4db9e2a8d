/*
 * Builds a new AppInfo per call with m_MerchantId, m_AppId, m_AppKey and m_WXAppId set; the
 * remaining fields are left as constructed.
 */
using UnityEngine;

public class SJDownjoyAndroidAppInfo : AppInfoInterface {
    public override AppInfo GetAppInfo()
    {
        AppInfo info = new AppInfo();

		info.m_MerchantId = "YOUR_DOWNJOY_MERCHANT_ID";
		info.m_AppId = "YOUR_DOWNJOY_APP_ID";
		info.m_AppKey = "YOUR_DOWNJOY_APP_KEY";
		info.m_WXAppId = "YOUR_WECHAT_APP_ID";

        return info;
    }
}

/*
 * Builds a new AppInfo per call with only m_ApiKey and m_WXAppId set; other fields are left as
 * constructed.
 */
using UnityEngine;

public class SJGioneeAndroidAppInfo : AppInfoInterface {
    public override AppInfo GetAppInfo()
    {
        AppInfo info = new AppInfo();

		info.m_ApiKey = "YOUR_GIONEE_API_KEY";		//金立应用的通信密钥一定要和客户端保持一致
		info.m_WXAppId = "YOUR_WECHAT_APP_ID";

        return info;
    }
}

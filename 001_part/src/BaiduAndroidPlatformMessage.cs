using UnityEngine;

public class BaiduAndroidPlatformMessage : PlatformMessage
{
    /// <summary>
    /// Ons the quit.
    /// </summary>
    /// <param name='sResult'>
    /// S result.
    /// </param>
    public void OnQuit(string sResult)
    {
        // The result string is ignored; any call quits the application.
        Application.Quit();
    }
}

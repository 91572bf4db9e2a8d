/*
 * Static helpers that hand push-service settings to Java methods on the current Unity activity;
 * each call disposes its Java references through the using blocks.
 */
using UnityEngine;

public class PushService
{
    public static void SetUserLeaveHintTip(string sTip)
    {
        using (AndroidJavaClass cls_Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject java_Activity = cls_Player.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            // Passes the tip text to the activity's SetUserLeaveHintTip; nothing is returned.
            java_Activity.Call("SetUserLeaveHintTip", new object[] { sTip });
        }
    }

    public static void SetConfig(string sUrl, string sGameName,string playerid)
    {
        using (AndroidJavaClass cls_Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject java_Activity = cls_Player.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            // The device's unique identifier is added as a fourth argument, so the Java method is
            // called with four strings.
            java_Activity.Call("SetPushServiceConfig", new object[] { sUrl, sGameName, playerid, SystemInfo.deviceUniqueIdentifier });
        }
    }

}

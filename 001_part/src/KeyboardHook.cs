/*
 * Passes a flag to the current Android activity's SetCloseKeyboardOnLoadLevel method, looking the
 * activity up on every call.
 */
using UnityEngine;

public class KeyboardHook : MonoBehaviour {

    public static void SetCloseOnLoadLevel(bool bClose)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("SetCloseKeyboardOnLoadLevel", bClose);
    }
}

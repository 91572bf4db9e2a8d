/*
 * Fetches a scheme host string by calling getSchemeHost on the current Unity Android activity
 * through Java.
 */
using UnityEngine;

public class SchemeHelper : MonoBehaviour {
	public static string GetSchemeHost(bool bClose){
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		return playerActivity.Call<string>("getSchemeHost");
	}
}

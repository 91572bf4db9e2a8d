/*
 * Starts a scan through the current Android activity's StartScan Java method and forwards the
 * resulting file path string to the Lua function libs.resmgr.OnScanEnd. StartScan first makes sure
 * a GameObject named by SCAN2DCODE_OBJECT with this component exists.
 */
using UnityEngine;

public class Scan2dCode : MonoBehaviour {
    public static string SCAN2DCODE_OBJECT = "Scan2dCode";  //静态全局变量

    void Start () {
	
	}

    static public void StartScan()
    {
        // Reuses an existing object of that name; a new one is kept across scene loads.
        GameObject gObj = GameObject.Find(SCAN2DCODE_OBJECT);
        if(gObj == null)
        {
            gObj = new GameObject(SCAN2DCODE_OBJECT);
            DontDestroyOnLoad(gObj);
            gObj.AddComponent<Scan2dCode>();
        }

        AndroidJavaClass cls_Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject java_Activity = cls_Player.GetStatic<AndroidJavaObject>("currentActivity");
        java_Activity.Call("StartScan", new object[]{});
    }

    public void OnScanEnd(string sFilePath)
    {
        // Without a Lua proxy the path is dropped silently.
        if (!LuaProxy.HasInstance())
        {
            return;
        }

        LuaProxy lua = LuaProxy.GetInstance();
        lua.Require("libs.resmgr");
        lua.CallFunction1("libs.resmgr.OnScanEnd", sFilePath);
    }
}

/*
 * Passes a URL to the current Android activity's Create2DCode Java method. Later, the bytes of the
 * file path given to OnCreate2DCodeAndroid go, with that URL, to the Lua function
 * libs.resmgr.OnCreate2dCodeEnd. DoCreate first makes sure a persistent GameObject carrying this
 * component exists.
 */
using System.IO;
using UnityEngine;

public class Create2DCode:MonoBehaviour
{
	public static string CREATE_2D_OBJECT = "Create2DCode";

	public static string m_CurURL = string.Empty;

	public static void DoCreate(string url)
	{
		GameObject go = GameObject.Find(CREATE_2D_OBJECT);
		if(go == null)
		{
			go = new GameObject(CREATE_2D_OBJECT);
			GameObject.DontDestroyOnLoad(go);
			go.AddComponent<Create2DCode>();
		}

		// Only one URL is held, so a later DoCreate overwrites it and the Lua result is paired
		// with whichever URL was set last.
		m_CurURL = url;

		DoCreateAndroid(url);
	}

	public static void DoCreateAndroid(string url)
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call("Create2DCode",url);
	}

    public void OnCreate2DCodeAndroid(string sFilePath)
    {
        byte[] bs = File.ReadAllBytes(sFilePath);

        OnCreate2dCodeEnd(Path.GetFileName(sFilePath), bs);
    }

    public static void OnCreate2dCodeEnd(string sFileName,byte[] bs)
    {
		if(!LuaProxy.HasInstance())
			return;
		
        LuaProxy lp = LuaProxy.GetInstance();
		lp.Require("libs.resmgr");
		lp.CallFunction4("libs.resmgr.OnCreate2dCodeEnd", m_CurURL, sFileName, bs,"ByteArray");
    }
}

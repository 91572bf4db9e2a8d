/*
 * Starts a photo selection in the current Android activity through its StartSelect method,
 * optionally with a crop size. The bytes of the file path later given to OnSelectPhotoAndroid go
 * to the Lua function libs.resmgr.OnSelectPhoto, tagged with the stored request index.
 */
using System.IO;
using UnityEngine;

public class SelectPhoto:MonoBehaviour
{
	public static string SELECT_PHOTO_GLOBAL_OBJECT = "SelectPhoto";

	/// <summary>
	/// Stays -1 until the first request; each request overwrites it, so a result is tagged with the
	/// latest index.
	/// </summary>
	public static int m_CurIdx = -1;

	public static void DoSelect(int idx, int wid, int het)
	{
		GameObject go = GameObject.Find(SELECT_PHOTO_GLOBAL_OBJECT);
		if(go == null)
		{
			go = new GameObject(SELECT_PHOTO_GLOBAL_OBJECT);
			GameObject.DontDestroyOnLoad(go);
			go.AddComponent<SelectPhoto>();
		}

		m_CurIdx = idx;

		// A zero width or height turns cropping off: DoSelect(2, 300, 0) passes (2, false, 0, 0),
		// while DoSelect(2, 300, 200) passes (2, true, 300, 200).
		if (wid == 0 || het == 0)
			DoSelectAndroid (idx,false,0,0);
		else
			DoSelectAndroid (idx, true, wid, het);
	}

	public static void DoSelectOnCamera(int idx)
	{
		GameObject go = GameObject.Find(SELECT_PHOTO_GLOBAL_OBJECT);
		if(go == null)
		{
			go = new GameObject(SELECT_PHOTO_GLOBAL_OBJECT);
			GameObject.DontDestroyOnLoad(go);
			go.AddComponent<SelectPhoto>();
		}

		m_CurIdx = idx;
		
		DoSelectAndroid(idx,false,0,0);
	}

	public static void DoSelectAndroid(int idx, bool isCrop, int cropx, int cropy)
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("StartSelect",idx, isCrop, cropx, cropy);
	}

    public void OnSelectPhotoAndroid(string sFilePath)
    {
        byte[] bs = File.ReadAllBytes(sFilePath);

		OnSelectPhoto(m_CurIdx, Path.GetFileName(sFilePath), bs);
    }

    public static void OnSelectPhoto(int idx,string sFileName,byte[] bs)
    {
		if(!LuaProxy.HasInstance())
			return;
		
        LuaProxy lp = LuaProxy.GetInstance();
		lp.Require("libs.resmgr");
		lp.CallFunction3("libs.resmgr.OnSelectPhoto",idx,sFileName,bs);
    }
}

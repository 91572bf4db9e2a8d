/*
 * Keeps one persistent GameObject carrying this component and a static current index. It forwards
 * selected voice data to a Lua handler, and turns gzip-compressed 16-bit PCM into a mono 22050 Hz
 * clip that is handed to Lua for playback.
 */
using Meldarix.Speak.Core;
using System;
using UnityEngine;

public class SelectYuYin : MonoBehaviour
{
	public static string SELECT_PHOTO_GLOBAL_OBJECT = "SelectYuYin";
	public static int m_CurIdx = -1; //当前操作对象
	public static void DoSelect(int idx)
	{
		// Looks the object up by name first so repeated calls reuse it instead of adding another.
		var go = GameObject.Find(SELECT_PHOTO_GLOBAL_OBJECT);
		if (go == null)
		{
			go = new GameObject(SELECT_PHOTO_GLOBAL_OBJECT);
			DontDestroyOnLoad(go);
			go.AddComponent<SelectYuYin>();
		}
		m_CurIdx = idx;
	}
	/// <summary>
	/// 当点击语音的回调
	/// </summary>
	/// <param name="idx"></param>
	public static void OnSelectVoice(int idx, string sFileName, byte[] bs)
	{
		if (!LuaProxy.HasInstance())
		{
			return;
		}
		LuaProxy proxy = LuaProxy.GetInstance();
		proxy.Require("libs.resmgr");
		proxy.CallFunction3("libs.resmgr.OnSelectVoice", idx, sFileName, bs);
	}
	/// <summary>
	///  播放语音
	/// </summary>
	/// <param name="b"></param>
	public static void DoPlayVoice(byte[] b)
	{
		if (b != null)
		{
			var bs = GZip.UnZip(b, 0, -1);
			// Two bytes make one sample; e.g. 44101 unzipped bytes give 22050 samples and the odd
			// byte is dropped.
			var result = new short[bs.Length / 2];
			Buffer.BlockCopy(bs, 0, result, 0, result.Length * 2);
			AudioClip Clip = SpeakAudioClipConverter.ShortsToAudioClip(result, 1, 22050, false, 1);

			if (LuaProxy.HasInstance())
			{
				LuaProxy proxy = LuaProxy.GetInstance();
				proxy.Require("ui.uigmshenhe");
				proxy.CallFunction("ui.uigmshenhe.OnStartPlaySpeak", Clip);
			}
		}
	}
}

/*
 * Uses the base pipeline but routes its hooks to huodong.uibeauty Lua functions and replaces
 * UpLoad. After a successful upload it caches the compressed clip locally under the server's
 * response text, then passes that text, the record id and the compressed bytes to Lua. Because the
 * cache key is the response text, a later PlaySpeak with that text as code reads from disk instead
 * of downloading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;
using Meldarix.Speak.Core;

/// <summary>
/// 小语音 用于舞姬活动
/// </summary>
public class Speak3 : Speak
{

    public override void OnRequestUserAuthorization(bool bHasAuthorization)
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy proxy = LuaProxy.GetInstance();
            proxy.Require("huodong");
            // Only the huodong module is required, while the functions called sit under
            // huodong.uibeauty.
            proxy.CallFunction("huodong.uibeauty.OnRequestSpeakAuthorization", bHasAuthorization);
        }
    }

    public override void NoticeRecordError()
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy proxy = LuaProxy.GetInstance();
            proxy.Require("huodong");
            proxy.CallFunction("huodong.uibeauty.NoticeRecordError");
        }
    }

    /// <summary>
    /// A new three-argument method, not an override. The base two-argument OnUploadedSpeak still
    /// exists and still calls chat.uichat, while this class's UpLoad calls this one.
    /// </summary>
    public void OnUploadedSpeak(string sText, int recordId, byte[] b)
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy proxy = LuaProxy.GetInstance();
            proxy.Require("huodong");
            proxy.CallFunction("huodong.uibeauty.OnUploadedSpeak", sText, recordId, b);
        }
    }

	public override void OnStartPlaySpeak(AudioClip Clip, string hashcode)
	{
		if (LuaProxy.HasInstance())
		{
			LuaProxy proxy = LuaProxy.GetInstance();
			proxy.Require("huodong");
            proxy.CallFunction("huodong.uibeauty.OnStartPlaySpeak", Clip, hashcode);
		}
	}

    public override void OnResetSpeak(string hashcode)
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy proxy = LuaProxy.GetInstance();
            proxy.Require("huodong");
            // The hashcode parameter is not forwarded.
            proxy.CallFunction("huodong.uibeauty.OnResetSpeak");
        }
    }

	public override void OnFinish(string sResult, int recordId)
	{
		if (!LuaProxy.HasInstance())
		{
			return;
		}
		LuaProxy proxy = LuaProxy.GetInstance();
		proxy.Require("huodong");
		proxy.CallFunction("huodong.uibeauty.OnRecognitionFinish", sResult, recordId);
	}

	public override void OnError(string sResult)
	{
		if (!LuaProxy.HasInstance())
		{
			return;
		}
		LuaProxy proxy = LuaProxy.GetInstance();
		proxy.Require("huodong");
		proxy.CallFunction("huodong.uibeauty.OnRecognitionError", sResult);
	}

    public override IEnumerator UpLoad(string sUrl, byte[] b, int recordId)
    {
        WWWForm f = new WWWForm();
        f.AddBinaryData("msg", b);
        f.AddField("func", "upload");
        f.AddField("passport", m_PassPort);
        WWW w = new WWW(sUrl, f);
        yield return w;
        string err = w.error;
        if (string.IsNullOrEmpty(err))
        {
            string sText = w.text;
            w.Dispose();
            this.m_State = SpeakState.Idle;
            // SaveSpeak2File ignores failures and skips texts that resolve outside the cache
            // folder, so Lua is notified whether or not the clip was cached.
            SaveSpeak2File(b, sText);
            OnUploadedSpeak(sText, recordId, b);
        }
        else
        {
            // On failure nothing is cached and no hook runs; only the error is logged.
            w.Dispose();
            this.m_State = SpeakState.Idle;
            Debug.LogError(err);
        }
    }
}

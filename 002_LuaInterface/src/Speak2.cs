/*
 * Runs the base recording, recognition, upload and playback pipeline, but sends its hook calls to
 * functions of the yuyin Lua module instead of the chat ones.
 */
using Boomlagoon.JSON;
using Meldarix.Speak.Core;
using UnityEngine;

/// <summary>
/// 小语音2 用于表白墙
/// </summary>
public class Speak2 : Speak
{
    public override void OnRequestUserAuthorization(bool bHasAuthorization)
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy proxy = LuaProxy.GetInstance();
            proxy.Require("yuyin");
            proxy.CallFunction("yuyin.OnRequestSpeakAuthorization", bHasAuthorization);
        }
    }

    /// <summary>
    /// OpenChatChannel is not overridden, so a too-short recording still calls the base chat panel
    /// function before this one.
    /// </summary>
    public override void NoticeRecordError()
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy proxy = LuaProxy.GetInstance();
            proxy.Require("yuyin");
            proxy.CallFunction("yuyin.NoticeRecordError");
        }
    }

    /// <summary>
    /// Receives the upload response body and the record id, as in the base.
    /// </summary>
    public override void OnUploadedSpeak(string sText, int recordId)
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy proxy = LuaProxy.GetInstance();
            proxy.Require("yuyin");
            proxy.CallFunction("yuyin.OnUploadedSpeak", sText, recordId);
        }
    }

    /// <summary>
    /// Only the clip is passed on; the hashcode is not sent to Lua.
    /// </summary>
    public override void OnStartPlaySpeak(AudioClip Clip, string hashcode)
	{
		if (LuaProxy.HasInstance())
		{
			LuaProxy proxy = LuaProxy.GetInstance();
			proxy.Require("yuyin");
            proxy.CallFunction("yuyin.OnStartPlaySpeak", Clip);
		}
	}

    /// <summary>
    /// Resets without telling Lua which hashcode failed.
    /// </summary>
    public override void OnResetSpeak(string hashcode)
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy proxy = LuaProxy.GetInstance();
            proxy.Require("yuyin");
            proxy.CallFunction("yuyin.OnResetSpeak");
        }
    }

    /// <summary>
    /// Same arguments as the base: the joined recognition text and the record id.
    /// </summary>
    public override void OnFinish(string sResult, int recordId)
    {
        if (!LuaProxy.HasInstance())
        {
            return;
        }
        LuaProxy proxy = LuaProxy.GetInstance();
        proxy.Require("yuyin");
        proxy.CallFunction("yuyin.OnRecognitionFinish", sResult, recordId);
    }

    public override void OnError(string sResult)
    {
        if (!LuaProxy.HasInstance())
        {
            return;
        }
        LuaProxy proxy = LuaProxy.GetInstance();
        proxy.Require("yuyin");
        proxy.CallFunction("yuyin.OnRecognitionError", sResult);
    }
}

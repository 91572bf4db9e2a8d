/*
 * Passes login, logout and SDK-init results straight to gameplatform.OnLogin, OnLogout and
 * OnInitSDK in Lua, at the moment they arrive, with no queue or focus delay. A null LuaProxy drops
 * the call.
 */
using System;
using UnityEngine;

public class LQInternalTestGamePlatform : MonoBehaviour {
    public void PlatformOnLogin(String sResult)
    {
		LuaProxy lua = LuaProxy.GetInstance();
		if (lua != null) {
			lua.Require("gameplatform");
			lua.CallFunction("gameplatform.OnLogin", sResult);
        }
    }

	public void PlatformOnLogout(String sResult)
	{
		LuaProxy lua = LuaProxy.GetInstance();
		if (lua != null) {
			lua.Require("gameplatform");
			lua.CallFunction("gameplatform.OnLogout", sResult);
		}
	}

	public void PlatformOnInitSDK(String sResult)
	{
		LuaProxy lua = LuaProxy.GetInstance();
		if (lua != null) {
			lua.Require("gameplatform");
			lua.CallFunction("gameplatform.OnInitSDK", sResult);
		}
	}
}

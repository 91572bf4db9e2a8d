/*
 * Receives platform SDK results as strings and passes each one straight to the matching OnLogin,
 * OnLogout or OnInitSDK function of the Lua gameplatform module. The call is skipped when no Lua
 * proxy is returned.
 */
using UnityEngine;

public class SJYDiOSGamePlatform:MonoBehaviour
{
	public void PlatformOnLogin(string sResult)
	{
		LuaProxy pLuaProxy=LuaProxy.GetInstance();
		if(pLuaProxy!=null)
		{
			pLuaProxy.Require("gameplatform");
			pLuaProxy.CallFunction("gameplatform.OnLogin",sResult);
		}
	}
	public void PlatformOnLogout(string sResult)
	{
		LuaProxy pLuaProxy=LuaProxy.GetInstance();
		if(pLuaProxy!=null)
		{
			pLuaProxy.Require("gameplatform");
			pLuaProxy.CallFunction("gameplatform.OnLogout",sResult);
		}
	}
	public void PlatformOnInitSDK(string sResult)
	{
		LuaProxy pLuaProxy=LuaProxy.GetInstance();
		if(pLuaProxy!=null)
		{
			pLuaProxy.Require("gameplatform");
			pLuaProxy.CallFunction("gameplatform.OnInitSDK",sResult);
		}
	}
}

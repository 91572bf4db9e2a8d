/*
 * Forwards each SDK result straight to the matching function in the Lua gameplatform module, with
 * no queue, lock or focus delay. When LuaProxy.GetInstance returns null, the result is dropped.
 */
using UnityEngine;

public class SJM65iOSGamePlatform : MonoBehaviour
{
	public SJM65iOSGamePlatform()
	{
	}

	public void PlatformOnLogin(string sResult)
	{
		LuaProxy luaProxy = LuaProxy.GetInstance();
		if (luaProxy != null)
		{
			luaProxy.Require("gameplatform");
			luaProxy.CallFunction("gameplatform.OnLogin", new object[] { sResult });
		}
	}

	public void PlatformOnLogout(string sResult)
	{
		LuaProxy luaProxy = LuaProxy.GetInstance();
		if (luaProxy != null)
		{
			luaProxy.Require("gameplatform");
			luaProxy.CallFunction("gameplatform.OnLogout", new object[] { sResult });
		}
	}

	public void PlatformOnInitSDK(string sResult)
	{
		LuaProxy luaProxy = LuaProxy.GetInstance();
		if (luaProxy != null)
		{
			luaProxy.Require("gameplatform");
			luaProxy.CallFunction("gameplatform.OnInitSDK", new object[] { sResult });
		}
	}
}

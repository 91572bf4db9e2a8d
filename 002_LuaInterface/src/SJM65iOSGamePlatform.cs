using UnityEngine;

/// <summary>
/// Forwards each callback to the script layer at once, with no queue or focus delay; a null proxy
/// drops the call.
/// </summary>
public class SJM65iOSGamePlatform : MonoBehaviour
{
	public SJM65iOSGamePlatform()
	{
	}

	public void PlatformOnLogin(string sResult)
	{
		LuaProxy instance = LuaProxy.GetInstance();
		if (instance != null)
		{
			instance.Require("gameplatform");
			instance.CallFunction("gameplatform.OnLogin", new object[] { sResult });
		}
	}

	public void PlatformOnLogout(string sResult)
	{
		LuaProxy instance = LuaProxy.GetInstance();
		if (instance != null)
		{
			instance.Require("gameplatform");
			instance.CallFunction("gameplatform.OnLogout", new object[] { sResult });
		}
	}

	public void PlatformOnInitSDK(string sResult)
	{
		LuaProxy instance = LuaProxy.GetInstance();
		if (instance != null)
		{
			instance.Require("gameplatform");
			instance.CallFunction("gameplatform.OnInitSDK", new object[] { sResult });
		}
	}
}

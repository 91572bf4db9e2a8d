/*
 * Passes login, logout and init results directly to Lua during the call. Each handler loads
 * gameplatform and calls gameplatform.OnLogin, OnLogout or OnInitSDK with the string.
 */
using UnityEngine;

public class SJLM8KiOSGamePlatform : MonoBehaviour {

    //正式是打包重要: 覆盖方法
    public void PlatformOnLogin(string sResult)
    {   
        LuaProxy luaProxy = LuaProxy.GetInstance ();
        // Nothing is queued here, so a result that arrives while GetInstance returns null never
        // reaches Lua.
        if (luaProxy != null) {
            luaProxy.Require("gameplatform");
            luaProxy.CallFunction("gameplatform.OnLogin", new object[]{sResult} );
        }
    }

    //正式是打包重要: 覆盖方法
    public void PlatformOnLogout(string sResult)
    {   
        LuaProxy luaProxy = LuaProxy.GetInstance ();
        if (luaProxy != null) {
            luaProxy.Require("gameplatform");
            luaProxy.CallFunction("gameplatform.OnLogout", new object[]{sResult} );
        }
    }

    //正式是打包重要: 覆盖方法
    public void PlatformOnInitSDK(string sResult)
    {   
        LuaProxy luaProxy = LuaProxy.GetInstance ();
        if (luaProxy != null) {
            luaProxy.Require("gameplatform");
            luaProxy.CallFunction("gameplatform.OnInitSDK", new object[]{sResult} );
        }
    }
}

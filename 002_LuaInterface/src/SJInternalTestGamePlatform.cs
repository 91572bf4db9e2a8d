/*
 * Forwards platform results straight to Lua, with no queue or frame wait. Each handler loads the
 * gameplatform module and calls the matching gameplatform function with the result string, inside
 * the handler call itself.
 */
using UnityEngine;

//内网测试平台的GamePlatform
public class SJInternalTestGamePlatform : MonoBehaviour {

    //正式是打包重要: 覆盖方法
    public void PlatformOnLogin(string sResult)
    {   
        LuaProxy luaProxy = LuaProxy.GetInstance ();
        // When no LuaProxy is available, the result is dropped rather than kept for later.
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

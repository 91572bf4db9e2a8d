/*
 * Passes each platform callback straight to the Lua module gameplatform, with no queue and no hop
 * to another thread. Every public method follows one pattern: get the LuaProxy instance, run
 * Require on the module, then call the Lua function named gameplatform plus the event name,
 * passing the result string unchanged. The Lua call runs at once on the caller's thread, so
 * handlers see events in the order the callbacks arrive.
 */
using UnityEngine;

public class SJMeldarixWindowsGamePlatform : MonoBehaviour
{
    public void PlatformOnLogin(string sResult)
    {
        LuaProxy luaProxy = LuaProxy.GetInstance();
        // With no proxy the event is dropped; nothing here stores it for a later attempt.
        if (luaProxy != null)
        {
            // Require runs before each call, so any method works even when it is the first to
            // reach the module.
            luaProxy.Require("gameplatform");
            luaProxy.CallFunction("gameplatform.OnLogin", sResult);
        }
    }

    public void PlatformOnLogout(string sResult)
    {
        LuaProxy luaProxy = LuaProxy.GetInstance();
        if (luaProxy != null)
        {
            luaProxy.Require("gameplatform");
            luaProxy.CallFunction("gameplatform.OnLogout", sResult);
        }
    }

    public void PlatformOnSwitchAccount(string sResult)
    {
        LuaProxy luaProxy = LuaProxy.GetInstance();
        if (luaProxy != null)
        {
            luaProxy.Require("gameplatform");
            luaProxy.CallFunction("gameplatform.OnSwitchAccount", sResult);
        }
    }

    public void PlatformOnQuickReg(string sResult)
    {
        LuaProxy luaProxy = LuaProxy.GetInstance();
        if (luaProxy != null)
        {
            luaProxy.Require("gameplatform");
            luaProxy.CallFunction("gameplatform.OnQuickReg", sResult);
        }
    }

    public void PlatformOnPay(string sResult)
    {
        LuaProxy luaProxy = LuaProxy.GetInstance();
        if (luaProxy != null)
        {
            luaProxy.Require("gameplatform");
            luaProxy.CallFunction("gameplatform.OnPay", sResult);
        }
    }

    public void PlatformOnReg(string sResult)
    {
        LuaProxy luaProxy = LuaProxy.GetInstance();
        if (luaProxy != null)
        {
            luaProxy.Require("gameplatform");
            luaProxy.CallFunction("gameplatform.OnReg", sResult);
        }
    }

    public void PlatformOnRegError(string sResult)
    {
        LuaProxy luaProxy = LuaProxy.GetInstance();
        if (luaProxy != null)
        {
            luaProxy.Require("gameplatform");
            luaProxy.CallFunction("gameplatform.OnRegError", sResult);
        }
    }

    public void PlatformOnLoginError(string sResult)
    {
        LuaProxy luaProxy = LuaProxy.GetInstance();
        if (luaProxy != null)
        {
            luaProxy.Require("gameplatform");
            // Error callbacks take the same path as success ones; only the Lua function name tells
            // them apart.
            luaProxy.CallFunction("gameplatform.OnLoginError", sResult);
        }
    }
}

using System;
using LuaInterface.uLua;


namespace LuaInterface
{
    public class LuaCallbackHelperWrapper
    {
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetEventListener(IntPtr L)
        {
            try
            {
                int o1 = LuaDLL.luanet_rawnetobj(L, 1);
                int go = LuaDLL.luanet_rawnetobj(L, 2);
                String sFunc = LuaDLL.lua_tostring(L, 3);
                ObjectTranslator translator = ObjectTranslator.FromState(L);

                if (!translator.objects.ContainsKey(o1))
                {
                    translator.throwError(L, "The LuaCallbackHelper is destroyed");
                    return 0;
                }
                if (!translator.objects.ContainsKey(go))
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                if (string.IsNullOrEmpty(sFunc))
                {
                    translator.throwError(L, "sFunc is null");
                    return 0;
                }

                LuaCallbackHelper o = translator.objects[o1] as LuaCallbackHelper;
                // If the handle is not a GameObject, o2 is null and is passed through to the
                // helper as is.
                UnityEngine.GameObject o2 = translator.objects[go] as UnityEngine.GameObject;

                o.SetEventListener(o2, sFunc);
            } catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetDelegate(IntPtr L)
        {
            try
            {
                int count = LuaDLL.lua_gettop(L);

                int o1 = LuaDLL.luanet_rawnetobj(L, 1);
                int comp = LuaDLL.luanet_rawnetobj(L, 2);
                String sFunc = LuaDLL.lua_tostring(L, 3);
                ObjectTranslator translator = ObjectTranslator.FromState(L);

                if (!translator.objects.ContainsKey(o1))
                {
                    translator.throwError(L, "The LuaCallbackHelper is destroyed");
                    return 0;
                }
                if (!translator.objects.ContainsKey(comp))
                {
                    translator.throwError(L, "The Component is destroyed");
                    return 0;
                }
                if (string.IsNullOrEmpty(sFunc))
                {
                    translator.throwError(L, "sFunc is null");
                    return 0;
                }

                LuaCallbackHelper lch = translator.objects[o1] as LuaCallbackHelper;
                // A handle of a non-Component type becomes null here and is passed on unchecked.
                UnityEngine.Component component = translator.objects[comp] as UnityEngine.Component;

                String sFieldName = null;
                if (count >= 4)
                {
                    sFieldName = LuaDLL.lua_tostring(L, 4);
                }

                lch.SetDelegate(component, sFunc, sFieldName);
            } catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
            return 0;
        }

        public static void DoIndexWrap(IntPtr L)
        {
            LuaDLL.lua_pushstdcallcfunction(L, SetEventListener);
            LuaDLL.lua_setfield(L, -2, "SetEventListener");

            LuaDLL.lua_pushstdcallcfunction(L, SetDelegate);
            LuaDLL.lua_setfield(L, -2, "SetDelegate");
        }
    }
}

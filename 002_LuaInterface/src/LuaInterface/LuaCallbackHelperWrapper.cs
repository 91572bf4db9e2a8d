/*
 * Exposes two Lua-callable functions that pass a Lua callback name to a LuaCallbackHelper. Each
 * function reads the helper and a target object as handles from the Lua stack and looks both up in
 * the ObjectTranslator's object table. It rejects a missing handle or an empty function name
 * through throwError, and otherwise forwards the call to the helper. DoIndexWrap installs both
 * functions by name into the table on top of the Lua stack.
 */
using System;
using LuaInterface.uLua;


namespace LuaInterface
{
    public class LuaCallbackHelperWrapper
    {
        /// <summary>
        /// Expects the helper in slot 1, the GameObject in slot 2 and the Lua function name in slot
        /// 3. It pushes no results, so it returns 0 on success, on rejected input and on a caught
        /// exception alike.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetEventListener(IntPtr L)
        {
            try
            {
                int helperIndex = LuaDLL.luanet_rawnetobj(L, 1);
                int goIndex = LuaDLL.luanet_rawnetobj(L, 2);
                String sFunc = LuaDLL.lua_tostring(L, 3);
                ObjectTranslator translator = ObjectTranslator.FromState(L);

                // Each handle is checked with ContainsKey before it is used, because the
                // dictionary indexer would throw on an unknown key.
                if (!translator.objects.ContainsKey(helperIndex))
                {
                    translator.throwError(L, "The LuaCallbackHelper is destroyed");
                    return 0;
                }
                if (!translator.objects.ContainsKey(goIndex))
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                if (string.IsNullOrEmpty(sFunc))
                {
                    translator.throwError(L, "sFunc is null");
                    return 0;
                }

                LuaCallbackHelper helper = translator.objects[helperIndex] as LuaCallbackHelper;
                // If the handle is not a GameObject, go is null and is passed through to the
                // helper as is.
                UnityEngine.GameObject go = translator.objects[goIndex] as UnityEngine.GameObject;

                helper.SetEventListener(go, sFunc);
            } catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
            return 0;
        }

        /// <summary>
        /// Uses the same stack layout as SetEventListener, with a Component in slot 2 and an
        /// optional field name in slot 4.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetDelegate(IntPtr L)
        {
            try
            {
                // The argument count decides whether slot 4 is read at all.
                int count = LuaDLL.lua_gettop(L);

                int helperIndex = LuaDLL.luanet_rawnetobj(L, 1);
                int compIndex = LuaDLL.luanet_rawnetobj(L, 2);
                String sFunc = LuaDLL.lua_tostring(L, 3);
                ObjectTranslator translator = ObjectTranslator.FromState(L);

                if (!translator.objects.ContainsKey(helperIndex))
                {
                    translator.throwError(L, "The LuaCallbackHelper is destroyed");
                    return 0;
                }
                if (!translator.objects.ContainsKey(compIndex))
                {
                    translator.throwError(L, "The Component is destroyed");
                    return 0;
                }
                if (string.IsNullOrEmpty(sFunc))
                {
                    translator.throwError(L, "sFunc is null");
                    return 0;
                }

                LuaCallbackHelper lch = translator.objects[helperIndex] as LuaCallbackHelper;
                UnityEngine.Component component = translator.objects[compIndex] as UnityEngine.Component;

                // With only three arguments, the helper receives a null field name.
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

        /// <summary>
        /// Precondition: the target table is on top of the stack. Each push puts the function at
        /// -1, so the table sits at -2. lua_setfield then pops the function and leaves the table on
        /// top again for the next pair.
        /// </summary>
        public static void DoIndexWrap(IntPtr L)
        {
            LuaDLL.lua_pushstdcallcfunction(L, SetEventListener);
            LuaDLL.lua_setfield(L, -2, "SetEventListener");

            LuaDLL.lua_pushstdcallcfunction(L, SetDelegate);
            LuaDLL.lua_setfield(L, -2, "SetDelegate");
        }
    }
}

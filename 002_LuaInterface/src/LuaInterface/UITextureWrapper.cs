/*
 * Gives Lua a GetInstanceID call and a mainTexture setter for UITexture objects. Both resolve the
 * UITexture from the handle in slot 1 through the ObjectTranslator, and report a missing or
 * mistyped handle with throwError. The two Do methods register them into the table on top of the
 * Lua stack.
 */
using System;
using LuaInterface.uLua;


namespace LuaInterface
{
    public class UITextureWrapper
    {
        /// <summary>
        /// Slot 2 is not read; the texture is taken from slot 3. Anything there that is not a
        /// Texture becomes null through the as cast and is assigned as null.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_mainTexture(IntPtr L)
        {
            try
            {
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                int texture = LuaDLL.luanet_rawnetobj(L, 3);
                ObjectTranslator translator = ObjectTranslator.FromState(L);

                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The UITexture is destroyed");
                    return 0;
                }
                UnityEngine.Texture value = translator.getRawNetObject(L, 3) as UnityEngine.Texture;
                UITexture item = translator.objects[obj] as UITexture;

                if (item == null)
                {
                    translator.throwError(L, "The UITexture is destroyed");
                    return 0;
                }

                item.mainTexture = value;

            } catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Pushes the instance id as the single result, hence the return of 1. The error and
        /// exception paths return 0.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetInstanceID(IntPtr L)
        {
            try
            {
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);

                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The UITexture is destroyed");
                    return 0;
                }

                UITexture item = translator.objects[obj] as UITexture;

                if (item == null)
                {
                    translator.throwError(L, "The UITexture is destroyed");
                    return 0;
                }

                translator.push(L, item.GetInstanceID());
                return 1;

            } catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return 0;
            }
        }

        public static void DoIndexWrap(IntPtr L)
        {
            LuaDLL.lua_pushstdcallcfunction(L, GetInstanceID);
            LuaDLL.lua_setfield(L, -2, "GetInstanceID");
        }

        public static void DoNewIndexFuncWrap(IntPtr L)
        {
            LuaDLL.lua_pushstdcallcfunction(L, set_mainTexture);
            LuaDLL.lua_setfield(L, -2, "mainTexture");
        }
    }
}

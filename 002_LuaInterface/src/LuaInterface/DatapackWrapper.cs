/*
 * Binds a Datapack to Lua. The three unpack calls each push one value returned by the Datapack,
 * while DecryptData is called on the pack and pushes nothing. Each callback takes the Datapack
 * from argument 1 without an existence or type check, so a bad handle surfaces as an exception. On
 * any exception the callback logs it and, if the translator was already obtained, passes a named
 * error message to throwError. DoIndexWrap registers all four callbacks under their method names.
 */
using System;
using LuaInterface.uLua;
using UnityEngine;

namespace LuaInterface
{
    public class DatapackWrapper
    {

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int UnpackShort(IntPtr L)
        {
            // This is declared outside the try so the catch can tell whether FromState succeeded.
            // If luanet_rawnetobj or FromState throws, translator stays null and throwError is
            // skipped.
            ObjectTranslator translator = null;
            try
            {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                translator = ObjectTranslator.FromState(L);
                Datapack self = translator.objects[index] as Datapack;
                translator.push(L, self.UnpackShort());
                return 1;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                if (translator != null)
                {
                    translator.throwError(L, "UnpackShort Error");
                }
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int UnpackLong(IntPtr L)
        {
            ObjectTranslator translator = null;
            try
            {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                translator = ObjectTranslator.FromState(L);
                Datapack self = translator.objects[index] as Datapack;
                translator.push(L, self.UnpackLong());
                return 1;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                if (translator != null)
                {
                    translator.throwError(L, "UnpackLong Error");
                }
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int UnpackString(IntPtr L)
        {
            ObjectTranslator translator = null;
            try
            {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                translator = ObjectTranslator.FromState(L);
                Datapack self = translator.objects[index] as Datapack;
                // The cast truncates the Lua number toward zero, so a length of 3.9 becomes 3. A
                // missing argument reads as 0.
                int length = (int)LuaDLL.lua_tonumber(L, 2);
                translator.push(L, self.UnpackString(length));
                return 1;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                if (translator != null)
                {
                    translator.throwError(L, "UnpackString Error");
                }
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int DecryptData(IntPtr L)
        {
            ObjectTranslator translator = null;
            try
            {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                translator = ObjectTranslator.FromState(L);
                Datapack self = translator.objects[index] as Datapack;
                self.DecryptData();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                if (translator != null)
                {
                    translator.throwError(L, "DecryptData Error");
                }
            }
            // DecryptData returns no values, both on success and after an error.
            return 0;
        }
        
        /// <summary>
        /// Expects the target table at index -1. Each pair pushes a callback and stores it under
        /// its key, popping the function.
        /// </summary>
        public static void DoIndexWrap(IntPtr L)
        {
            LuaDLL.lua_pushstdcallcfunction(L, UnpackShort);
            LuaDLL.lua_setfield(L, -2, "UnpackShort");
            LuaDLL.lua_pushstdcallcfunction(L, UnpackLong);
            LuaDLL.lua_setfield(L, -2, "UnpackLong");
            LuaDLL.lua_pushstdcallcfunction(L, UnpackString);
            LuaDLL.lua_setfield(L, -2, "UnpackString");
            LuaDLL.lua_pushstdcallcfunction(L, DecryptData);
            LuaDLL.lua_setfield(L, -2, "DecryptData");
        }

    }
}

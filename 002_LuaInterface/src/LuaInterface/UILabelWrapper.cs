/*
 * Lets Lua assign UILabel.text directly. set_text resolves the label from the handle in slot 1 and
 * writes the string from slot 3, and DoNewIndexFuncWrap registers it under the key text.
 */
using System;
using LuaInterface.uLua;


namespace LuaInterface
{
    public class UILabelWrapper
    {
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_text(IntPtr L)
        {
            try
            {
                // Slot 2 is skipped; the new value comes from slot 3.
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                String value = LuaDLL.lua_tostring(L, 3);
                ObjectTranslator translator = ObjectTranslator.FromState(L);

                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The UILabel is destroyed");
                    return 0;
                }
                UILabel item = translator.objects[obj] as UILabel;
                item.text = value;

            } catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }

            return 0;
        }

        public static void DoNewIndexFuncWrap(IntPtr L)
        {
            LuaDLL.lua_pushstdcallcfunction(L, set_text);
            LuaDLL.lua_setfield(L, -2, "text");
        }
    }
}

/*
 * Gives Lua bulk and single lookups over a ChildTable's child transforms. Both callbacks call
 * CreateTsData first, then read three lists as parallel arrays: nameList[i] and fullNameList[i]
 * label the Transform at tsList[i]. GetChildTSData2 copies these lists into new Lua tables, while
 * Find answers one lookup without building any table. DoIndexWrap registers both callbacks on the
 * table at the top of the stack.
 */
using System;
using LuaInterface.uLua;
using System.Collections.Generic;
using UnityEngine;

namespace LuaInterface {
    public class ChildTableWrapper {
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetChildTSData2(IntPtr L) {
            try {
                int objIdx = LuaDLL.luanet_rawnetobj(L, 1);
                bool needFullName = LuaDLL.lua_toboolean(L, 2);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                // This ChildTable handle is not checked the way Find checks its Transform
                // argument. Any exception from here on is logged by the catch, which returns no
                // results.
                ChildTable obj = translator.objects[objIdx] as ChildTable;
                obj.CreateTsData();
                List<string> fullNameList = obj.fullNameList;
                List<string> nameList = obj.nameList;
                List<Transform> tsList = obj.tsList;
                // The first result maps short name to Transform. lua_settable overwrites a
                // repeated key, so the last child with a given name wins.
                LuaDLL.lua_newtable(L);
                for (int i = 0; i < nameList.Count; ++i) {
                    LuaDLL.lua_pushstring(L, nameList[i]);
                    translator.push(L, tsList[i]);
                    LuaDLL.lua_settable(L, -3);
                }
                // When argument 2 is nil or false, only the name table is returned. Otherwise two
                // more tables follow, giving three results.
                if (!needFullName) {
                    return 1;
                }
                LuaDLL.lua_newtable(L);
                for (int i = 0; i < fullNameList.Count; ++i) {
                    LuaDLL.lua_pushstring(L, fullNameList[i]);
                    translator.push(L, tsList[i]);
                    LuaDLL.lua_settable(L, -3);
                }
                // The third table is the reverse map, keyed by each pushed Transform with its full
                // name as the value.
                LuaDLL.lua_newtable(L);
                for (int i = 0; i < tsList.Count; ++i) {
                    translator.push(L, tsList[i]);
                    LuaDLL.lua_pushstring(L, fullNameList[i]);
                    LuaDLL.lua_settable(L, -3);
                }
                return 3;
            } catch (Exception e) {
                Debug.LogException(e);
                return 0;
            }
        }

        /// <summary>
        /// Argument 2 picks the mode. "ts2FullName" maps a Transform in argument 3 to its full
        /// name, while "name2Ts" and "fullName2Ts" map a string in argument 3 to a Transform.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int Find(IntPtr L) {
            try
            {
                int objIdx = LuaDLL.luanet_rawnetobj(L, 1);
                string mode = LuaDLL.lua_tostring(L, 2);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                ChildTable obj = translator.objects[objIdx] as ChildTable;
                obj.CreateTsData();
                List<string> fullNameList = obj.fullNameList;
                List<string> nameList = obj.nameList;
                List<Transform> tsList = obj.tsList;
                int index = -1;
                int tsIndex;
                Transform ts;
                string key;
                if (mode == "ts2FullName") {
                    tsIndex = LuaDLL.luanet_rawnetobj(L, 3);
                    if (!translator.objects.ContainsKey(tsIndex)) {
                        translator.throwError(L, "The Transform is destroyed");
                        return 0;
                    }
                    ts = translator.objects[tsIndex] as Transform;
                    if (ts == null) {
                        translator.throwError(L, "The Transform is destroyed");
                        return 0;
                    }
                    // A Transform that is not in tsList gives index -1 and no results, so Lua
                    // reads nil.
                    index = tsList.LastIndexOf(ts);
                    if (index < 0) {
                        return 0;
                    }
                    translator.push(L, fullNameList[index]);
                } else {
                    key = LuaDLL.lua_tostring(L, 3);
                    if (mode == "name2Ts") {
                        // LastIndexOf picks the last match, the same entry that GetChildTSData2's
                        // tables keep when a name repeats.
                        index = nameList.LastIndexOf(key);
                    } else if (mode == "fullName2Ts") {
                        index = fullNameList.LastIndexOf(key);
                    }
                    // An unrecognised mode leaves index at its initial -1, so it also returns
                    // nothing.
                    if (index < 0) {
                        return 0;
                    }
                    translator.push(L, tsList[index]);
                }
                return 1;
            } catch (Exception e) {
                Debug.LogException(e);
                return 0;
            }

        }

        /// <summary>
        /// Uses the same push-then-setfield pattern on the table at index -1, registering both
        /// callbacks under their own names.
        /// </summary>
        public static void DoIndexWrap(IntPtr L) {
            LuaDLL.lua_pushstdcallcfunction(L, GetChildTSData2);
            LuaDLL.lua_setfield(L, -2, "GetChildTSData2");
            LuaDLL.lua_pushstdcallcfunction(L, Find);
            LuaDLL.lua_setfield(L, -2, "Find");
        }

    }
}

/*
 * Exposes Unity Animation's Play, IsPlaying and Stop to Lua as raw C callbacks. Each callback
 * reads argument 1 as a handle into the translator's object table and rejects an entry that is
 * absent or not a live Animation. It then picks an Animation overload from the Lua argument count
 * and types. DoIndexWrap installs the three callbacks as fields of the table on top of the Lua
 * stack, so that table must be at index -1 when it runs. Each callback catches and logs every
 * exception, so none escapes into the native Lua caller.
 */
using System;
using LuaInterface.uLua;
using UnityEngine;

namespace LuaInterface {
    public class AnimationWrapper {
        /// <summary>
        /// Lua calls this as anim:Play(...). The return value is the number of results left on the
        /// stack, which is one boolean on every path through the try block.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int Play(IntPtr L) {
            try {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                // Argument 1 is a handle into translator.objects. An absent key means the Lua
                // proxy no longer maps to a stored object.
                if (!translator.objects.ContainsKey(index)) {
                    translator.throwError(L, "The Animation is destroyed");
                    translator.push(L, false);
                    return 1;
                }
                // The as cast yields null for an entry that is not an Animation. Unity's
                // overloaded equality also makes a destroyed Animation compare equal to null.
                Animation self = translator.objects[index] as Animation;
                if (self == null) {
                    translator.throwError(L, "The Animation is destroyed");
                    translator.push(L, false);
                    return 1;
                }
                // lua_gettop counts self as well, so 1 means no arguments, 2 means a clip name or
                // a play mode, and 3 means both.
                int count = LuaDLL.lua_gettop(L);
                string animation;
                int iplaymode;
                PlayMode playMode;
                if (count == 1) {
                    self.Play();
                    translator.push(L, true);
                    return 1;
                } else if (count == 2) {
                    // A string at index 2 selects the named-clip overload; any other value is
                    // treated as a handle to a stored PlayMode value.
                    if (LuaDLL.lua_isstring(L, 2)) {
                        animation = LuaDLL.lua_tostring(L, 2);
                        // The indexer returns null for an unknown clip name. So anim:Play("run")
                        // on an Animation without a "run" clip pushes false and does not call
                        // Play.
                        if (self[animation] == null) {
                            translator.push(L, false);
                            return 1;
                        }
                        translator.push(L, self.Play(animation));
                        return 1;
                    } else {
                        iplaymode = LuaDLL.luanet_rawnetobj(L, 2);
                        if (!translator.objects.ContainsKey(iplaymode)) {
                            translator.push(L, false);
                            return 1;
                        }
                        // The stored object must unbox as int; any other type throws
                        // InvalidCastException, which the catch logs before returning no results.
                        playMode = (PlayMode)(int)translator.objects[iplaymode];
                        translator.push(L, self.Play(playMode));
                        return 1;
                    }
                } else if (count == 3) {
                    animation = LuaDLL.lua_tostring(L, 2);
                    if (self[animation] == null) {
                        translator.push(L, false);
                        return 1;
                    }
                    iplaymode = LuaDLL.luanet_rawnetobj(L, 3);
                    if (!translator.objects.ContainsKey(iplaymode)) {
                        translator.push(L, false);
                        return 1;
                    }
                    playMode = (PlayMode)(int)translator.objects[iplaymode];
                    translator.push(L, self.Play(animation, playMode));
                    return 1;
                }
                // Any other argument count reaches this line and reports false without playing
                // anything.
                translator.push(L, false);
                return 1;
            } catch (Exception e) {
                Debug.LogException(e);

                // Returning 0 leaves Lua with no results, so the caller reads nil rather than
                // false.
                return 0;
            }
        }

        /// <summary>
        /// Passes the clip name from argument 2 to Animation.IsPlaying and pushes the boolean it
        /// returns.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int IsPlaying(IntPtr L) {
            try {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(index)) {
                    translator.throwError(L, "The Animation is destroyed");
                    translator.push(L, false);
                    return 1;
                }
                Animation self = translator.objects[index] as Animation;
                if (self == null) {
                    translator.throwError(L, "The Animation is destroyed");
                    translator.push(L, false);
                    return 1;
                }
                string animation = LuaDLL.lua_tostring(L, 2);
                translator.push(L, self.IsPlaying(animation));
                return 1;
            } catch (Exception e) {
                Debug.LogException(e);
                return 0;
            }

        }

        /// <summary>
        /// Stop pushes no values on any path. A count of 1 stops every clip, a count of 2 stops the
        /// named clip, and any other count does nothing.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int Stop(IntPtr L) {
            try {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(index)) {
                    translator.throwError(L, "The Animation is destroyed");
                    return 0;
                }
                Animation self = translator.objects[index] as Animation;
                if (self == null) {
                    translator.throwError(L, "The Animation is destroyed");
                    return 0;
                }
                int count = LuaDLL.lua_gettop(L);
                string animation;
                if (count == 1) {
                    self.Stop();
                } else if (count == 2) {
                    animation = LuaDLL.lua_tostring(L, 2);
                    self.Stop(animation);
                }
                return 0;
            } catch (Exception e) {
                Debug.LogException(e);
                return 0;
            }

        }

        /// <summary>
        /// Expects the target table at stack index -1. Each lua_setfield pops the function just
        /// pushed and stores it under the key, leaving the table at -1 for the next pair.
        /// </summary>
        public static void DoIndexWrap(IntPtr L) {
            LuaDLL.lua_pushstdcallcfunction(L, Stop);
            LuaDLL.lua_setfield(L, -2, "Stop");
            LuaDLL.lua_pushstdcallcfunction(L, Play);
            LuaDLL.lua_setfield(L, -2, "Play");
            LuaDLL.lua_pushstdcallcfunction(L, IsPlaying);
            LuaDLL.lua_setfield(L, -2, "IsPlaying");
        }
    }
}

/*
 * Supplies hand-written Lua C functions for Transform methods, property getters and property
 * setters. Each function resolves its Transform the same way: it reads the handle in slot 1 and
 * looks it up in the ObjectTranslator's object table. A missing entry or a non-Transform object is
 * reported through throwError before any Unity call. Results go back to Lua through
 * translator.push, and exceptions from Unity are logged, not passed to Lua. DoIndexWrap,
 * DoIndexFuncWrap and DoNewIndexFuncWrap register the three groups by name into the table on top
 * of the Lua stack.
 */
using System;
using LuaInterface.uLua;

namespace LuaInterface
{
    public class TransformWrapper
    {
        /// <summary>
        /// Slot 2 selects the lookup: a string goes to the name overload of GetComponent, and
        /// anything else is treated as a handle to a System.Type. Returns 1 with the component
        /// pushed, which is null when nothing matches.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetComponent(IntPtr L)
        {
            try
            {
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                // ContainsKey guards the dictionary indexer, and the null test below catches a
                // handle that maps to something other than a Transform. Both cases report the same
                // message.
                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                UnityEngine.Transform item = translator.objects[obj] as UnityEngine.Transform;
                if (item == null)
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                UnityEngine.Component comp = null;
                if (LuaDLL.lua_isstring(L, 2))
                {
                    String name = LuaDLL.lua_tostring(L, 2);
                    if (string.IsNullOrEmpty(name))
                    {
                        translator.throwError(L, "No Component Name");
                        return 0;
                    }
                    // The string overload searches by component type name, so a name not attached
                    // to this object gives null.
                    comp = item.GetComponent(name);

                } else
                {
                    int objComp = LuaDLL.luanet_rawnetobj(L, 2);
                    if (!translator.objects.ContainsKey(objComp))
                    {
                        translator.throwError(L, "Component Type is nil");
                        return 0;
                    }
                    System.Type type = translator.objects[objComp] as System.Type;
                    comp = item.GetComponent(type);
                }
                // Both branches above assign comp, so exactly one value is pushed and 1 is
                // returned.
                translator.push(L, comp);
                return 1;
            } catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return 0;
            }
        }

        /// <summary>
        /// Returns 1 after pushing the instance id of the Transform component itself, which is not
        /// the id of its GameObject.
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
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                UnityEngine.Transform item = translator.objects[obj] as UnityEngine.Transform;
                if (item == null)
                {
                    translator.throwError(L, "The Transform is destroyed");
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

        /// <summary>
        /// Slot 2 is the path passed to Transform.Find. A path that matches nothing yields null,
        /// which is still pushed as the one result.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int Find(IntPtr L)
        {
            try
            {
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                object o = translator.objects[obj];
                UnityEngine.Transform item = o as UnityEngine.Transform;
                if (item == null)
                {
                    // Unlike the other functions here, this message appends the object the handle
                    // actually held.
                    translator.throwError(L, "The Transform is destroyed " + o);
                    return 0;
                }

                String path = LuaDLL.lua_tostring(L, 2);
                // Transform.Find accepts a slash-separated path such as Arm/Hand, relative to this
                // Transform.
                UnityEngine.Transform result = item.Find(path);
                translator.push(L, result);

                return 1;
            } catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return 0;
            }
        }

        /// <summary>
        /// Works like Find, but calls Transform.FindChild with the path from slot 2.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int FindChild(IntPtr L)
        {
            try
            {
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                UnityEngine.Transform item = translator.objects[obj] as UnityEngine.Transform;
                if (item == null)
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }

                String path = LuaDLL.lua_tostring(L, 2);
                UnityEngine.Transform result = item.FindChild(path);
                translator.push(L, result);

                return 1;
            } catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetChild(IntPtr L)
        {
            try
            {
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                UnityEngine.Transform item = translator.objects[obj] as UnityEngine.Transform;
                if (item == null)
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }

                // Lua numbers are doubles, and the cast truncates toward zero, so 2.9 selects
                // child 2 and -0.5 selects child 0. An index outside the child range makes Unity
                // throw; the catch logs it and returns 0 with nothing pushed.
                int index = (int)LuaDLL.lua_tonumber(L, 2);
                UnityEngine.Transform result = item.GetChild(index);
                translator.push(L, result);

                return 1;
            } catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return 0;
            }
        }

        /// <summary>
        /// Slot 2 holds either a Transform target or a Vector3 table, optionally followed by an up
        /// vector in slot 3. The up vector may be a table or a handle to a boxed Vector3. The
        /// matching Transform.LookAt overload is chosen from these types, and no values are
        /// returned.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int LookAt(IntPtr L)
        {
            try
            {
                // The stack size tells whether slot 3 was passed; with two arguments the
                // single-argument LookAt overloads are used.
                int count = LuaDLL.lua_gettop(L);

                int o1 = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);

                if (!translator.objects.ContainsKey(o1))
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                UnityEngine.Transform t2 = translator.objects[o1] as UnityEngine.Transform;
                if (t2 == null)
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }

                // Userdata in slot 2 is treated as an object handle that must map to a Transform,
                // and a table is read as a world position. Any other type is an error.
                if (0 != LuaDLL.lua_isuserdata(L, 2))
                {
                    int o2 = LuaDLL.luanet_rawnetobj(L, 2);
                    if (!translator.objects.ContainsKey(o2))
                    {
                        translator.throwError(L, "The target is destroyed");
                        return 0;
                    }

                    UnityEngine.Transform target = translator.objects[o2] as UnityEngine.Transform;
                    if (target == null)
                    {
                        translator.throwError(L, "The target is nil");
                        return 0;
                    }

                    if (count > 2)
                    {
                        // A table up vector is converted by getVector3. Userdata must hold a
                        // Vector3 in translator.objects; the unboxing cast throws for any other
                        // type, and that exception is logged.
                        if (0 != LuaDLL.lua_istable(L, 3))
                        {
                            UnityEngine.Vector3 worldUp = translator.getVector3(L, 3);
                            t2.LookAt(target, worldUp);
                        } else
                        {
                            if (0 != LuaDLL.lua_isuserdata(L, 3))
                            {
                                int o3 = LuaDLL.luanet_rawnetobj(L, 3);
                                if (!translator.objects.ContainsKey(o3))
                                {
                                    translator.throwError(L, "miss up vector");
                                    return 0;
                                }

                                UnityEngine.Vector3 worldUp = (UnityEngine.Vector3)translator.objects[o3];
                                t2.LookAt(target, worldUp);
                            } else
                            {
                                translator.throwError(L, "miss up vector");
                                return 0;
                            }
                        }
                    } else
                    {
                        t2.LookAt(target);
                    }
                } else if (0 != LuaDLL.lua_istable(L, 2))
                {
                    UnityEngine.Vector3 worldPosition = translator.getVector3(L, 2);
                    if (count > 2)
                    {
                        // The up vector is handled the same way as in the Transform-target branch
                        // above.
                        if (0 != LuaDLL.lua_istable(L, 3))
                        {
                            UnityEngine.Vector3 worldUp = translator.getVector3(L, 3);
                            t2.LookAt(worldPosition, worldUp);
                        } else
                        {
                            if (0 != LuaDLL.lua_isuserdata(L, 3))
                            {
                                int o3 = LuaDLL.luanet_rawnetobj(L, 3);
                                if (!translator.objects.ContainsKey(o3))
                                {
                                    translator.throwError(L, "miss up vector");
                                    return 0;
                                }

                                UnityEngine.Vector3 worldUp = (UnityEngine.Vector3)translator.objects[o3];
                                t2.LookAt(worldPosition, worldUp);
                            } else
                            {
                                translator.throwError(L, "miss up vector");
                                return 0;
                            }
                        }
                    } else
                    {
                        t2.LookAt(worldPosition);
                    }
                } else
                {
                    translator.throwError(L, "first arg error");
                    return 0;
                }
            } catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
            // Every LookAt path ends with 0 results; the call only changes the Transform's
            // rotation.
            return 0;
        }

        /// <summary>
        /// Pushes the Transform it resolved from slot 1, so reading transform on a Transform yields
        /// that Transform.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_transform(IntPtr L)
        {
            try
            {
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                UnityEngine.Transform item = translator.objects[obj] as UnityEngine.Transform;
                if (item == null)
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                translator.push(L, item);
                return 1;
            } catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_localPosition(IntPtr L)
        {
            try
            {
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                UnityEngine.Transform item = translator.objects[obj] as UnityEngine.Transform;
                if (item == null)
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }

                // Vector3 is a struct, so result is a copy of the position at this moment.
                UnityEngine.Vector3 result = item.localPosition;
                translator.push(L, result);
                return 1;
            } catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_gameObject(IntPtr L)
        {
            try
            {
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);

                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                UnityEngine.Transform item = translator.objects[obj] as UnityEngine.Transform;
                if (item == null)
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }

                UnityEngine.GameObject result = item.gameObject;
                translator.push(L, result);
                return 1;
            } catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_animation(IntPtr L)
        {
            try
            {
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                UnityEngine.Transform item = translator.objects[obj] as UnityEngine.Transform;
                if (item == null)
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }

                // Looks the Animation up with GetComponent; when the object has none, null is
                // pushed as the one result.
                UnityEngine.Animation result = item.GetComponent<UnityEngine.Animation>();
                translator.push(L, result);
                return 1;
            } catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_camera(IntPtr L)
        {
            try
            {
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                UnityEngine.Transform item = translator.objects[obj] as UnityEngine.Transform;
                if (item == null)
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }

                // camera here and renderer below use the Component shortcut properties, which
                // likewise give null when that component is absent.
                UnityEngine.Camera result = item.camera;
                translator.push(L, result);
                return 1;
            } catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_renderer(IntPtr L)
        {
            try
            {
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                UnityEngine.Transform item = translator.objects[obj] as UnityEngine.Transform;
                if (item == null)
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }

                UnityEngine.Renderer result = item.renderer;
                translator.push(L, result);
                return 1;
            } catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return 0;
            }
        }

        /// <summary>
        /// Slot 2 is not read. The new position comes from slot 3 as a table converted by
        /// getVector3, and nothing is pushed.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_localPosition(IntPtr L)
        {
            try
            {
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                UnityEngine.Transform item = translator.objects[obj] as UnityEngine.Transform;
                if (item == null)
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }

                UnityEngine.Vector3 value = translator.getVector3(L, 3);
                item.localPosition = value;
            } catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
            return 0;
        }

        /// <summary>
        /// Slot 3 holds the handle of the new parent. Assigning Transform.parent keeps the child's
        /// world position, so its local position and rotation are recalculated against the new
        /// parent.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int set_parent(IntPtr L)
        {
            try
            {
                int obj = LuaDLL.luanet_rawnetobj(L, 1);
                int dest = LuaDLL.luanet_rawnetobj(L, 3);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(obj))
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }
                UnityEngine.Transform item = translator.objects[obj] as UnityEngine.Transform;
                if (item == null)
                {
                    translator.throwError(L, "The Transform is destroyed");
                    return 0;
                }

                // nil value -> clear parent
                if (!translator.objects.ContainsKey(dest))
                {
                    item.parent = null;
                    return 0;
                }
                UnityEngine.Transform p = translator.objects[dest] as UnityEngine.Transform;
                item.parent = p;

            } catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
            return 0;
        }

        /// <summary>
        /// Precondition: the table to fill is on top of the stack. Each lua_setfield at -2 pops the
        /// pushed function and leaves the table on top for the next pair. The method-style calls
        /// are registered under their C# names.
        /// </summary>
        public static void DoIndexWrap(IntPtr L)
        {
            LuaDLL.lua_pushstdcallcfunction(L, GetComponent);
            LuaDLL.lua_setfield(L, -2, "GetComponent");

            LuaDLL.lua_pushstdcallcfunction(L, GetInstanceID);
            LuaDLL.lua_setfield(L, -2, "GetInstanceID");

            LuaDLL.lua_pushstdcallcfunction(L, Find);
            LuaDLL.lua_setfield(L, -2, "Find");

            LuaDLL.lua_pushstdcallcfunction(L, FindChild);
            LuaDLL.lua_setfield(L, -2, "FindChild");

            LuaDLL.lua_pushstdcallcfunction(L, GetChild);
            LuaDLL.lua_setfield(L, -2, "GetChild");

            LuaDLL.lua_pushstdcallcfunction(L, LookAt);
            LuaDLL.lua_setfield(L, -2, "LookAt");
        }

        /// <summary>
        /// Registers getters under property keys. gameObject and gameobject both map to
        /// get_gameObject, and camera and Camera both map to get_camera, so Lua code may use either
        /// spelling.
        /// </summary>
        public static void DoIndexFuncWrap(IntPtr L)
        {
            LuaDLL.lua_pushstdcallcfunction(L, get_transform);
            LuaDLL.lua_setfield(L, -2, "transform");

            LuaDLL.lua_pushstdcallcfunction(L, get_localPosition);
            LuaDLL.lua_setfield(L, -2, "localPosition");

            LuaDLL.lua_pushstdcallcfunction(L, get_gameObject);
            LuaDLL.lua_setfield(L, -2, "gameObject");

            LuaDLL.lua_pushstdcallcfunction(L, get_gameObject);
            LuaDLL.lua_setfield(L, -2, "gameobject");

            LuaDLL.lua_pushstdcallcfunction(L, get_animation);
            LuaDLL.lua_setfield(L, -2, "animation");

            LuaDLL.lua_pushstdcallcfunction(L, get_camera);
            LuaDLL.lua_setfield(L, -2, "camera");
            LuaDLL.lua_pushstdcallcfunction(L, get_camera);
            LuaDLL.lua_setfield(L, -2, "Camera");

            LuaDLL.lua_pushstdcallcfunction(L, get_renderer);
            LuaDLL.lua_setfield(L, -2, "renderer");
        }

        /// <summary>
        /// Registers the setters, each of which reads its new value from slot 3.
        /// </summary>
        public static void DoNewIndexFuncWrap(IntPtr L)
        {
            LuaDLL.lua_pushstdcallcfunction(L, set_localPosition);
            LuaDLL.lua_setfield(L, -2, "localPosition");

            LuaDLL.lua_pushstdcallcfunction(L, set_parent);
            LuaDLL.lua_setfield(L, -2, "parent");
        }
    }
}

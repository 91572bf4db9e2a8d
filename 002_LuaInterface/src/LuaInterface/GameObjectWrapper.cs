/*
 * Exposes GameObject to Lua through raw callbacks in two groups. The methods GetComponent,
 * AddComponent, SetActive and GetInstanceID are registered by DoIndexWrap, and the property
 * getters are registered by DoIndexFuncWrap. Each callback resolves argument 1 through
 * translator.objects and raises "The GameObject is destroyed" when the handle is absent or the
 * entry is not a live GameObject. GetComponent and AddComponent take as argument 2 either a
 * component name string or a handle to a stored Type. Exceptions are caught and logged, and the
 * callback then returns no results.
 */
using System;
using LuaInterface.uLua;
using UnityEngine;

namespace LuaInterface
{
    public class GameObjectWrapper
    {

        /// <summary>
        /// Called as go:GetComponent(nameOrType). It pushes whatever Unity returns, which is null
        /// when no component matches.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetComponent(IntPtr L)
        {
            try
            {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                // An absent handle means the Lua proxy no longer maps to a stored object.
                if (!translator.objects.ContainsKey(index))
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                GameObject self = translator.objects[index] as GameObject;
                // The as cast gives null for an entry that is not a GameObject. Unity's overloaded
                // equality also makes a destroyed GameObject compare equal to null.
                if (self == null)
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                Component c = null;
                string componentName;
                int typeIndex;
                Type type;
                if (LuaDLL.lua_isstring(L, 2))
                {
                    componentName = LuaDLL.lua_tostring(L, 2);
                    // A null or empty name is rejected with a Lua error before Unity is called.
                    if (string.IsNullOrEmpty(componentName))
                    {
                        translator.throwError(L, "No Component Name");
                        return 0;
                    }
                    c = self.GetComponent(componentName);
                }
                else
                {
                    // For a non-string argument, argument 2 must be a handle present in
                    // translator.objects.
                    typeIndex = LuaDLL.luanet_rawnetobj(L, 2);
                    if (!translator.objects.ContainsKey(typeIndex))
                    {
                        translator.throwError(L, "Component Type is nil");
                        return 0;
                    }
                    // The as cast gives null if the stored entry is not a Type, and that value is
                    // passed to Unity unchanged.
                    type = translator.objects[typeIndex] as Type;
                    c = self.GetComponent(type);
                }

                translator.push(L, c);
                return 1;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return 0;
            }
        }

        /// <summary>
        /// Mirrors GetComponent's argument handling, but adds a new component to the GameObject and
        /// pushes the component Unity returns.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddComponent(IntPtr L)
        {
            try
            {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(index))
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                GameObject self = translator.objects[index] as GameObject;
                if (self == null)
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }

                Component c = null;
                string componentName;
                int typeIndex;
                Type type;
                if (LuaDLL.lua_isstring(L, 2))
                {
                    componentName = LuaDLL.lua_tostring(L, 2);
                    // The same empty-name rule as GetComponent applies before anything is added.
                    if (string.IsNullOrEmpty(componentName))
                    {
                        translator.throwError(L, "No Component Name");
                        return 0;
                    }
                    c = self.AddComponent(componentName);
                }
                else
                {
                    typeIndex = LuaDLL.luanet_rawnetobj(L, 2);
                    if (!translator.objects.ContainsKey(typeIndex))
                    {
                        translator.throwError(L, "Component Type is nil");
                        return 0;
                    }
                    type = translator.objects[typeIndex] as Type;
                    c = self.AddComponent(type);
                }

                translator.push(L, c);
                return 1;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return 0;
            }

        }

        /// <summary>
        /// lua_toboolean treats nil, false and an absent argument as false. So go:SetActive() with
        /// no argument deactivates the object.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetActive(IntPtr L)
        {
            try
            {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                bool active = LuaDLL.lua_toboolean(L, 2);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(index))
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                GameObject self = translator.objects[index] as GameObject;
                if (self == null)
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                self.SetActive(active);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            // No values are returned, whether the call succeeds or an error was raised or logged.
            return 0;

        }

        /// <summary>
        /// Pushes the int from Unity's GetInstanceID for the resolved GameObject.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetInstanceID(IntPtr L)
        {
            try
            {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(index))
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                GameObject self = translator.objects[index] as GameObject;
                if (self == null)
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                translator.push(L, self.GetInstanceID());
                return 1;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return 0;
            }

        }

        /// <summary>
        /// Getter called with the GameObject as its only argument; it pushes the object's Transform
        /// component.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_transform(IntPtr L)
        {
            try
            {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(index))
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                GameObject self = translator.objects[index] as GameObject;
                if (self == null)
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                Transform c = self.GetComponent<Transform>();
                translator.push(L, c);
                return 1;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return 0;
            }
        }

        /// <summary>
        /// Pushes the resolved GameObject back unchanged. It serves both the "gameobject" and
        /// "gameObject" keys.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_gameObject(IntPtr L)
        {
            try
            {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(index))
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                GameObject self = translator.objects[index] as GameObject;
                if (self == null)
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                translator.push(L, self);
                return 1;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return 0;
            }
        }

        /// <summary>
        /// Pushes the Animation component, or null when the object has none.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_animation(IntPtr L)
        {
            try
            {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(index))
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                GameObject self = translator.objects[index] as GameObject;
                if (self == null)
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                Animation c = self.GetComponent<Animation>();
                translator.push(L, c);
                return 1;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return 0;
            }

        }

        /// <summary>
        /// Reads the GameObject's camera property and pushes the result. It serves both the
        /// "camera" and "Camera" keys.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_camera(IntPtr L)
        {
            try
            {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(index))
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                GameObject self = translator.objects[index] as GameObject;
                if (self == null)
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                Camera c = self.camera;
                translator.push(L, c);
                return 1;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return 0;
            }

        }

        /// <summary>
        /// Reads the GameObject's renderer property and pushes the result.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int get_renderer(IntPtr L)
        {
            try
            {
                int index = LuaDLL.luanet_rawnetobj(L, 1);
                ObjectTranslator translator = ObjectTranslator.FromState(L);
                if (!translator.objects.ContainsKey(index))
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                GameObject self = translator.objects[index] as GameObject;
                if (self == null)
                {
                    translator.throwError(L, "The GameObject is destroyed");
                    return 0;
                }
                Renderer c = self.renderer;
                translator.push(L, c);
                return 1;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return 0;
            }

        }

        /// <summary>
        /// Registers the method callbacks on the table at index -1. Each lua_setfield pops the
        /// function it stores.
        /// </summary>
        public static void DoIndexWrap(IntPtr L)
        {
            LuaDLL.lua_pushstdcallcfunction(L, GetComponent);
            LuaDLL.lua_setfield(L, -2, "GetComponent");
            LuaDLL.lua_pushstdcallcfunction(L, AddComponent);
            LuaDLL.lua_setfield(L, -2, "AddComponent");
            LuaDLL.lua_pushstdcallcfunction(L, SetActive);
            LuaDLL.lua_setfield(L, -2, "SetActive");
            LuaDLL.lua_pushstdcallcfunction(L, GetInstanceID);
            LuaDLL.lua_setfield(L, -2, "GetInstanceID");
        }

        /// <summary>
        /// Uses the same push-then-setfield pattern as DoIndexWrap, but on a table of property
        /// getters keyed by property name.
        /// </summary>
        public static void DoIndexFuncWrap(IntPtr L)
        {
            LuaDLL.lua_pushstdcallcfunction(L, get_transform);
            LuaDLL.lua_setfield(L, -2, "transform");
            LuaDLL.lua_pushstdcallcfunction(L, get_gameObject);
            // get_gameObject is pushed twice, so both the lowercase and camel-case spellings
            // resolve to the same callback.
            LuaDLL.lua_setfield(L, -2, "gameobject");
            LuaDLL.lua_pushstdcallcfunction(L, get_gameObject);
            LuaDLL.lua_setfield(L, -2, "gameObject");
            LuaDLL.lua_pushstdcallcfunction(L, get_animation);
            LuaDLL.lua_setfield(L, -2, "animation");
            LuaDLL.lua_pushstdcallcfunction(L, get_camera);
            LuaDLL.lua_setfield(L, -2, "camera");
            // get_camera is likewise registered under both "camera" and "Camera".
            LuaDLL.lua_pushstdcallcfunction(L, get_camera);
            LuaDLL.lua_setfield(L, -2, "Camera");
            LuaDLL.lua_pushstdcallcfunction(L, get_renderer);
            LuaDLL.lua_setfield(L, -2, "renderer");
        }

    }
}

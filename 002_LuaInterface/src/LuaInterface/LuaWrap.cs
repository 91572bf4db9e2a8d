/*
 * Maps a type to the routine that fills a Lua table with that type's hand-written functions. Three
 * static dictionaries cover plain members, property getters and property setters. Each Check
 * method builds the maps through Init on demand. When the exact Type has an entry, it runs that
 * entry against the table the caller has on top of the Lua stack.
 */
using System;
using System.Collections.Generic;

namespace LuaInterface
{
    public class LuaWrap
    {
        /// <summary>
        /// Receives the Lua state whose top slot holds the table to fill.
        /// </summary>
        public delegate void WrapDelegate(IntPtr L);

        public static Dictionary<Type, WrapDelegate> m_IndexWrapMap;
        public static Dictionary<Type, WrapDelegate> m_IndexFuncWrapMap;
        public static Dictionary<Type, WrapDelegate> m_NewIndexFuncWrapMap;

        /// <summary>
        /// Each map is built only while it is null, so after the first call Init costs three null
        /// tests.
        /// </summary>
        public static void Init()
        {
            if (m_IndexWrapMap == null)
            {
                m_IndexWrapMap = new Dictionary<Type, WrapDelegate>();

                m_IndexWrapMap[typeof(UnityEngine.GameObject)] = GameObjectWrapper.DoIndexWrap;
                m_IndexWrapMap[typeof(UnityEngine.Transform)] = TransformWrapper.DoIndexWrap;
                m_IndexWrapMap[typeof(Datapack)] = DatapackWrapper.DoIndexWrap;
                m_IndexWrapMap[typeof(ChildTable)] = ChildTableWrapper.DoIndexWrap;
                m_IndexWrapMap[typeof(LuaCallbackHelper)] = LuaCallbackHelperWrapper.DoIndexWrap;
                m_IndexWrapMap[typeof(UnityEngine.Animation)] = AnimationWrapper.DoIndexWrap;
                m_IndexWrapMap[typeof(UITexture)] = UITextureWrapper.DoIndexWrap;
            }

            if (m_IndexFuncWrapMap == null)
            {
                m_IndexFuncWrapMap = new Dictionary<Type, WrapDelegate>();
                m_IndexFuncWrapMap[typeof(UnityEngine.GameObject)] = GameObjectWrapper.DoIndexFuncWrap;
                m_IndexFuncWrapMap[typeof(UnityEngine.Transform)] = TransformWrapper.DoIndexFuncWrap;
            }

            if (m_NewIndexFuncWrapMap == null)
            {
                m_NewIndexFuncWrapMap = new Dictionary<Type, WrapDelegate>();
                m_NewIndexFuncWrapMap[typeof(UnityEngine.Transform)] = TransformWrapper.DoNewIndexFuncWrap;
                m_NewIndexFuncWrapMap[typeof(UILabel)] = UILabelWrapper.DoNewIndexFuncWrap;
                m_NewIndexFuncWrapMap[typeof(UITexture)] = UITextureWrapper.DoNewIndexFuncWrap;
            }
        }

        public static void CheckIndexWrap(IntPtr L, System.Type t)
        {
            Init();
            // Lookup is by exact Type, so a subclass of a registered type finds no entry. An
            // unregistered type leaves the table and the stack untouched.
            if(m_IndexWrapMap.ContainsKey(t))
            {
                m_IndexWrapMap[t](L);
            }
        }

        public static void CheckIndexFuncWrap(IntPtr L, System.Type t)
        {
            Init();
            if(m_IndexFuncWrapMap.ContainsKey(t))
            {
                m_IndexFuncWrapMap[t](L);
            }
        }

        public static void CheckNewIndexFuncWrap(IntPtr L, System.Type t)
        {
            Init();
            if(m_NewIndexFuncWrapMap.ContainsKey(t))
            {
                m_NewIndexFuncWrapMap[t](L);
            }
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): Object, the base of everything the engine owns.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        /// <summary>
        /// DontSave is 4 and HideAndDontSave 13 here, while Unity's values are 52 and 61, so stored
        /// flag numbers differ.
        /// </summary>
        DontSave = 4,
        NotEditable = 8,
        HideAndDontSave = 13
    }

    // Thrown, as by Unity, when a script reaches through an object that was destroyed.
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(Object o) : base("The object of type '" + o.GetType().Name + "' has been destroyed but you are still trying to access it.")
        {
        }
    }

    public partial class Object
    {
        static int s_NextId = 1;
        int m_InstanceId = s_NextId++;
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public override bool Equals(object other)
        {
            // A destroyed object's Equals(null) is false here, because null fails the type test;
            // in Unity it is true, matching ==.
            return other is Object && this == (Object)other;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        internal Object Copy()
        {
            Object o = (Object)MemberwiseClone();
            o.m_InstanceId = s_NextId++;
            return o;
        }

        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Engine.QueueDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                obj.DestroyNow();
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                // A child object marks its root here; Unity applies DontDestroyOnLoad only to root
                // GameObjects or their components and warns for others.
                go.transform.root.gameObject.m_DontDestroyOnLoad = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Clone(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_Components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            // An array of the type asked for, as Unity returns, so that callers may cast it.
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(result);
            return result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        }
    }
}

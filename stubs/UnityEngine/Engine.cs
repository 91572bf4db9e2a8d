// Stand-in for the Unity engine (UnityEngine): the player loop. The host example and the tests call
// Engine.RunFrames / Engine.RunUntil; everything the engine does per frame happens here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static partial class Engine
    {
        static List<GameObject> s_Objects = new List<GameObject>();
        static List<Coroutine> s_Coroutines = new List<Coroutine>();
        static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static Dictionary<string, MethodInfo> s_MethodCache = new Dictionary<string, MethodInfo>();
        static float s_FixedTime;

        // Real milliseconds slept per frame, so that sockets and HTTP on other threads make progress.
        public static int FrameSleepMs = 1;

        class InvokeEntry
        {
            public MonoBehaviour m_Owner;
            public string m_Method;
            public float m_Time;
            public float m_Repeat;
        }

        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                go.DestroyNow();
            }
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_NextFrame.Clear();
            s_FixedTime = 0f;
            Time.Reset();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Step();
            }
        }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done())
                {
                    return true;
                }
                Step();
            }
            return done();
        }

        static List<Action> s_NextFrame = new List<Action>();

        internal static void NextFrame(Action action)
        {
            s_NextFrame.Add(action);
        }

        public static void Step()
        {
            Time.Advance();
            List<Action> next = s_NextFrame;
            s_NextFrame = new List<Action>();
            foreach (Action a in next)
            {
                a();
            }
            CallStarts();
            // One FixedUpdate and physics step for each fixed step that has passed by this frame's time.
            while (s_FixedTime + Time.fixedDeltaTime <= Time.time)
            {
                s_FixedTime += Time.fixedDeltaTime;
                Time.InFixedStep = true;
                ForEachBehaviour("FixedUpdate");
                Physics.Simulate();
                Time.InFixedStep = false;
            }
            ForEachBehaviour("Update");
            RunInvokes();
            RunCoroutines(false);
            CallStarts();
            ForEachBehaviour("LateUpdate");
            Render();
            RunCoroutines(true);
            // Queued destroys run after rendering here, unlike Unity, which finishes destruction
            // after the Update loop but always before rendering.
            RunDestroyQueue();
            if (FrameSleepMs > 0)
            {
                Thread.Sleep(FrameSleepMs);
            }
        }

        // The cameras draw, lowest depth first. The enabled scripts on a camera's object get OnPreRender
        // and OnPostRender, then OnRenderImage in turn, each drawing from the texture the one before drew
        // to; the last one draws to the screen (null).
        static void Render()
        {
            List<Camera> cameras = new List<Camera>(Object.FindObjectsOfType<Camera>());
            cameras.RemoveAll(c => !c.enabled);
            cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
            foreach (Camera cam in cameras)
            {
                List<Behaviour> scripts = LiveBehaviours().FindAll(b => b.gameObject == cam.gameObject && b.m_Started);
                foreach (Behaviour b in scripts)
                {
                    Call(b, "OnPreRender");
                }
                foreach (Behaviour b in scripts)
                {
                    Call(b, "OnPostRender");
                }
                List<Behaviour> effects = scripts.FindAll(b => b.enabled && FindRenderImage(b.GetType()) != null);
                RenderTexture source = new RenderTexture(Screen.width, Screen.height, 24);
                for (int i = 0; i < effects.Count; i++)
                {
                    RenderTexture dest = i == effects.Count - 1 ? null : new RenderTexture(Screen.width, Screen.height, 24);
                    try
                    {
                        FindRenderImage(effects[i].GetType()).Invoke(effects[i], new object[] { source, dest });
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                    source = dest;
                }
            }
        }

        static MethodInfo FindRenderImage(Type type)
        {
            return type.GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
        }

        internal static List<GameObject> AllGameObjects()
        {
            return s_Objects.FindAll(go => !go.m_Destroyed);
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            s_Objects.Remove(go);
        }

        // The enabled scripts of the active objects, and the engine's own behaviours that run on the frame
        // clock (Animation, NavMeshAgent).
        static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && !b.m_Destroyed && b.enabled && b.m_Awoken)
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        static void CallStarts()
        {
            foreach (Behaviour b in LiveBehaviours())
            {
                if (!b.m_Started && !b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.m_Started = true;
                    object r = Call(b, "Start");
                    if (r is IEnumerator)
                    {
                        StartCoroutine((MonoBehaviour)b, (IEnumerator)r, "Start");
                    }
                }
            }
        }

        static void ForEachBehaviour(string message)
        {
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.m_Started && !b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy)
                {
                    Call(b, message);
                }
            }
        }

        // Set while an asset (a prefab read by Resources or an AssetBundle) is built: its objects stay out of
        // the scene and get no messages until they are instantiated.
        internal static bool CreatingAsset;

        internal static void ComponentAdded(Component c)
        {
            if (!c.gameObject.m_IsAsset && c.gameObject.activeInHierarchy)
            {
                Wake(c);
            }
        }

        static void Wake(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !c.m_Destroyed)
            {
                Call(c, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go.m_Destroyed || (active && !go.activeInHierarchy) || (!active && !go.m_ActiveSelf && go.activeInHierarchy))
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (active)
                {
                    Wake(c);
                }
                else if (c is Behaviour && ((Behaviour)c).enabled && c.m_Awoken)
                {
                    Call(c, "OnDisable");
                    if (c is MonoBehaviour)
                    {
                        StopCoroutines((MonoBehaviour)c, co => true);
                    }
                }
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.m_ActiveSelf)
                {
                    ActiveChanged(child.gameObject, active);
                }
            }
        }

        internal static void ComponentDestroyed(Component c, bool wasActive)
        {
            if (c.m_Destroyed)
            {
                return;
            }
            if (wasActive && c.m_Awoken && c is Behaviour && ((Behaviour)c).enabled)
            {
                Call(c, "OnDisable");
            }
            if (c.m_Awoken)
            {
                Call(c, "OnDestroy");
            }
            if (c is MonoBehaviour)
            {
                StopCoroutines((MonoBehaviour)c, co => true);
                CancelInvoke((MonoBehaviour)c, null);
            }
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void RunDestroyQueue()
        {
            foreach (KeyValuePair<Object, float> e in s_DestroyQueue.ToArray())
            {
                if (e.Value <= Time.time)
                {
                    s_DestroyQueue.Remove(e);
                    if (e.Key)
                    {
                        e.Key.DestroyNow();
                    }
                }
            }
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (!s_MethodCache.TryGetValue(key, out m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition)
                        {
                            m = mi;
                            break;
                        }
                    }
                }
                s_MethodCache[key] = m;
            }
            return m;
        }

        internal static object Invoke(Component c, string name, object arg, out bool found)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            found = m != null;
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static object Call(Component c, string name)
        {
            bool found;
            return Invoke(c, name, null, out found);
        }

        internal static bool Send(GameObject go, string name, object arg)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_Destroyed)
                {
                    bool found;
                    object r = Invoke(c, name, arg, out found);
                    if (r is IEnumerator)
                    {
                        StartCoroutine((MonoBehaviour)c, (IEnumerator)r, name);
                    }
                    received |= found;
                }
            }
            return received;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName = null)
        {
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            if (routine == null)
            {
                co.m_Done = true;
                return co;
            }
            s_Coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Owner == (object)owner && match(co))
                {
                    co.m_Done = true;
                    s_Coroutines.Remove(co);
                }
            }
        }

        static void Resume(Coroutine co)
        {
            co.m_LastFrame = Time.frameCount;
            co.m_Waiting = null;
            bool more;
            try
            {
                more = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || co.m_Done)
            {
                co.m_Done = true;
                s_Coroutines.Remove(co);
                return;
            }
            object y = co.m_Routine.Current;
            if (y is IEnumerator)
            {
                y = StartCoroutine(co.m_Owner, (IEnumerator)y);
            }
            if (y is WaitForSeconds)
            {
                co.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
            }
            co.m_Waiting = y;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.m_Waiting;
            if (w is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || co.m_LastFrame == Time.frameCount)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= co.m_WaitUntil;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).m_Done;
            }
            if (w is WWW)
            {
                return ((WWW)w).isDone;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || !s_Coroutines.Contains(co))
                {
                    continue;
                }
                if (!co.m_Owner || !co.m_Owner.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (Ready(co, endOfFrame))
                {
                    Resume(co);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { m_Owner = owner, m_Method = method, m_Time = Time.time + time, m_Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => e.m_Owner == (object)owner && (method == null || e.m_Method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e) || e.m_Time > Time.time)
                {
                    continue;
                }
                if (!e.m_Owner)
                {
                    s_Invokes.Remove(e);
                    continue;
                }
                if (e.m_Repeat >= 0f)
                {
                    e.m_Time += Math.Max(e.m_Repeat, Time.deltaTime);
                }
                else
                {
                    s_Invokes.Remove(e);
                }
                bool found;
                Invoke(e.m_Owner, e.m_Method, null, out found);
                if (!found)
                {
                    Debug.LogError("Trying to Invoke method: " + e.m_Owner.GetType().Name + "." + e.m_Method + " couldn't be called.");
                }
            }
        }

        // Instantiate: copies the object; for a GameObject the whole hierarchy, with references inside it
        // pointed at the copies.
        internal static Object Clone(Object original)
        {
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                // A material gets a property table of its own, not the one of its template.
                Object copy = original is Material ? new Material((Material)original) : original.Copy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject src = go != null ? go : comp.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CopyTree(src, null, map);
            clone.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            if (clone.activeInHierarchy)
            {
                WakeTree(clone);
            }
            return go != null ? (Object)clone : map[comp];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.transform.SetParent(parent, false);
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform)
            {
                CopyTree(child.gameObject, dst.transform, map);
            }
            return dst;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                // Every instance field is copied here, private and non-serialized ones too, and
                // arrays or lists end up shared with the original, unlike Unity's Instantiate,
                // which copies only serialized fields and gives the clone arrays and lists of its
                // own.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(from);
                    Object o = v as Object;
                    if (o != null && map.ContainsKey(o))
                    {
                        v = map[o];
                    }
                    f.SetValue(to, v);
                }
            }
        }

        static void WakeTree(GameObject go)
        {
            if (!go.m_ActiveSelf)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                Wake(c);
            }
            foreach (Transform child in go.transform)
            {
                WakeTree(child.gameObject);
            }
        }
    }
}

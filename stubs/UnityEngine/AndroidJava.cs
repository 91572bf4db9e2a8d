// Stand-in for the Android device bridge (AndroidJavaClass/AndroidJavaObject): every call is recorded in
// AndroidJavaObject.Calls and logged, and answers what AndroidJavaObject.Answers holds for the method (set
// by a run, empty by default), else the default value. The activity's LoadFromAssets(path) reads the file
// from the folder AndroidJavaObject.AssetsPath (the app's packaged assets).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaCall
    {
        public string ClassName;
        public string Method;
        public object[] Args;

        public override string ToString()
        {
            return ClassName + "." + Method + "(" + string.Join(", ", Array.ConvertAll(Args, a => a == null ? "null" : a.ToString())) + ")";
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        public static List<AndroidJavaCall> Calls = new List<AndroidJavaCall>();
        public static Dictionary<string, object> Answers = new Dictionary<string, object>();
        public static string AssetsPath = Path.Combine(Path.GetTempPath(), "unity-assets");

        protected string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            Record("<init>", args);
        }

        protected void Record(string method, object[] args)
        {
            AndroidJavaCall call = new AndroidJavaCall { ClassName = m_ClassName, Method = method, Args = args ?? new object[0] };
            lock (Calls)
            {
                Calls.Add(call);
            }
            Debug.Log("AndroidJava " + call);
        }

        protected T Answer<T>(string method, object[] args)
        {
            object answer;
            if (Answers.TryGetValue(method, out answer))
            {
                return (T)answer;
            }
            if (method == "LoadFromAssets" && typeof(T) == typeof(byte[]))
            {
                string path = Path.Combine(AssetsPath, (string)args[0]);
                return File.Exists(path) ? (T)(object)File.ReadAllBytes(path) : default(T);
            }
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(m_ClassName + "." + method);
            }
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            return Answer<T>(methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Record(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            return Answer<T>(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            Record("get " + fieldName, null);
            return Answer<T>(fieldName, null);
        }

        public IntPtr GetRawObject()
        {
            // Always gives IntPtr.Zero in this stub, while Unity gives the JNI reference of the
            // Java object.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Releases nothing in this stub, while Unity frees the Java reference here.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// Records an "&lt;init&gt;" call, although Unity's AndroidJavaClass only looks the class
        /// up and builds no Java object.
        /// </summary>
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

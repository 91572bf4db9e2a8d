// Stand-in for the Unity engine (UnityEngine): Application, whose platform and paths are settings that the
// host or a test sets.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback s_Handler;

        /// <summary>
        /// These are plain settable fields with fixed starting values, while Unity's are read-only
        /// properties that report the running player.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static bool isEditor;
        public static bool isPlaying = true;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static string temporaryCachePath = Path.Combine(Path.GetTempPath(), "unity-cache");
        public static string streamingAssetsPath = Path.Combine(Path.GetTempPath(), "unity-streaming");

        /// <summary>
        /// Only logs in this stub, while Unity closes the running player.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            s_Handler = handler;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (s_Handler != null)
            {
                s_Handler(condition, stackTrace, type);
            }
        }
    }

    public static partial class SystemInfo
    {
        public static bool supportsImageEffects = true;
        /// <summary>
        /// A fixed id, while Unity gives each device its own id.
        /// </summary>
        public static string deviceUniqueIdentifier = "0123456789abcdef";
    }

    // Looks types up by name in a named assembly, as firstpass reaches Assembly-CSharp.
    public static class Types
    {
        public static Type GetType(string typeName, string assemblyName)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.GetName().Name == assemblyName)
                {
                    return a.GetType(typeName);
                }
            }
            try
            {
                return System.Reflection.Assembly.Load(assemblyName).GetType(typeName);
            }
            catch (IOException)
            {
                return null;
            }
        }

        internal static Type FindType(string typeName)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(typeName);
                if (t != null)
                {
                    return t;
                }
            }
            // Unity finds its own types by their short name ("Animation").
            return typeName.StartsWith("UnityEngine.") ? null : typeof(Types).Assembly.GetType("UnityEngine." + typeName);
        }
    }
}

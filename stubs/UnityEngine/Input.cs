// Stand-in for the Unity engine (UnityEngine): Input, Screen and the device settings, as state that the host
// or a test sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1
    }

    public enum KeyCode
    {
        Escape = 27,
        F5 = 286
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum LocationServiceStatus
    {
        Stopped = 0,
        Initializing = 1,
        Running = 2,
        Failed = 3
    }

    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
    }

    public class LocationService
    {
        public bool isEnabledByUser { get; set; } = true;
        public LocationServiceStatus status { get; set; }
        public LocationInfo lastData { get; set; }

        public void Start()
        {
            // Goes straight to Running, or Failed when isEnabledByUser is false; Unity passes
            // through Initializing first.
            status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
        }

        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters)
        {
            Start();
        }

        public void Stop()
        {
            status = LocationServiceStatus.Stopped;
        }
    }

    public static class Input
    {
        public static List<Touch> Touches = new List<Touch>();
        public static HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static bool[] MouseButtons = new bool[3];
        public static bool[] MouseButtonsDown = new bool[3];
        public static Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        public static LocationService location { get; } = new LocationService();
        public static int touchCount { get { return Touches.Count; } }
        public static Touch[] touches { get { return Touches.ToArray(); } }

        public static Touch GetTouch(int index)
        {
            return Touches[index];
        }

        /// <summary>
        /// Stays true while the key is in KeysDown; Unity's GetKeyDown is true only in the frame of
        /// the press.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return KeysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return MouseButtons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return MouseButtonsDown[button];
        }

        public static float GetAxis(string axisName)
        {
            float v;
            // A missing axis gives 0 here; Unity throws for an axis that is not set up.
            return Axes.TryGetValue(axisName, out v) ? v : 0f;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class Random
    {
        static System.Random s_Random = new System.Random();

        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max never comes back, unlike Unity, whose float Range
            // includes max.
            return min + (float)s_Random.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : s_Random.Next(min, max);
        }
    }

    public enum UserAuthorization
    {
        WebCam = 1,
        Microphone = 2
    }

    public static partial class Application
    {
        public static HashSet<UserAuthorization> Authorized = new HashSet<UserAuthorization> { UserAuthorization.Microphone, UserAuthorization.WebCam };

        public static bool HasUserAuthorization(UserAuthorization mode)
        {
            return Authorized.Contains(mode);
        }

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            return new AsyncOperation();
        }
    }
}

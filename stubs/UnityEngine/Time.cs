// Stand-in for the Unity engine (UnityEngine): Time, advanced by Engine.Step once a frame.
namespace UnityEngine
{
    public static partial class Time
    {
        static float s_Time;
        static float s_Unscaled;

        // The length of one frame; the host or a test may set it.
        public static float frameDeltaTime = 1f / 30f;

        public static float time { get { return s_Time; } }
        // Set by the engine while FixedUpdate runs, where deltaTime is the fixed step, as in Unity.
        internal static bool InFixedStep;

        public static float deltaTime { get { return InFixedStep ? fixedDeltaTime : frameDeltaTime * timeScale; } }
        public static float unscaledDeltaTime { get { return frameDeltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return s_Unscaled; } }
        public static int frameCount { get; private set; }
        public static int renderedFrameCount { get { return frameCount; } }

        internal static void Advance()
        {
            frameCount++;
            s_Time += deltaTime;
            s_Unscaled += frameDeltaTime;
        }

        internal static void Reset()
        {
            s_Time = 0f;
            s_Unscaled = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}

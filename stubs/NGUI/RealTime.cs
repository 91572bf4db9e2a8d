// Small replacement for the NGUI plug-in: RealTime, the clock that ignores Time.timeScale, written from the
// project's callers.
using UnityEngine;

public static class RealTime
{
    public static float time { get { return Time.realtimeSinceStartup; } }
    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

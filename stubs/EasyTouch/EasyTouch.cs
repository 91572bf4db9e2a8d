// Small replacement for the EasyTouch plug-in: EasyTouch, written from the project's callers. The real
// plug-in turns the touch screen into gesture events; here the host or a test raises them with the
// Raise methods.
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
    // Project addition: one handler type for every event, so that LuaCallbackHelper can reach any event
    // field by its name.
    public delegate void EasyTouchHandler(Gesture gesture);

    public static event EasyTouchHandler On_TouchStart;
    public static event EasyTouchHandler On_TouchDown;
    public static event EasyTouchHandler On_TouchUp;
    public static event EasyTouchHandler On_SimpleTap;

    static EasyTouch s_Instance;

    // The EasyTouch object of the scene, made when there is none.
    public static EasyTouch instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new GameObject("EasyTouch").AddComponent<EasyTouch>();
            }
            return s_Instance;
        }
    }

    void Awake()
    {
        s_Instance = this;
    }

    // Project addition: drops every handler of every event.
    public static void ClearEasyTouchHandler()
    {
        On_TouchStart = null;
        On_TouchDown = null;
        On_TouchUp = null;
        On_SimpleTap = null;
    }

    public static void RaiseTouchStart(Gesture gesture) { if (On_TouchStart != null) On_TouchStart(gesture); }
    public static void RaiseTouchDown(Gesture gesture) { if (On_TouchDown != null) On_TouchDown(gesture); }
    public static void RaiseTouchUp(Gesture gesture) { if (On_TouchUp != null) On_TouchUp(gesture); }
    public static void RaiseSimpleTap(Gesture gesture) { if (On_SimpleTap != null) On_SimpleTap(gesture); }
}

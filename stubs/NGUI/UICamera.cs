// Small replacement for the NGUI plug-in: UICamera, the camera that sends touch events to the UI, written
// from the project's callers. The host or a test raises a UI event with UICamera.Notify.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    // The camera that sent the current event.
    public static Camera currentCamera;

    // Project addition: set when an event went to a UI object this frame, so that the scene's own touch
    // handling leaves that touch alone.
    public static bool mHasNotifyThisFrame;

    void Update()
    {
        if (camera != null)
        {
            currentCamera = camera;
        }
    }

    void LateUpdate()
    {
        mHasNotifyThisFrame = false;
    }

    // Sends the event message (OnClick, OnPress, OnDrag...) to the object, as NGUI does for a touch on it.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (NGUITools.GetActive(go))
        {
            mHasNotifyThisFrame = true;
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }
}

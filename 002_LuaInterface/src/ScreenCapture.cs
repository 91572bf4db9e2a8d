/*
 * Captures the screen into a texture and passes it, together with an index, to the Lua function
 * screencapture.OnScreenCapture. Capture adds a new instance of this component to a persistent
 * object named ScreenCapture; its Start coroutine waits for the frame to finish, reads the pixels
 * and then removes the component.
 */
using UnityEngine;
using System.Collections;

public class ScreenCapture : MonoBehaviour
{
    public int m_Idx = -1;
    // Use this for initialization
    IEnumerator Start()
    {
        // ReadPixels needs the finished frame, so the read waits for the end of the frame.
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        // Full screen size, RGB without alpha and without mipmaps; the texture is handed to Lua
        // and not destroyed in this class.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        try
        {
            if (LuaProxy.HasInstance())
            {
                LuaProxy luaProxy = LuaProxy.GetInstance();
                luaProxy.Require("screencapture");
                luaProxy.CallFunction("screencapture.OnScreenCapture", m_Idx, tex);
            }
        }
        catch (System.Exception e)
        {
            // Lua errors are logged so the component is still removed afterwards.
            Debug.LogException(e);
        }

        Destroy(this);
    }

    static public void Capture(int idx)
    {
        GameObject gObj = GameObject.Find("ScreenCapture");
        if (gObj == null)
        {
            gObj = new GameObject("ScreenCapture");
            DontDestroyOnLoad(gObj);
        }

        // Each call adds its own component, so several captures can wait on one object, each with
        // its own index.
        ScreenCapture sc = gObj.AddComponent<ScreenCapture>();
        sc.m_Idx = idx;
    }
}

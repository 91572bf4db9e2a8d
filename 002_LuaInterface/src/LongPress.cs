using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Long press on a UI object. NGUI's OnPress starts the timer; once the press has been held for
/// m_PressTime seconds, Lua gets libs.listener.CallLongPress(go, true), and on the release after it
/// CallLongPress(go, false). A press released earlier, or cut short by a drag, reports nothing.
/// Lua keeps its handlers by the object's instance ID, so every object with a LongPress is kept in
/// m_ID2Obj until CheckValidate finds it destroyed and tells Lua to drop that ID.
/// </summary>
public class LongPress : MonoBehaviour
{
    public static Dictionary<int, WeakReference> m_ID2Obj = new Dictionary<int, WeakReference>();

    // 长按时间(秒)
    public float m_PressTime = 0.8f;

    private bool m_Pressed = false;
    private bool m_LongPressed = false;
    private float m_PressStart = 0f;

    /// <summary>
    /// Drops the objects that are gone and tells Lua each ID it can forget. Run with the full GC.
    /// </summary>
    public static void CheckValidate()
    {
        List<int> ids = new List<int>();
        foreach (var kv in m_ID2Obj)
        {
            object obj = kv.Value.Target;
            if (obj == null || CLib.IsDestroyObject(obj))
            {
                ids.Add(kv.Key);
            }
        }

        LuaProxy lua = null;
        if (ids.Count > 0 && LuaProxy.HasInstance())
        {
            lua = LuaProxy.GetInstance();
            lua.Require("libs.listener");
        }

        for (int i = 0; i < ids.Count; i++)
        {
            m_ID2Obj.Remove(ids[i]);
            if (lua != null)
            {
                lua.CallFunction1("libs.listener.RemoveLongPressById", ids[i]);
            }
        }
    }

    /// <summary>
    /// Forgets every object; Lua's handlers go with its VM.
    /// </summary>
    public static void ClearObjList()
    {
        m_ID2Obj.Clear();
    }

    void Awake()
    {
        int id = gameObject.GetInstanceID();
        if (!m_ID2Obj.ContainsKey(id))
        {
            m_ID2Obj[id] = new WeakReference(gameObject);
        }
    }

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            m_Pressed = true;
            m_LongPressed = false;
            m_PressStart = Time.realtimeSinceStartup;
        }
        else
        {
            m_Pressed = false;
            if (m_LongPressed)
            {
                m_LongPressed = false;
                CallLua(false);
            }
        }
    }

    void OnDrag(Vector2 delta)
    {
        // A drag before the long press fires is a drag, not a press.
        if (!m_LongPressed)
        {
            m_Pressed = false;
        }
    }

    void OnDisable()
    {
        m_Pressed = false;
        m_LongPressed = false;
    }

    void Update()
    {
        if (m_Pressed && !m_LongPressed && Time.realtimeSinceStartup - m_PressStart >= m_PressTime)
        {
            m_LongPressed = true;
            CallLua(true);
        }
    }

    private void CallLua(bool bPressed)
    {
        if (!LuaProxy.HasInstance())
        {
            return;
        }
        LuaProxy lua = LuaProxy.GetInstance();
        lua.Require("libs.listener");
        lua.CallFunction2("libs.listener.CallLongPress", gameObject, bPressed);
    }
}

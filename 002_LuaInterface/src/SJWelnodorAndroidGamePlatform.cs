/*
 * Queues platform callbacks and replays them into the Lua module gameplatform from Update. Every
 * callback method only appends an event name and its result string to m_Event and m_Param under
 * m_Locker. Update counts frames since focus was last gained, or since launch, and with 30 or more
 * counted and events waiting it copies and clears both lists, runs Require once, then calls
 * gameplatform plus each event name with the string at the same index, in arrival order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SJWelnodorAndroidGamePlatform : MonoBehaviour
{
    /// <summary>
    /// At -1 the count is stopped by a pause; from 0 up it grows by one each Update.
    /// </summary>
    int m_FocuseFrame;
    List<string> m_Event = new List<string>();
    List<string> m_Param = new List<string>();
    System.Object m_Locker = new System.Object();

    public void PlatformOnLogin(string sResult)
    {
        lock (m_Locker)
        {
            m_Event.Add("OnLogin");
            m_Param.Add(sResult);
        }
    }

    public void PlatformOnInitSDK(string sResult)
    {
        lock (m_Locker)
        {
            m_Event.Add("OnInitSDK");
            m_Param.Add(sResult);
        }
    }

    public void PlatformOnLogout(string sResult)
    {
        lock (m_Locker)
        {
            m_Event.Add("OnLogout");
            m_Param.Add(sResult);
        }
    }

    public void PlatformOnSwitchAccount(string sResult)
    {
        lock (m_Locker)
        {
            m_Event.Add("OnSwitchAccount");
            m_Param.Add(sResult);
        }
    }

    public void PlatformOnGotoMyPlatformCenter()
    {
        lock (m_Locker)
        {
            m_Event.Add("OnGotoMyPlatformCenter");
            m_Param.Add(string.Empty);
        }
    }

    public void OnApplicationPause(bool bPause)
    {
        if (bPause)
            m_FocuseFrame = -1;
    }

    public void OnApplicationFocus(bool bFocus)
    {
        if (bFocus)
            m_FocuseFrame = 0;
    }

    void Update()
    {
        if (m_FocuseFrame >= 0)
            ++m_FocuseFrame;

        lock (m_Locker)
        {
            // Example: focus gained sets 0; Updates raise it to 1, 2 and so on, and the first
            // Update where it reaches 30 sends the queue.
            if (m_FocuseFrame >= 30 && m_Event.Count > 0)
            {
                // Without a script instance, the batch stays queued until there is one.
                if (!LuaProxy.HasInstance()) return;
                List<string> evnt = new List<string>(m_Event);
                List<string> param = new List<string>(m_Param);
                m_Event.Clear();
                m_Param.Clear();
                LuaProxy luaProxy = LuaProxy.GetInstance();
                if (luaProxy != null)
                {
                    luaProxy.Require("gameplatform");
                    for (int i = 0; i < evnt.Count; ++i)
                    {
                        string ev = evnt[i];
                        // Called with the lock held; a callback arriving meanwhile waits and lands
                        // in the emptied lists for a later frame.
                        luaProxy.CallFunction("gameplatform." + ev, param[i]);
                    }
                }
            }
        }
    }
}

/*
 * Buffers platform callbacks as pairs of an event name and its result, then replays them into Lua
 * from Update. Each PlatformOn* method appends to the queue under m_Locker, and the pause and
 * focus hooks reset a frame counter. Update drains the queue only when that counter reaches 30 and
 * a LuaProxy exists, calling gameplatform.<event> with its result for each entry in arrival order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SJGioneeAndroidGamePlatform : MonoBehaviour
{

    /// <summary>
    /// -1 while paused stops the count; the int default of 0 makes counting begin on the first
    /// Update.
    /// </summary>
    private int m_FocuseFrame;

    private List<string> m_Event = new List<string>();
    /// <summary>
    /// Parallel to m_Event: entry i is the argument for event i, so each enqueue adds to both lists
    /// under the lock.
    /// </summary>
    private List<string> m_Param = new List<string>();
    private object m_Locker = new object();


    public void PlatformOnLogin(string sResult)
    {   
        lock(m_Locker){
            m_Event.Add("OnLogin");
            m_Param.Add(sResult);
        }
    }

    public void PlatformOnInitSDK(string sResult)
    {
        lock(m_Locker){
            m_Event.Add("OnInitSDK");
            m_Param.Add(sResult);
        }
    }

    public void PlatformOnLogout(string sResult)
    {   
        lock(m_Locker){
            m_Event.Add("OnLogout");
            m_Param.Add(sResult);
        }
    }

    public void PlatformOnSwitchAccount(string sResult)
    {   
        lock(m_Locker){
            m_Event.Add("OnSwitchAccount");
            m_Param.Add(sResult);
        }
    }

    public void PlatformOnGotoMyPlatformCenter()
    {
        lock(m_Locker){
            m_Event.Add("OnGotoMyPlatformCenter");
            // An empty string keeps m_Param aligned with m_Event for this event, which has no
            // result.
            m_Param.Add(String.Empty);
        }
    }

    //重要:游戏从后台回来的信号  
    public void OnApplicationPause(bool bPause){
        if(bPause){
            m_FocuseFrame = -1;
        }
    }

    //重要:游戏从后台回来的信号 (ios上专用)
    public void OnApplicationFocus(bool bFocus){
        if(bFocus){
            m_FocuseFrame = 0;
        }
    }

    private void Update()
    {
        //强制平台认为 焦点状态维持了30帧 (必须加这代码!!!)
        if(m_FocuseFrame >= 0){
            ++m_FocuseFrame;
        }

        //检查sdk返回的相关信息
        lock(m_Locker){
            if(m_FocuseFrame >= 30 && m_Event.Count > 0){
                // Without a LuaProxy the batch stays queued until there is one.
                if ( LuaProxy.HasInstance() == false ){
                    return;
                }
                List<string> events = new List<string>(m_Event);                
                List<string> param = new List<string>(m_Param);
                m_Event.Clear();
                m_Param.Clear();

                LuaProxy luaProxy = LuaProxy.GetInstance ();
                if (luaProxy != null) {
                    luaProxy.Require("gameplatform");
                    for(int i = 0; i < events.Count; i++){
                        string EventName = events[i];
                        // This runs inside the lock, so any enqueue made meanwhile waits until
                        // every Lua call returns.
                        luaProxy.CallFunction("gameplatform." + EventName, new object[]{param[i]} );
                    }
                }
            }
        }
    }
}

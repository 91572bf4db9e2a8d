/*
 * Holds platform callback results until the game has been focused for 30 frames and a LuaProxy
 * exists, then feeds them to Lua. Five PlatformOn* methods push onto two parallel lists under
 * m_Locker, and the pause and focus hooks set m_FocuseFrame. Update increments that counter,
 * snapshots and clears the lists, and calls gameplatform.<event> with the matching string for each
 * queued entry in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//爱奇艺平台的GamePlatform
public class SJIQIYIAndroidGamePlatform : MonoBehaviour {

    private int m_FocuseFrame;

    /// <summary>
    /// Event names, each matching a function in the Lua gameplatform module; duplicates are kept
    /// and each one is dispatched.
    /// </summary>
    private List<string> m_Event = new List<string>();
    private List<string> m_Param = new List<string>();
    private object m_Locker = new object();

    //正式是打包重要: 覆盖方法
    public void PlatformOnLogin(string sResult)
    {   
        lock(m_Locker){
            m_Event.Add("OnLogin");
            m_Param.Add(sResult);
        }
    }

    //正式是打包重要: 覆盖方法
    public void PlatformOnInitSDK(string sResult)
    {
        lock(m_Locker){
            m_Event.Add("OnInitSDK");
            m_Param.Add(sResult);
        }
    }

    //正式是打包重要: 覆盖方法
    public void PlatformOnLogout(string sResult)
    {   
        lock(m_Locker){
            m_Event.Add("OnLogout");
            m_Param.Add(sResult);
        }
    }

    //正式是打包重要: 覆盖方法
    public void PlatformOnSwitchAccount(string sResult)
    {   
        lock(m_Locker){
            m_Event.Add("OnSwitchAccount");
            m_Param.Add(sResult);
        }
    }

    //正式是打包重要: 覆盖方法
    public void PlatformOnGotoMyPlatformCenter()
    {
        lock(m_Locker){
            m_Event.Add("OnGotoMyPlatformCenter");
            // This event has no result, so an empty string is queued to keep both lists the same
            // length.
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
                // Returns with the lock released and the batch still queued.
                if ( LuaProxy.HasInstance() == false ){
                    return;
                }
                List<string> events = new List<string>(m_Event);                
                List<string> param = new List<string>(m_Param);
                m_Event.Clear();
                m_Param.Clear();

                LuaProxy luaProxy = LuaProxy.GetInstance ();
                if (luaProxy != null) {
                    // Require runs once per drained batch, before any of its calls.
                    luaProxy.Require("gameplatform");
                    for(int i = 0; i < events.Count; i++){
                        string EventName = events[i];
                        // The call still runs inside the lock, so a callback arriving meanwhile
                        // waits until the whole batch has been handed to Lua.
                        luaProxy.CallFunction("gameplatform." + EventName, new object[]{param[i]} );
                    }
                }
            }
        }
    }
}

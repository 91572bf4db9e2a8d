/*
 * Queues the results of platform callbacks and hands them to Lua later, from Update. Each of the
 * five PlatformOn* methods records an event name and its string argument in two index-aligned
 * lists under one lock. OnApplicationPause and OnApplicationFocus drive m_FocuseFrame, and Update
 * flushes the whole queue to gameplatform.OnLogin, OnLogout and the rest only after 30 counted
 * frames with focus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//果盘平台的GamePlatform
public class SJGuoPanAndroidGamePlatform : MonoBehaviour {

    /// <summary>
    /// -1 means paused and frozen; from 0 the value climbs by one per Update, and the int default
    /// lets a fresh instance start counting without a focus event.
    /// </summary>
    private int m_FocuseFrame;

    private List<string> m_Event = new List<string>();
    private List<string> m_Param = new List<string>();
    /// <summary>
    /// Guards both lists together, since a name and its argument must land at the same index.
    /// </summary>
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
            m_Param.Add(String.Empty);
        }
    }

    //重要:游戏从后台回来的信号  
    public void OnApplicationPause(bool bPause){
        if(bPause){
            // Setting -1 rather than 0 keeps Update from counting, so nothing is dispatched until
            // OnApplicationFocus(true) resets it.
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
                // The queues are not cleared yet, so without a LuaProxy this batch stays queued.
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
                        luaProxy.CallFunction("gameplatform." + EventName, new object[]{param[i]} );
                    }
                }
            }
        }
    }
}

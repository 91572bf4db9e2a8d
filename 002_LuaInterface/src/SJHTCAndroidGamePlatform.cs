/*
 * Defers platform callbacks until the game has held focus for 30 frames, then forwards them to the
 * Lua gameplatform module. Callbacks append a name to m_Event and its result to m_Param under
 * m_Locker, and the pause and focus hooks set m_FocuseFrame to -1 or 0. Update counts frames and,
 * at 30 or more with a LuaProxy present, copies, clears and replays the queue in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//HTC平台的GamePlatform
public class SJHTCAndroidGamePlatform : MonoBehaviour {

    private int m_FocuseFrame;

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
            // String.Empty fills the argument slot so that m_Param[i] still matches m_Event[i].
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
                // Returning before the clear leaves the events queued for a later frame.
                if ( LuaProxy.HasInstance() == false ){
                    return;
                }
                // Copying before the clear lets the shared lists restart empty while the loop
                // walks the snapshot.
                List<string> events = new List<string>(m_Event);                
                List<string> param = new List<string>(m_Param);
                m_Event.Clear();
                m_Param.Clear();

                LuaProxy luaProxy = LuaProxy.GetInstance ();
                if (luaProxy != null) {
                    luaProxy.Require("gameplatform");
                    for(int i = 0; i < events.Count; i++){
                        string EventName = events[i];
                        // Each call gets a one-element array holding the queued result, e.g.
                        // OnLogin receives the sResult that was passed to PlatformOnLogin.
                        luaProxy.CallFunction("gameplatform." + EventName, new object[]{param[i]} );
                    }
                }
            }
        }
    }
}

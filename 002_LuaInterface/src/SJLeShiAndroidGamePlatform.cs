/*
 * Turns platform callbacks into deferred Lua calls. Each PlatformOn* method stores an event name
 * and its result string side by side under a lock, and Update later replays them through LuaProxy
 * as gameplatform.<event>(result). Delivery waits for a LuaProxy instance to exist and for
 * m_FocuseFrame to reach 30; OnApplicationPause(true) freezes that counter at -1 and
 * OnApplicationFocus(true) restarts it at 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//乐视平台的GamePlatform
public class SJLeShiAndroidGamePlatform : MonoBehaviour {

    private int m_FocuseFrame;

    /// <summary>
    /// Queued event names in arrival order; entry i pairs with m_Param[i].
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
            // Restarting the count makes dispatch resume 30 Updates after focus returns; a focus
            // value of false changes nothing.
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
            // Events queued during a pause do not go out while the counter is -1; they all leave
            // together on the 30th Update after focus returns.
            if(m_FocuseFrame >= 30 && m_Event.Count > 0){
                // Without a LuaProxy the events stay queued until there is one.
                if ( LuaProxy.HasInstance() == false ){
                    return;
                }
                // The snapshot keeps the loop independent of the lists it is about to clear.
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

/*
 * Queues platform callbacks for login, SDK init, logout, account switch and platform center, then
 * replays them in arrival order to gameplatform.<event> in Lua. The PlatformOn methods append to
 * two parallel lists under m_Locker. Update drains both lists after 30 focused frames, when a
 * LuaProxy exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SJDownjoyAndroidGamePlatform : MonoBehaviour {
	/// <summary>
	/// -1 during a pause halts the count until focus resets it to 0. Queued events are then
	/// delivered on the 30th Update after refocus or startup.
	/// </summary>
	int m_FocuseFrame = 0;
	
	List<String> m_Event = new List<String>();
	List<String> m_Param = new List<String>();
	System.Object m_Locker = new System.Object();
	
	public void PlatformOnLogin(String sResult)
	{
		lock(m_Locker)
		{
			m_Event.Add("OnLogin");
			m_Param.Add(sResult);
		}   
	}
	
	public void PlatformOnInitSDK(String sResult)
	{
		lock(m_Locker)
		{
			m_Event.Add("OnInitSDK");
			m_Param.Add(sResult);
		}     
	}
	
	public void PlatformOnLogout(String sResult)
	{
		lock(m_Locker)
		{
			m_Event.Add("OnLogout");
			m_Param.Add(sResult);
		}   
	}
	
	public void PlatformOnSwitchAccount(String sResult)
	{
		lock(m_Locker)
		{
			m_Event.Add("OnSwitchAccount");
			m_Param.Add(sResult);
		}      
	}
	
	public void PlatformOnGotoMyPlatformCenter()
	{
		lock(m_Locker)
		{
			m_Event.Add("OnGotoMyPlatformCenter");
			m_Param.Add(String.Empty);
		}   
	}
	
	public void OnApplicationPause(bool bPause)
	{
		if(bPause) m_FocuseFrame = -1;
	}
	
	public void OnApplicationFocus(bool bFocus)
	{
		if(bFocus) m_FocuseFrame = 0;
	}
	
	void Update()
	{
		if (m_FocuseFrame >= 0)
			m_FocuseFrame++;
		
		lock (m_Locker)
		{
			if (m_FocuseFrame >= 30 && m_Event.Count > 0) {
				// Without a LuaProxy the events stay queued until there is one.
				if(!LuaProxy.HasInstance()) return;
				
				// Taking copies and clearing first means events that handlers on this thread queue
				// through the reentrant lock wait for a later frame and do not change this loop.
				List<String> lEvent = new List<String>(m_Event);
				List<String> lParam = new List<String>(m_Param);
				
				m_Event.Clear();
				m_Param.Clear();
				
				LuaProxy lua = LuaProxy.GetInstance();
				if (lua != null) {
					lua.Require("gameplatform");
					for (int i = 0; i < lEvent.Count; ++i) {
						string eventName = lEvent[i];
						lua.CallFunction("gameplatform." + eventName, lParam[i]);
					}
				}
			}
		}
	}
}

/*
 * Queues platform SDK callbacks under a lock as parallel event and parameter lists. Update replays
 * them as calls to gameplatform.<event> in Lua once at least 30 frames have passed since focus
 * returned. Error and debug callbacks are only written to the Unity log and never reach Lua.
 */
using System;
using UnityEngine;

using System.Collections.Generic;
public class SJYYBAndroidGamePlatform:MonoBehaviour
{
	/// <summary>
	/// Number of frames counted since focus returned. It is -1 while paused, which halts counting
	/// until OnApplicationFocus(true) resets it to 0.
	/// </summary>
	private int m_FocuseFrame=0;
	List<string> m_Event=new List<string>();
	/// <summary>
	/// Runs parallel to m_Event: entry i is the argument for event i. Both lists must be added to
	/// and cleared together.
	/// </summary>
	List<string> m_Param=new List<string>();
	System.Object m_Locker=new System.Object();

	public void PlatformOnInitSDK(string sResult)
	{
		lock(m_Locker)
		{
			m_Event.Add("OnInitSDK");
			m_Param.Add(sResult);
		}
	}
	public void PlatformOnLogin(string sResult)
	{
		lock(m_Locker)
		{
			m_Event.Add("OnLogin");
			m_Param.Add(sResult);
		}
	}
	public void PlatformOnLogout(string sResult)
	{
		lock(m_Locker)
		{	
			m_Event.Add("OnLogout");
			m_Param.Add(sResult);
		}
	}
	public void PlatformOnSwitchAccount(string sResult)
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
            m_Param.Add(string.Empty);
        }
	}	

	public void OnApplicationPause(bool bPause)
	{
		if(bPause)
		{
			m_FocuseFrame=-1;
		}
	}

	public void OnApplicationFocus(bool bFocus)
	{
        if (bFocus)
        {
			m_FocuseFrame=0;
        }	
	}
	
	void Update()
	{
		// While paused the count stays at -1, so queued events wait until focus returns and 30
		// more frames pass.
		if(m_FocuseFrame>=0)
		{
			m_FocuseFrame++;
		}
		lock(m_Locker)
		{
			if(m_FocuseFrame>=30 && m_Event.Count>0)
			{
				// Without a LuaProxy the batch stays queued until there is one.
				if(!LuaProxy.HasInstance())
				{
					return;
				}
				// Events are copied and cleared first, so any queued during dispatch go to the
				// next batch.
				List<string> pLocalEvent=new List<string>(m_Event);
				List<string> pLocalParam=new List<string>(m_Param);
				m_Event.Clear();
				m_Param.Clear();
				LuaProxy pLuaProxy=LuaProxy.GetInstance();
				if(pLuaProxy!=null)
				{
					pLuaProxy.Require("gameplatform");
					for(int i=0;i<pLocalEvent.Count;i++)
					{
						string sEvent=pLocalEvent[i];
						pLuaProxy.CallFunction("gameplatform."+sEvent,pLocalParam[i]);
					}
				}
			}
		}
    }
	
	public void PlatformOnErrorCode(string sResult)
	{
		Debug.Log(sResult);
	}
	public void PlatformOnDebugCode(string sResult)
	{
		Debug.Log(sResult);
	}
	public void PlatformOnRecharge(string sResult)
	{
		lock(m_Locker)
		{
			// The recharge event is queued with an empty parameter, so sResult is not passed on to
			// Lua's OnRecharge.
			m_Event.Add("OnRecharge");
            m_Param.Add(string.Empty);
        }	
	}

}

/*
 * Turns platform SDK callbacks into event-name and result-string pairs and replays them as calls
 * to functions of the Lua gameplatform module. Each PlatformOn method appends to two parallel
 * lists under m_Locker. Update drains both lists once 30 frames have been counted since focus and
 * a LuaProxy exists. A pause freezes the count at -1 until focus returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class SJMRAndroidGamePlatform : MonoBehaviour
{
	public SJMRAndroidGamePlatform()
	{
	}

	public void PlatformOnLogin(string sResult)
	{
		lock (this.m_Locker)
		{
			this.m_Event.Add("OnLogin");
			this.m_Param.Add(sResult);
		}
	}

	public void PlatformOnInitSDK(string sResult)
	{
		lock (this.m_Locker)
		{
			this.m_Event.Add("OnInitSDK");
			this.m_Param.Add(sResult);
		}
	}

	public void PlatformOnLogout(string sResult)
	{
		lock (this.m_Locker)
		{
			this.m_Event.Add("OnLogout");
			this.m_Param.Add(sResult);
		}
	}

	public void PlatformOnSwitchAccount(string sResult)
	{
		lock (this.m_Locker)
		{
			this.m_Event.Add("OnSwitchAccount");
			this.m_Param.Add(sResult);
		}
	}

	/// <summary>
	/// An empty parameter is still queued so both lists keep equal length and the index pairing in
	/// Update stays correct.
	/// </summary>
	public void PlatformOnGotoMyPlatformCenter()
	{
		lock (this.m_Locker)
		{
			this.m_Event.Add("OnGotoMyPlatformCenter");
			this.m_Param.Add(string.Empty);
		}
	}

	public void OnApplicationPause(bool bPause)
	{
		if (bPause)
		{
			this.m_FocuseFrame = -1;
		}
	}

	public void OnApplicationFocus(bool bFocus)
	{
		if (bFocus)
		{
			this.m_FocuseFrame = 0;
		}
	}

	private void Update()
	{
		if (this.m_FocuseFrame >= 0)
		{
			this.m_FocuseFrame++;
		}
		lock (this.m_Locker)
		{
			// Example: focus resets the counter to 0 and each Update adds 1, so the 30th Update
			// after focus is the first that can dispatch queued events.
			if (this.m_FocuseFrame >= 30 && this.m_Event.Count > 0)
			{
				// Checked before the queues are cleared, so events wait until a proxy exists.
				if (!LuaProxy.HasInstance())
				{
					return;
				}
				// Snapshots let both shared lists be cleared before any Lua function runs.
				List<string> events = new List<string>(this.m_Event);
				List<string> param = new List<string>(this.m_Param);
				this.m_Event.Clear();
				this.m_Param.Clear();
				LuaProxy luaProxy = LuaProxy.GetInstance();
				if (luaProxy != null)
				{
					luaProxy.Require("gameplatform");
					for (int i = 0; i < events.Count; i++)
					{
						string eventName = events[i];
						luaProxy.CallFunction("gameplatform." + eventName, new object[] { param[i] });
					}
				}
			}
		}
	}

	private int m_FocuseFrame;

	private List<string> m_Event = new List<string>();

	private List<string> m_Param = new List<string>();

	private object m_Locker = new object();
}

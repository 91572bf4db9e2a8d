using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Queues channel callbacks under a lock and passes them to the script layer once focus has lasted
/// 30 frames.
/// </summary>
public class SJLenovoAndroidGamePlatform : MonoBehaviour
{
	public SJLenovoAndroidGamePlatform()
	{
	}

	public void PlatformOnLogin(string sResult)
	{
		object obj = this.m_Locker;
		Monitor.Enter(obj);
		try
		{
			this.m_Event.Add("OnLogin");
			this.m_Param.Add(sResult);
		}
		finally
		{
			Monitor.Exit(obj);
		}
	}

	public void PlatformOnInitSDK(string sResult)
	{
		object obj = this.m_Locker;
		Monitor.Enter(obj);
		try
		{
			this.m_Event.Add("OnInitSDK");
			this.m_Param.Add(sResult);
		}
		finally
		{
			Monitor.Exit(obj);
		}
	}

	public void PlatformOnLogout(string sResult)
	{
		object obj = this.m_Locker;
		Monitor.Enter(obj);
		try
		{
			this.m_Event.Add("OnLogout");
			this.m_Param.Add(sResult);
		}
		finally
		{
			Monitor.Exit(obj);
		}
	}

	public void PlatformOnSwitchAccount(string sResult)
	{
		object obj = this.m_Locker;
		Monitor.Enter(obj);
		try
		{
			this.m_Event.Add("OnSwitchAccount");
			this.m_Param.Add(sResult);
		}
		finally
		{
			Monitor.Exit(obj);
		}
	}

	public void PlatformOnGotoMyPlatformCenter()
	{
		object obj = this.m_Locker;
		Monitor.Enter(obj);
		try
		{
			this.m_Event.Add("OnGotoMyPlatformCenter");
			// The empty parameter keeps m_Param aligned with m_Event by index.
			this.m_Param.Add(string.Empty);
		}
		finally
		{
			Monitor.Exit(obj);
		}
	}

	public void OnApplicationPause(bool bPause)
	{
		if (bPause)
		{
			// While paused the count stays at -1, so nothing is delivered.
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
		object obj = this.m_Locker;
		Monitor.Enter(obj);
		try
		{
			// The count starts at 0, so even the first 30 frames after launch hold events back.
			if (this.m_FocuseFrame >= 30 && this.m_Event.Count > 0)
			{
				// Checked before the queues are cleared, so events wait until a proxy exists.
				if (!LuaProxy.HasInstance())
				{
					return;
				}
				List<string> strs = new List<string>(this.m_Event);
				List<string> strs1 = new List<string>(this.m_Param);
				this.m_Event.Clear();
				this.m_Param.Clear();
				LuaProxy instance = LuaProxy.GetInstance();
				if (instance != null)
				{
					instance.Require("gameplatform");
					for (int i = 0; i < strs.Count; i++)
					{
						string item = strs[i];
						instance.CallFunction(string.Concat("gameplatform.", item), new object[] { strs1[i] });
					}
				}
			}
		}
		finally
		{
			Monitor.Exit(obj);
		}
	}

	private int m_FocuseFrame;

	private List<string> m_Event = new List<string>();

	private List<string> m_Param = new List<string>();

	private object m_Locker = new object();
}

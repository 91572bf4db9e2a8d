/*
 * Runs queued integer indices through a Lua callback one at a time, with a pause after each call.
 * StartAsyncTask finds or creates a named GameObject that persists across scene loads and adds
 * indices to its queue. Start drains that queue and then removes the component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AsyncTask : MonoBehaviour
{
	static public float m_ExcuteTime=0.008f;

	public List<int> m_IdxList=new List<int>();
	public string m_Callback="libs.resmgr.OnAsyncTask";
	public IEnumerator Start()
	{
		if(m_IdxList.Count < 1 || !LuaProxy.HasInstance())
		{
	        GameObject.Destroy(this);
			yield break;
		}
		while(m_IdxList.Count > 0)
		{
			int idx=m_IdxList[0];
			m_IdxList.RemoveAt(0);
			
			// If the Lua instance is gone, the index is dropped without being called.
			if(!LuaProxy.HasInstance()) continue;
	
			float t0=Time.realtimeSinceStartup;
			LuaProxy lua=LuaProxy.GetInstance();
			try
			{
				lua.CallFunction1(m_Callback, idx);
			}
			catch(System.Exception e)
			{
				Debug.LogException(e);
			}

			float t1=Time.realtimeSinceStartup;
			// The wait is the call's own duration plus m_ExcuteTime. For example, a 0.002 s call
			// gives a 0.010 s wait.
			float dt= t1 - t0 + m_ExcuteTime;
			if(dt > 0) yield return new WaitForSeconds(dt);
			else yield return new WaitForSeconds(m_ExcuteTime);
		}
		GameObject.Destroy(this);
	}

	static public void StartAsyncTask(int idx, string sObjectName, string callback)
	{       
		GameObject go=GameObject.Find(sObjectName);
		if (go == null)
		{
			go=new GameObject(sObjectName);
			GameObject.DontDestroyOnLoad(go);
		}
		AsyncTask task=go.GetComponent<AsyncTask>();
		if (task == null)
		{
			task=go.AddComponent<AsyncTask>();
			// The callback is set only when the component is created. Later calls on the same
			// object keep the first callback.
			task.m_Callback=callback;
		}
		task.m_IdxList.Add(idx);
	}
}

/*
 * Records Lua callback registrations tied to this object and removes them through LuaProxy when
 * the object is destroyed. AddData and RemoveData keep a flat list of manager, callback and key
 * names for cbmgr.RemoveCB. AddPropData and DelPropData keep a nested map from index to property
 * name to keys for prop.RemovePropCB. Nothing is sent to Lua before OnDestroy.
 */
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;
using UnityEngine;
public class CBDestory : MonoBehaviour
{
	public List<CBDestoryData> m_Data = new List<CBDestoryData>();
	public Dictionary<int, Dictionary<string, List<string>>> m_Data2;
	/// <summary>
	/// Guards OnDestroy so the removals are sent at most once.
	/// </summary>
	private bool m_Released;
	private void OnDestroy()
	{
		// With no Lua instance, nothing is removed and m_Released stays false.
		if (!LuaProxy.HasInstance())
		{
			return;
		}
		if (this.m_Released)
		{
			return;
		}
		this.m_Released = true;
		LuaProxy proxy = LuaProxy.GetInstance();
		// Both Lua modules are loaded before any of their functions is called.
		proxy.Require("cbmgr");
		proxy.Require("prop");
		foreach (CBDestoryData data in this.m_Data)
		{
			proxy.CallFunction("cbmgr.RemoveCB", data.m_MgrName, data.m_CBName, data.m_KeyName);
		}
		this.m_Data.Clear();
		if (this.m_Data2 != null)
		{
			foreach (KeyValuePair<int, Dictionary<string, List<string>>> node in this.m_Data2)
			{
				foreach (KeyValuePair<string, List<string>> pair in node.Value)
				{
					foreach (string key in pair.Value)
					{
						proxy.CallFunction("prop.RemovePropCB", node.Key, pair.Key, key);
					}
				}
			}
			this.m_Data2.Clear();
		}
	}
	public void AddData(string mgrName, string cbName, string keyName)
	{
		CBDestoryData data = new CBDestoryData();
		data.m_MgrName = mgrName;
		data.m_CBName = cbName;
		data.m_KeyName = keyName;
		this.m_Data.Add(data);
	}
	/// <summary>
	/// Rebuilds the list without every entry that matches all three names, so duplicates added by
	/// AddData all go. With no match, the list keeps the same entries.
	/// </summary>
	public void RemoveData(string mgrName, string cbName, string keyName)
	{
		List<CBDestoryData> lst = new List<CBDestoryData>();
		foreach (CBDestoryData data in this.m_Data)
		{
			if (data.m_MgrName != mgrName || data.m_CBName != cbName || data.m_KeyName != keyName)
			{
				lst.Add(data);
			}
		}
		this.m_Data = lst;
	}
	/// <summary>
	/// Creates missing levels on demand, and a key already listed for that index and property is
	/// not added again.
	/// </summary>
	public void AddPropData(int idx, string propName, string skey)
	{
		if (this.m_Data2 == null)
		{
			this.m_Data2 = new Dictionary<int, Dictionary<string, List<string>>>();
		}
		if (!this.m_Data2.ContainsKey(idx))
		{
			this.m_Data2[idx] = new Dictionary<string, List<string>>();
		}
		Dictionary<string, List<string>> dic = this.m_Data2[idx];
		if (!dic.ContainsKey(propName))
		{
			dic[propName] = new List<string>();
		}
		List<string> lst = dic[propName];
		if (!lst.Contains(skey))
		{
			lst.Add(skey);
		}
	}
	/// <summary>
	/// Returns quietly when any level is missing. Emptied lists and maps stay in place, and
	/// OnDestroy simply iterates over them.
	/// </summary>
	public void DelPropData(int idx, string propName, string skey)
	{
		if (this.m_Data2 == null)
		{
			return;
		}
		if (!this.m_Data2.ContainsKey(idx))
		{
			return;
		}
		Dictionary<string, List<string>> dic = this.m_Data2[idx];
		if (!dic.ContainsKey(propName))
		{
			return;
		}
		List<string> lst = dic[propName];
		if (!lst.Contains(skey))
		{
			return;
		}
		lst.Remove(skey);
	}
}

/*
 * Keeps a record of the Lua event listeners and string delegates registered for this GameObject,
 * and cancels each one through the Lua "libs.listener" module when the object is destroyed.
 * AddListen and DelListen keep a set of event names. AddDelegate and DelDelegate keep a list of
 * event names for each integer ID, with no duplicates. OnDestroy does nothing if no LuaProxy
 * instance exists, runs its cancellation only once, and empties both collections afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class CListenerDestory : MonoBehaviour {
	/// 存放<事件名称,监听标记>键值对
	public Dictionary<string, int> m_Data;
	/// 存放<事件编码, 事件名列表>键值对
	public Dictionary<int, List<string>> m_Data2;

	private bool m_Released;

	//---------------------添加要析构的控件事件-------------------------
	/// <summary>
	/// 添加要析构的控件事件
	/// </summary>
	public void AddListen(string sEven) {
		if (m_Data == null) {
			m_Data = new Dictionary<string, int>();
		}
		// The dictionary works as a set, and the value is always 1. Adding the same name twice
		// keeps one entry, so it gets one cancel call.
		m_Data[sEven] = 1;
	}
	
	/// <summary>
	/// 移除要析构的控件事件
	/// </summary>
	public void DelListen(string sEven) {
		if (m_Data == null) {
			return;
		}
		if (m_Data.ContainsKey(sEven)) {
			m_Data.Remove(sEven);
		}
	}
	
	//---------------------添加要析构的String消息注册-------------------------
	/// <summary>
	/// 添加事件代理(string作为参数)
	/// </summary>
	public void AddDelegate(int cpID, string sEven) {
		if (m_Data2 == null) {
			m_Data2 = new Dictionary<int, List<string>> ();
		}
		if (m_Data2.ContainsKey(cpID)) {
			List<string> sList = m_Data2[cpID];
			// This duplicate check means each (ID, name) pair is cancelled only once in OnDestroy.
			if (!sList.Contains(sEven)) {
				sList.Add(sEven);
			}
		} else {
			List<string> sList = new List<string>();
			sList.Add(sEven);
			m_Data2[cpID] = sList;
		}
	}
	
	/// <summary>
	/// 移除事件代理(string作为参数)
	/// </summary>
	public void DelDelegate(int cpID, string sEven) {
		if (m_Data2 == null) {
			return;
		}
		if (m_Data2.ContainsKey(cpID)) {
			List<string> sList = m_Data2[cpID];
			if (sList.Contains(sEven)) {
				// A list left empty stays in the map and simply produces no cancel calls.
				sList.Remove(sEven);
			}
		}
	}

	/// <summary>
	/// 删除对象的时候调用
	/// </summary>
	void OnDestroy() {		
		// With no proxy this returns before m_Released is set, so both collections keep their
		// entries.
		if (!LuaProxy.HasInstance())
			return;
		if (m_Released)
			return;
		m_Released = true;
		LuaProxy luaProxy = LuaProxy.GetInstance();
		// Loads the listener module before the calls below that name its functions.
		luaProxy.Require("libs.listener");

		//取消监听
		if (m_Data != null) {
			foreach (KeyValuePair<string, int> kv in m_Data) {
				luaProxy.CallFunction("libs.listener.CancelEventListener", gameObject, kv.Key, 1);
			}
			// Clearing comes after the loop, because changing a Dictionary while enumerating it
			// throws.
			m_Data.Clear();
		}

		//取消注册
		if (m_Data2 != null) {
			foreach (KeyValuePair<int, List<string>> kv in m_Data2) {
				foreach (string evenString in kv.Value) {
					luaProxy.CallFunction("libs.listener.CShapeCancelDelegate", kv.Key, evenString);
				}
			}
			m_Data2.Clear();
		}
	}
}

/*
 * Routes UI listener events, component EventDelegate lists, EasyTouch gesture handlers and several
 * component callbacks to Lua through the LuaProxy singleton. SetEventListener, SetEventDelegate
 * and SetEasyTouchHandler each build a closure that requires libs.listener when fired and calls a
 * dispatch function with the object or event name plus an index. Listener and delegate closures
 * are tracked per Unity instance ID. m_ID2Obj holds weak references to those objects so
 * CheckCallbackValidate can prune destroyed ones and notify Lua. Event fields are read and written
 * by name through GetField and SetField.
 */
using LuaInterface;
using UnityEngine;
using System.Reflection;
using System;
using System.Collections.Generic;

public class LuaCallbackHelper
{
	public static LuaCallbackHelper m_Instance;

	public delegate void OnCallback(GameObject go,object param);

	/// <summary>
	/// Maps a GameObject's instance ID, then an event name, to the closure wired into its
	/// UIEventListener, with one closure per object and event.
	/// </summary>
	private Dictionary<int, Dictionary<string, OnCallback>> m_Callback;
	/// <summary>
	/// Maps a component's instance ID, then the name of one of its List&lt;EventDelegate&gt;
	/// fields, then the Lua-side delegate index, to the closure added to that list.
	/// </summary>
	private Dictionary<int, Dictionary<string, Dictionary<int, EventDelegate.Callback>>> m_Delegate;
	/// <summary>
	/// Keyed by a field name on EasyTouch.instance rather than by object, because those handlers
	/// sit on one shared instance; the inner key is the Lua handler index.
	/// </summary>
	private Dictionary<string, Dictionary<int, EasyTouch.EasyTouchHandler>> m_EasyTouch;
	/// <summary>
	/// Weak references, so tracking alone never keeps an object alive. One entry serves both
	/// m_Callback and m_Delegate for an ID, so the cancel paths drop it only when the other map no
	/// longer holds that ID.
	/// </summary>
	private Dictionary<int, WeakReference> m_ID2Obj;

	public LuaCallbackHelper ()
	{
		m_Callback = new Dictionary<int, Dictionary<string, OnCallback>> ();
		m_Delegate = new Dictionary<int, Dictionary<string, Dictionary<int, EventDelegate.Callback>>> ();
		m_EasyTouch = new Dictionary<string, Dictionary<int, EasyTouch.EasyTouchHandler>> ();
		m_ID2Obj = new Dictionary<int, WeakReference> ();
	}

	public static LuaCallbackHelper GetInstance()
	{
		if (m_Instance == null)
		{
			m_Instance = new LuaCallbackHelper ();
		}
		return m_Instance;
	}

	public string GetDebugInfo()
	{
		int count = 0;
		foreach (var kv1 in m_Callback) {
			count += kv1.Value.Count;
		}

		int count2 = 0;
		foreach (var kv1 in m_Delegate) {
			foreach (var kv2 in kv1.Value) {
				count2 += kv2.Value.Count;
			}
		}

		int count3 = 0;
		foreach (var kv in m_EasyTouch) {
			count3 += kv.Value.Count;
		}

		// Gives four counts: listener closures, delegate closures, EasyTouch handlers and tracked
		// objects. Two GameObjects with onClick and onPress each, plus one delegate on a third
		// component, give "4,1,0,3".
		return string.Format ("{0},{1},{2},{3}",count,count2,count3,m_ID2Obj.Count);
	}

	public void CheckCallbackValidate()
	{
		// Dead IDs are gathered first because m_ID2Obj cannot be changed while it is enumerated;
		// the other two maps are separate dictionaries and are pruned inside the loop.
		List<int> ids = new List<int> ();
		foreach (var kv in m_ID2Obj) {
			int id = kv.Key;
			object obj = kv.Value.Target;
			if (obj == null || CLib.IsDestroyObject (obj)) {
				ids.Add(id);
				m_Callback.Remove(id);
				m_Delegate.Remove(id);
			}
		}

		// Without a LuaProxy the C# side is still pruned, but Lua is not told which IDs went away.
		LuaProxy lua = null;
		if (LuaProxy.HasInstance ()) {
			lua = LuaProxy.GetInstance ();
			lua.Require("libs.listener");
		}

		for (int i = 0; i < ids.Count; i++) {
			int id = ids[i];
			m_ID2Obj.Remove(id);
			if (lua != null) {
				lua.CallFunction1("libs.listener.RemoveCallbackAndDelegateById",id);
			}
		}
	}

	public void SetEventListener(GameObject go,string sEvent)
	{
		int id = go.GetInstanceID ();
		if (!m_Callback.ContainsKey (id)) {
			m_Callback[id] = new Dictionary<string, OnCallback>();
		}
		if(!m_ID2Obj.ContainsKey(id)){
			m_ID2Obj[id] = new WeakReference(go);
		}
		Dictionary<string,OnCallback> ec = m_Callback [id];
		// A repeated registration for the same object and event returns here and leaves the
		// existing wiring as it is.
		if (ec.ContainsKey (sEvent))
			return;

		UIEventListener listener = UIEventListener.Get (go);
		if (listener == null)
			return;
		
		// The payload depends on the event: null for click-style events, a bool for press, hover
		// and select, a Vector2 for drag, a float for scroll, the dropped GameObject for drop, and
		// a KeyCode for key.
		OnCallback callback = (GameObject o,object param)=>
		{
			if(!LuaProxy.HasInstance())
				return;
			LuaProxy lua = LuaProxy.GetInstance();
			if(lua == null)
				return;
			lua.Require("libs.listener");
			lua.CallFunction3("libs.listener.CallEventListener",o,sEvent,param);
		};
		ec [sEvent] = callback;

		// Each branch replaces the listener's delegate field instead of adding to it. An event
		// name outside this chain is still recorded in ec, but nothing is wired to it.
		if (sEvent == "onClick") {
			listener.onClick = (GameObject o) => {
				callback(o,null);
			};
		}
		else if(sEvent == "onPress")
		{
			listener.onPress = (GameObject o,bool state) => {
				callback(o,state);
			};
		}
		else if(sEvent == "onDrag")
		{
			listener.onDrag = (GameObject o,Vector2 delta) => {
				callback(o,delta);
			};
		}
		else if(sEvent == "onScroll")
		{
			listener.onScroll = (GameObject o,float delta) => {
				callback(o,delta);
			};
		}
		else if(sEvent == "onDrop")
		{
			listener.onDrop = (GameObject o,GameObject draggedObject) => {
				callback(o,draggedObject);
			};
		}
		else if(sEvent == "onKey")
		{
			listener.onKey = (GameObject o,KeyCode key) => {
				callback(o,key);
			};
		}
		else if(sEvent == "onHover")
		{
			listener.onHover = (GameObject o,bool state) => {
				callback(o,state);
			};
		}
		else if(sEvent == "onSelect")
		{
			listener.onSelect = (GameObject o,bool state) => {
				callback(o,state);
			};
		}
		else if(sEvent == "onSubmit")
		{
			listener.onSubmit = (GameObject o) => {
				callback(o,null);
			};
		}else if(sEvent == "onDoubleClick")
		{
			listener.onDoubleClick = (GameObject o) => {
				callback(o,null);
			};
		}else if(sEvent == "onDragOver")
		{
			listener.onDragOver = (GameObject o) => {
				callback(o,null);
			};
		}else if(sEvent == "onDragOut")
		{
			listener.onDragOut = (GameObject o) => {
				callback(o,null);
			};
		}else if(sEvent == "onDragEnd")
		{
			listener.onDragEnd = (GameObject o) => {
				callback(o,null);
			};
		}
		
	}

	public void CancelEventListener(GameObject go,string sEvent)
	{
		int id = go.GetInstanceID ();
		if (!m_Callback.ContainsKey (id))
			return;
		Dictionary<string,OnCallback> ec = m_Callback [id];
		if (!ec.ContainsKey (sEvent))
			return;

		UIEventListener listener = UIEventListener.Get (go);
		if (listener == null)
			return; 
		if (!ec.ContainsKey (sEvent))
			return;
		ec.Remove (sEvent);
		// The event name doubles as the UIEventListener field name, so it must match exactly; a
		// name with no such field leaves the listener untouched.
		SetField (listener, sEvent, null);
		if (ec.Count == 0 && !m_Delegate.ContainsKey (id))
			m_ID2Obj.Remove (id);
	}

	/// <summary>
	/// Tracked by the component's own instance ID, not its GameObject's. sEvent must name a
	/// List&lt;EventDelegate&gt; field on the component; a missing field makes GetField throw, and
	/// a field of another type fails the cast.
	/// </summary>
	public void SetEventDelegate(Component com,string sEvent,int iDelegateIdx)
	{
		int id = com.GetInstanceID ();
		if (!m_Delegate.ContainsKey (id)) {
			m_Delegate[id] = new Dictionary<string, Dictionary<int,EventDelegate.Callback>>();
		}
		if(!m_ID2Obj.ContainsKey(id)){
			m_ID2Obj[id] = new WeakReference(com);
		}
		Dictionary<string, Dictionary<int,EventDelegate.Callback>> cc = m_Delegate [id];
		if (!cc.ContainsKey (sEvent)) {
			cc[sEvent] = new Dictionary<int, EventDelegate.Callback>();
		}


		Dictionary<int, EventDelegate.Callback> mapECB = cc [sEvent];

		object od = GetField (com, sEvent);
		List<EventDelegate> delegateList = (List<EventDelegate>)od;

		EventDelegate.Callback cb = () => {
			if(!LuaProxy.HasInstance())
				return;
			LuaProxy lua = LuaProxy.GetInstance();
			if(lua == null)
				return;
			lua.Require("libs.listener");
			lua.CallFunction3("libs.listener.CallEventDelegate",com,sEvent,iDelegateIdx);
		};
		mapECB[iDelegateIdx] = cb;

		EventDelegate.Add (delegateList, cb);
	}

	public void CancelEventDelegate(Component com,string sEvent)
	{
		int id = com.GetInstanceID ();
		if (!m_Delegate.ContainsKey (id))
			return;
		Dictionary<string, Dictionary<int,EventDelegate.Callback>> cc = m_Delegate [id];
		if (!cc.ContainsKey (sEvent))
			return;
		
		// The tracking entry is removed before the list is touched. The whole list field is then
		// cleared, which also drops EventDelegate entries added outside this class.
		cc.Remove (sEvent);
		if (cc.Count == 0 && !m_Callback.ContainsKey (id))
			m_ID2Obj.Remove (id);

		List<EventDelegate> delegateList = (List<EventDelegate>)GetField(com,sEvent);
		if (delegateList == null)
			return;
		delegateList.Clear ();
	}

	public void RemoveDelegate(int id)
	{
		m_Delegate.Remove (id);
		if (!m_Callback.ContainsKey (id)) {
			m_ID2Obj.Remove(id);
		}
	}

	public void SetEasyTouchHandler(string sEvent,int iHandlerIdx)
	{
		if (!m_EasyTouch.ContainsKey (sEvent)) {
			m_EasyTouch[sEvent] = new Dictionary<int, EasyTouch.EasyTouchHandler>();
		}
		Dictionary<int, EasyTouch.EasyTouchHandler> mapETH = m_EasyTouch [sEvent];

		EasyTouch.EasyTouchHandler eth = (gesture) => 
		{
			if(!LuaProxy.HasInstance())
				return;
			LuaProxy lua = LuaProxy.GetInstance();
			if(lua == null)
				return;
			lua.Require("libs.listener");
			lua.CallFunction3("libs.listener.CallEasyTouchHandler",sEvent,iHandlerIdx,gesture);
		};

		mapETH [iHandlerIdx] = eth;

		// Delegates are immutable, so += builds a new combined delegate, and it has to be written
		// back into the field for EasyTouch to see it.
		EasyTouch.EasyTouchHandler allETH = (EasyTouch.EasyTouchHandler)GetField (EasyTouch.instance, sEvent);
		allETH += eth;
		SetField(EasyTouch.instance,sEvent,allETH);
	}

	public void ClearAllEasyTouchHandler()
	{
		foreach (KeyValuePair<string, Dictionary<int, EasyTouch.EasyTouchHandler>> kv in m_EasyTouch) 
		{
			EasyTouch.EasyTouchHandler fun = (EasyTouch.EasyTouchHandler)GetField(EasyTouch.instance, kv.Key );
			if (fun != null) { 
				foreach (KeyValuePair<int,EasyTouch.EasyTouchHandler> eth in kv.Value) 
				{
					try {
						fun -= eth.Value;
					} catch (Exception) {
					}
				}
			}
		}

		m_EasyTouch.Clear ();

		EasyTouch.ClearEasyTouchHandler ();
	}

	/// <summary>
	/// Only tracking is dropped: UIEventListener fields stay wired, and IDs leave m_ID2Obj even
	/// when m_Delegate still holds them.
	/// </summary>
	public void ClearAllListener()
	{
		foreach (KeyValuePair<int, Dictionary<string, OnCallback>> kv in m_Callback) 
		{
			m_ID2Obj.Remove(kv.Key);
		}
		m_Callback.Clear ();
		
	}

	public void ClearAllDelegate()
	{
		foreach (KeyValuePair<int, Dictionary<string, Dictionary<int,EventDelegate.Callback>>> kv in m_Delegate) {
			m_ID2Obj.Remove(kv.Key);
		}
		m_Delegate.Clear ();
	}

	public void ClearObjList()
	{
		m_ID2Obj.Clear ();		
	}

	public void ClearEasyTouchHandlerWithIdx(string sEvent,int idx)
	{
		if (!m_EasyTouch.ContainsKey (sEvent))
			return;
		EasyTouch.EasyTouchHandler fun = (EasyTouch.EasyTouchHandler)GetField(EasyTouch.instance, sEvent);
		if (fun != null && m_EasyTouch.ContainsKey(sEvent)) {
			Dictionary<int, EasyTouch.EasyTouchHandler> mapCB = m_EasyTouch[sEvent];
			if(mapCB.ContainsKey(idx)){
				// Subtracting the stored closure from the current combined delegate removes just
				// that one. A field holding A+B, with idx mapped to B, becomes A; removing the
				// last closure leaves null.
				EasyTouch.EasyTouchHandler cb = mapCB[idx];
				mapCB.Remove(idx);
				fun -= cb;
				SetField(EasyTouch.instance,sEvent,fun);
			}
		}
	}

	/// <summary>
	/// Subtracts every tracked closure for this event and writes the result back, so handlers
	/// combined into the field by other code survive: X+A+B with A and B tracked becomes X.
	/// </summary>
	public void ClearEasyTouchHandler(string sEvent)
	{
		if (!m_EasyTouch.ContainsKey (sEvent))
			return;
		EasyTouch.EasyTouchHandler fun = (EasyTouch.EasyTouchHandler)GetField(EasyTouch.instance, sEvent);
		if (fun != null && m_EasyTouch.ContainsKey(sEvent)) { 
			Dictionary<int, EasyTouch.EasyTouchHandler> mapCB = m_EasyTouch[sEvent];
			foreach (KeyValuePair<int,EasyTouch.EasyTouchHandler> kv in mapCB) 
			{
				try {
					fun -= kv.Value;
				} catch (Exception) {
				}
			}
			mapCB.Clear();
		}
		m_EasyTouch[sEvent] = new Dictionary<int, EasyTouch.EasyTouchHandler>();
		SetField (EasyTouch.instance, sEvent, fun);
	}

	private void SetField(object o,string sFieldName,object value)
	{
		System.Type t = o.GetType ();
		FieldInfo fi = t.GetField (sFieldName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod | BindingFlags.SetField);
		if (fi == null)
			return;
		
		fi.SetValue (o, value);
	}

	private object GetField(object o,string sFieldName)
	{
		System.Type t = o.GetType ();
		FieldInfo fi = t.GetField (sFieldName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod | BindingFlags.SetField);
		// A name with no matching field leaves fi null, and this call then throws
		// NullReferenceException.
		return fi.GetValue (o);
	}

	/// <summary>
	/// Matches on the exact runtime type, so subclasses of these components are not handled, and an
	/// unlisted type or method name does nothing. sFunc is called directly as a Lua function name,
	/// without the Require used by the libs.listener paths.
	/// </summary>
	public void SetDelegate(Component com,string sFunc,string method = null)
	{
		if (com.GetType () == typeof(UICenterOnChild)) {
			switch (method) {
			case "onFinished":
				(com as UICenterOnChild).onFinished = () => {
					if(!LuaProxy.HasInstance())
						return;
					LuaProxy lua = LuaProxy.GetInstance();
					if(lua == null)
						return;
					lua.CallFunction0(sFunc);
				};break;
			case "onCenter":
				(com as UICenterOnChild).onCenter = (GameObject go) => {
					if(!LuaProxy.HasInstance())
						return;
					LuaProxy lua = LuaProxy.GetInstance();
					if(lua == null)
						return;
					lua.CallFunction1(sFunc,go);
				};break;
			}
		}
		else if(com.GetType () == typeof(UIWrapContent)) {
			switch (method) {
			case "onInitializeItem":
				(com as UIWrapContent).onInitializeItem = (GameObject go,int index,int realIndex) => {
					if(!LuaProxy.HasInstance())
						return;
					LuaProxy lua = LuaProxy.GetInstance();
					if(lua == null)
						return;
					lua.CallFunction3(sFunc,go,index,realIndex);
				};break;
			}
		}
		else if(com.GetType () == typeof(UIWrapContentFixBar)) {
			switch (method) {
			case "onInitializeItem":
				(com as UIWrapContentFixBar).onInitializeItem = (GameObject go,int index,int realIndex) => {
					if(!LuaProxy.HasInstance())
						return;
					LuaProxy lua = LuaProxy.GetInstance();
					if(lua == null)
						return;
					lua.CallFunction3(sFunc,go,index,realIndex);
				};break;
			}
		}
		else if(com.GetType () == typeof(UIPanel)) {
			switch (method) {
			case "onClipMove":
				(com as UIPanel).onClipMove = (UIPanel panel) => {
					if(!LuaProxy.HasInstance())
						return;
					LuaProxy lua = LuaProxy.GetInstance();
					if(lua == null)
						return;
					lua.CallFunction1(sFunc,panel);
				};break;
			}
		}
		else if(com.GetType () == typeof(UITriggerBar)) {
			switch (method) {
			case "onTrigger":
				(com as UITriggerBar).onTrigger = (bool isOpen , GameObject go) => {
					if(!LuaProxy.HasInstance())
						return;
					LuaProxy lua = LuaProxy.GetInstance();
					if(lua == null)
						return;
					lua.CallFunction2(sFunc,isOpen,go);
				};break;
			}	
		}
		else if(com.GetType () == typeof(MediaPlayerCtrl)) {
			switch (method) {
			case "OnVideoEvent":
				(com as MediaPlayerCtrl).OnVideoEvent = (string str) =>
				{
					if(!LuaProxy.HasInstance())
						return;
					LuaProxy lua = LuaProxy.GetInstance();
					if(lua == null)
						return;
					lua.CallFunction1(sFunc,str);
				};break;
			}
		}
	}
}

/*
 * When this object is destroyed, reports its stored index to the Lua function gogcmgr.OnGC.
 */
using UnityEngine;



public class GoGC : MonoBehaviour {

	public int m_Idx=0;


	public void SetIdx(int idx){m_Idx = idx;}

	void OnDestroy()
	{
		LuaProxy pLuaProxy=LuaProxy.GetInstance();
		pLuaProxy.Require("gogcmgr");
		pLuaProxy.CallFunction1("gogcmgr.OnGC", m_Idx);
	}
}

/*
 * Forwards the start and end of physics contact on this object to the Lua function
 * home.homecontroller.CheckCollision, with this object, the other object, and true on enter or
 * false on exit.
 */
using UnityEngine;

public class FurnCollision : MonoBehaviour {
	
	// Use this for initialization
	public void Awake () {
	}


	void OnCollisionEnter(Collision collision)
	{
		// Collisions that happen before a LuaProxy exists are dropped, not queued.
		if(!LuaProxy.HasInstance()) return;

		LuaProxy lua = LuaProxy.GetInstance();
		lua.Require("home.homecontroller");
		lua.CallFunction3("home.homecontroller.CheckCollision", gameObject, collision.gameObject, true);
	}

	void OnCollisionExit(Collision collision)
	{
		if(!LuaProxy.HasInstance()) return;

		LuaProxy lua = LuaProxy.GetInstance();
		lua.Require("home.homecontroller");
		lua.CallFunction3("home.homecontroller.CheckCollision", gameObject, collision.gameObject, false);
	}
}

/*
 * Freezes the NPC's rigidbody and, while a LuaProxy exists, passes the other object of each
 * collision to the Lua function map.CheckCollision.
 */
using UnityEngine;

public class NpcCollision : MonoBehaviour {
	// Use this for initialization
	public void Awake () {
		rigidbody.constraints = RigidbodyConstraints.FreezeAll;
	}	
	//使用物理时的碰撞触发
	void OnCollisionEnter(Collision collision)
	{
		if( !LuaProxy.HasInstance() )
			return ;
		LuaProxy lua = LuaProxy.GetInstance();
		lua.Require( "map" );
		lua.CallFunction( "map.CheckCollision", collision.gameObject);
	}
}

/*
 * Relays OnCollisionStay to Lua with this component and the Collision data.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnCollisionStay : BaseMessage
{
    void OnCollisionStay(Collision collision)
    {
        ThisCallFunction( "OnCollisionStay", this, collision );        
    }
}

/*
 * Relays OnCollisionStay2D to Lua with this component and the Collision2D data.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnCollisionStay2D : BaseMessage
{
    void OnCollisionStay2D(Collision2D coll)
    {
        ThisCallFunction( "OnCollisionStay2D", this, coll );        
    }
}

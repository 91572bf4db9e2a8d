/*
 * Relays OnCollisionExit2D to Lua with this component and the Collision2D data.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnCollisionExit2D : BaseMessage
{
    void OnCollisionExit2D(Collision2D coll)
    {
        ThisCallFunction( "OnCollisionExit2D", this, coll );        
    }
}

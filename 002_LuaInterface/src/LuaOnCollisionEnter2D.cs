/*
 * Relays OnCollisionEnter2D to Lua with this component and the Collision2D data.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnCollisionEnter2D : BaseMessage
{
    void OnCollisionEnter2D(Collision2D coll)
    {
        ThisCallFunction( "OnCollisionEnter2D", this, coll );        
    }
}

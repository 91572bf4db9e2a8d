/*
 * Relays OnTriggerEnter2D to Lua with this component and the other Collider2D.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnTriggerEnter2D : BaseMessage
{
    void OnTriggerEnter2D(Collider2D other)
    {
        ThisCallFunction( "OnTriggerEnter2D", this, other );        
    }
}

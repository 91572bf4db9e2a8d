/*
 * Relays OnTriggerExit2D to Lua with this component and the other Collider2D.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnTriggerExit2D : BaseMessage
{
    void OnTriggerExit2D(Collider2D other)
    {
        ThisCallFunction( "OnTriggerExit2D", this, other );        
    }
}

/*
 * Relays OnTriggerEnter to Lua with this component and the entering Collider.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnTriggerEnter : BaseMessage
{
    void OnTriggerEnter(Collider collider)
    {
        ThisCallFunction( "OnTriggerEnter", this, collider );        
    }
}

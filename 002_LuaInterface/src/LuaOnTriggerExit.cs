/*
 * Relays OnTriggerExit to Lua with this component and the leaving Collider.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnTriggerExit : BaseMessage
{
    void OnTriggerExit(Collider collider)
    {
        ThisCallFunction( "OnTriggerExit", this, collider );        
    }
}

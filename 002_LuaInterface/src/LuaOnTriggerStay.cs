/*
 * Relays OnTriggerStay to Lua, passing only this component as argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnTriggerStay : BaseMessage
{
    void OnTriggerStay()
    {
        ThisCallFunction( "OnTriggerStay", this );        
    }
}

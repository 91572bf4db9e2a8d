/*
 * Relays OnTriggerStay2D to Lua, passing only this component as argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnTriggerStay2D : BaseMessage
{
    void OnTriggerStay2D()
    {
        ThisCallFunction( "OnTriggerStay2D", this );        
    }
}

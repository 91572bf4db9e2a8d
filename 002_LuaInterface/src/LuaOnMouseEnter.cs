/*
 * Relays OnMouseEnter to Lua, passing only this component as argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnMouseEnter : BaseMessage
{
    void OnMouseEnter()
    {
        ThisCallFunction( "OnMouseEnter", this );        
    }
}

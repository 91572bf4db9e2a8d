/*
 * Relays OnMouseDown to Lua, passing only this component as argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnMouseDown : BaseMessage
{
    void OnMouseDown()
    {
        ThisCallFunction( "OnMouseDown", this );        
    }
}

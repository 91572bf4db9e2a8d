/*
 * Relays OnMouseOver to Lua, passing only this component as argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnMouseOver : BaseMessage
{
    void OnMouseOver()
    {
        ThisCallFunction( "OnMouseOver", this );        
    }
}

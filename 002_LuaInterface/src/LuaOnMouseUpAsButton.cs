/*
 * Relays OnMouseUpAsButton to Lua, passing only this component as argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnMouseUpAsButton : BaseMessage
{
    void OnMouseUpAsButton()
    {
        ThisCallFunction( "OnMouseUpAsButton", this );        
    }
}

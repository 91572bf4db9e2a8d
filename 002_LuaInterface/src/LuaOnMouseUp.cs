/*
 * Relays OnMouseUp to Lua, passing only this component as argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnMouseUp : BaseMessage
{
    void OnMouseUp()
    {
        ThisCallFunction( "OnMouseUp", this );        
    }
}

/*
 * Relays OnMouseExit to Lua, passing only this component as argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnMouseExit : BaseMessage
{
    void OnMouseExit()
    {
        ThisCallFunction( "OnMouseExit", this );        
    }
}

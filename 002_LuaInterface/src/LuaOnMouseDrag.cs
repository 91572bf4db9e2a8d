/*
 * Relays OnMouseDrag to Lua, passing only this component as argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnMouseDrag : BaseMessage
{
    void OnMouseDrag()
    {
        ThisCallFunction( "OnMouseDrag", this );        
    }
}

/*
 * Relays OnWillRenderObject to Lua, passing only this component as argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnWillRenderObject : BaseMessage
{    
    void OnWillRenderObject()
    {
        ThisCallFunction( "OnWillRenderObject", this );        
    }
}

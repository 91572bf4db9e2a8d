/*
 * Relays OnPostRender to Lua, passing only this component as argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnPostRender : BaseMessage
{
    void OnPostRender()
    {
        ThisCallFunction( "OnPostRender", this );        
    }
}

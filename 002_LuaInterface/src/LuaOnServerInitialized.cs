/*
 * Relays OnServerInitialized to Lua, passing only this component as argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnServerInitialized : BaseMessage
{
    void OnServerInitialized()
    {
        ThisCallFunction( "OnServerInitialized", this );        
    }
}

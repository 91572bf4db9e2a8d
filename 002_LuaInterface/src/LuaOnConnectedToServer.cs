/*
 * Relays OnConnectedToServer to Lua, passing this component as the only argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnConnectedToServer : BaseMessage
{
    void OnConnectedToServer()
    {
        ThisCallFunction( "OnConnectedToServer", this );        
    }
}

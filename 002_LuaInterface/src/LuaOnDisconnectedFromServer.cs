/*
 * Relays OnDisconnectedFromServer to Lua with this component and the NetworkDisconnection value.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnDisconnectedFromServer : BaseMessage
{
    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        ThisCallFunction( "OnDisconnectedFromServer", this, info );        
    }
}

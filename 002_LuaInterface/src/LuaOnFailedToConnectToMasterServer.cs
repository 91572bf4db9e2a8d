/*
 * Relays OnFailedToConnectToMasterServer to Lua with this component and the NetworkConnectionError
 * value.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnFailedToConnectToMasterServer : BaseMessage
{
    void OnFailedToConnectToMasterServer(NetworkConnectionError info)
    {
        ThisCallFunction( "OnFailedToConnectToMasterServer", this, info );        
    }
}

/*
 * Relays OnFailedToConnect to Lua with this component and the NetworkConnectionError.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnFailedToConnect : BaseMessage
{
    void OnFailedToConnect(NetworkConnectionError error)
    {
        ThisCallFunction( "OnFailedToConnect", this, error );        
    }
}

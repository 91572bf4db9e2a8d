/*
 * Relays OnNetworkInstantiate to Lua with this component and the NetworkMessageInfo value.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnNetworkInstantiate : BaseMessage
{
    void OnNetworkInstantiate(NetworkMessageInfo info)
    {
        ThisCallFunction( "OnNetworkInstantiate", this, info );        
    }
}

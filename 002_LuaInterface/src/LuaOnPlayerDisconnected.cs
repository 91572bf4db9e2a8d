/*
 * Relays OnPlayerDisconnected to Lua with this component and the NetworkPlayer value.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnPlayerDisconnected : BaseMessage
{
    void OnPlayerDisconnected(NetworkPlayer player)
    {
        ThisCallFunction( "OnPlayerDisconnected", this, player );        
    }
}

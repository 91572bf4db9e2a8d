/*
 * Relays OnPlayerConnected to Lua with this component and the NetworkPlayer.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnPlayerConnected : BaseMessage
{
    void OnPlayerConnected(NetworkPlayer player)
    {
        ThisCallFunction( "OnPlayerConnected", this, player );        
    }
}

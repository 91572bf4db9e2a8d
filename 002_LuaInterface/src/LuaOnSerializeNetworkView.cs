/*
 * Relays OnSerializeNetworkView to Lua with this component, the BitStream and the
 * NetworkMessageInfo.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnSerializeNetworkView : BaseMessage
{
    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        ThisCallFunction( "OnSerializeNetworkView", this, stream, info );        
    }
}

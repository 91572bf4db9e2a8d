/*
 * Relays audio filter reads to Lua with this component, sample buffer and channel count.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnAudioFilterRead : BaseMessage
{
    void OnAudioFilterRead(float[] data, int iChannels)
    {
        ThisCallFunction( "OnAudioFilterRead", this, data, iChannels );        
    }
}

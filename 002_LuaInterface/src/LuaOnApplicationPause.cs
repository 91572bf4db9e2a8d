/*
 * Relays pause changes to Lua OnApplicationPause with this component and status.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnApplicationPause : BaseMessage
{
    void OnApplicationPause(bool bPauseStatus)
    {
        ThisCallFunction2( "OnApplicationPause", this, bPauseStatus );        
    }
}

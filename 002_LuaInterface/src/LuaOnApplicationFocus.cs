/*
 * Relays focus changes to Lua OnApplicationFocus with this component and status.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnApplicationFocus : BaseMessage
{
    void OnApplicationFocus(bool bFocusStatus)
    {
        ThisCallFunction2( "OnApplicationFocus", this, bFocusStatus );        
    }
}

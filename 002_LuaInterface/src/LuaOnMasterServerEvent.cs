/*
 * Relays OnMasterServerEvent to Lua with this component and the event value.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnMasterServerEvent : BaseMessage
{
    void OnMasterServerEvent(MasterServerEvent ev)
    {
        ThisCallFunction( "OnMasterServerEvent", this, ev );        
    }
}

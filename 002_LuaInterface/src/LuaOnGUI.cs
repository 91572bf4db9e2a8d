/*
 * Relays OnGUI to each registered script's Lua OnGUI with this component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnGUI : BaseMessage
{
    void OnGUI()
    {
        ThisCallFunction( "OnGUI", this );        
    }
}

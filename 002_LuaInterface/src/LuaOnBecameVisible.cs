/*
 * Relays OnBecameVisible to each registered script's Lua function with this component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnBecameVisible : BaseMessage
{
    void OnBecameVisible()
    {
        ThisCallFunction( "OnBecameVisible", this );        
    }
}

/*
 * Relays OnBecameInvisible to each registered script's Lua function with this component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnBecameInvisible : BaseMessage
{
    void OnBecameInvisible()
    {
        ThisCallFunction( "OnBecameInvisible", this );        
    }
}

/*
 * Relays OnDrawGizmos to each registered script's Lua function with this component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnDrawGizmos : BaseMessage
{
    void OnDrawGizmos()
    {
        ThisCallFunction( "OnDrawGizmos", this );        
    }
}

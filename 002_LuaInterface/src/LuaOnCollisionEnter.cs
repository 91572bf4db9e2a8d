/*
 * Relays OnCollisionEnter to Lua with this component and the Collision data.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnCollisionEnter : BaseMessage
{
    void OnCollisionEnter(Collision collision)
    {
        ThisCallFunction( "OnCollisionEnter", this, collision );        
    }
}

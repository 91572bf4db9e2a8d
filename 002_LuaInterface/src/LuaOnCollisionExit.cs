/*
 * Relays OnCollisionExit to Lua with this component and the Collision data.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnCollisionExit : BaseMessage
{
    void OnCollisionExit(Collision collision)
    {
        ThisCallFunction( "OnCollisionExit", this, collision );        
    }
}

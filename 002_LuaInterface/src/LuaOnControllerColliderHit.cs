/*
 * Relays OnControllerColliderHit to Lua with this component and the ControllerColliderHit data.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnControllerColliderHit : BaseMessage
{
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        ThisCallFunction( "OnControllerColliderHit", this, hit );        
    }
}

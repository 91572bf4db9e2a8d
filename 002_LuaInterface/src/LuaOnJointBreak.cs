/*
 * Relays OnJointBreak to Lua with this component and the break force.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnJointBreak : BaseMessage
{
    void OnJointBreak(float fBreakForce)
    {
        ThisCallFunction( "OnJointBreak", this, fBreakForce );        
    }
}

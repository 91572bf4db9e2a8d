/*
 * Relays OnAnimatorMove to Lua, passing only this component as argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnAnimatorMove : BaseMessage
{
    void OnAnimatorMove()
    {
        ThisCallFunction( "OnAnimatorMove", this );        
    }
}

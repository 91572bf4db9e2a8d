/*
 * Relays OnDrawGizmosSelected to Lua, passing this component as the only argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnDrawGizmosSelected : BaseMessage
{
    void OnDrawGizmosSelected()
    {
        ThisCallFunction( "OnDrawGizmosSelected", this );        
    }
}

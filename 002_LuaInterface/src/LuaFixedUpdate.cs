/*
 * Relays Unity's FixedUpdate to Lua FixedUpdate with this component, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaFixedUpdate : BaseMessage
{
    void FixedUpdate()
    {
        ThisCallFunction1( "FixedUpdate", this );
    }
}

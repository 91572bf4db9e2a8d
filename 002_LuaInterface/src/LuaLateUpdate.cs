/*
 * Relays LateUpdate to each registered script's Lua LateUpdate with this component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaLateUpdate : BaseMessage
{
    void LateUpdate()
    {
        ThisCallFunction1( "LateUpdate", this );
    }
}

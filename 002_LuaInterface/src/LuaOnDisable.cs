/*
 * Relays OnDisable to each registered script's Lua OnDisable with this component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnDisable : BaseMessage
{
    void OnDisable()
    {
        ThisCallFunction1( "OnDisable", this );
    }
}

/*
 * Relays OnEnable to each registered script's Lua OnEnable with this component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnEnable : BaseMessage
{
    void OnEnable()
    {
        ThisCallFunction1( "OnEnable", this );
    }
}

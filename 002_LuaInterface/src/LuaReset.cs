/*
 * Relays Reset to each registered script's Lua Reset with this component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaReset : BaseMessage
{
    void Reset()
    {
        ThisCallFunction1( "Reset", this );
    }
}

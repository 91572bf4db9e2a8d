/*
 * Relays Start to each registered script's Lua Start with this component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaStart : BaseMessage
{
    void Start()
    {
        ThisCallFunction1( "Start", this );
    }
}

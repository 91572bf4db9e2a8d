/*
 * Relays Update to each registered script's Lua Update every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaUpdate : BaseMessage
{
    void Update()
    {
        ThisCallFunction1( "Update", this );
    }
}

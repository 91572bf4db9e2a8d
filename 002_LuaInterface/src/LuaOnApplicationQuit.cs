/*
 * Relays OnApplicationQuit to Lua, passing this component as the only argument.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnApplicationQuit : BaseMessage
{
    void OnApplicationQuit()
    {
        ThisCallFunction1( "OnApplicationQuit", this );
    }
}

/*
 * Relays OnLevelWasLoaded to Lua with this component and the level index.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnLevelWasLoaded : BaseMessage
{
    void OnLevelWasLoaded(int iLevel)
    {
        ThisCallFunction2( "OnLevelWasLoaded", this, iLevel );        
    }
}

/*
 * Relays OnAnimatorIK to Lua with this component and the layer index.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnAnimatorIK : BaseMessage
{
    void OnAnimatorIK(int iLayerIndex)
    {
        ThisCallFunction( "OnAnimatorIK", this, iLayerIndex );        
    }
}

/*
 * Relays OnParticleCollision to Lua with this component and the other GameObject.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LuaOnParticleCollision : BaseMessage
{
    void OnParticleCollision(GameObject other)
    {
        ThisCallFunction( "OnParticleCollision", this, other );        
    }
}

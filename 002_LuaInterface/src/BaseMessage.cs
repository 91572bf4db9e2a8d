/*
 * Base for the per-message components: each subclass hooks one Unity callback and relays it by
 * function name to every LuaScript in m_LuaScriptList, which then calls the matching Lua function
 * of each module it has loaded. LuaScript.InitScript adds a subclass component and registers
 * itself through AddScript, and LuaScript.Release unregisters itself through RemoveScript. The
 * numbered ThisCallFunction variants differ only in how arguments are passed, each walking the
 * list in order and delegating to the method of the same arity on LuaScript.
 */
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;

public class BaseMessage : MonoBehaviour
{
    /// <summary>
    /// Listeners in call order; Add does not filter duplicates, so a script added twice is called
    /// twice, and an empty list drops the message.
    /// </summary>
    public List<LuaScript> m_LuaScriptList = new List<LuaScript>();

    public void AddScript( LuaScript script )
    {         
        m_LuaScriptList.Add( script );
    }

    public void RemoveScript( LuaScript script )
    {
        m_LuaScriptList.Remove( script );
    }

    /// <summary>
    /// Params form; the argument array built at the call site is passed through unchanged.
    /// </summary>
    public void ThisCallFunction( string sFunc, params object[] args )
    {        
        ThisCallFunctionNoGC( sFunc, args );
    }

    public void ThisCallFunctionNoGC( string sFunc, object[] args )
    {
        List<LuaScript> scriptList = m_LuaScriptList;

        for( int iI = 0; iI < scriptList.Count; ++iI )
        {
            LuaScript script = scriptList[iI];
            script.ThisCallFunctionNoGC( sFunc, args );
        }
    }

    /// <summary>
    /// The fixed-arity variants pass their arguments straight to the matching LuaScript method,
    /// with no object array.
    /// </summary>
    public void ThisCallFunction0(string sFunc)
    {
        List<LuaScript> scriptList = m_LuaScriptList;

        for (int iI = 0; iI < scriptList.Count; ++iI)
        {
            LuaScript script = scriptList[iI];
            script.ThisCallFunction0(sFunc);
        }
    }

    public void ThisCallFunction1(string sFunc, object args1)
    {
        List<LuaScript> scriptList = m_LuaScriptList;

        for (int iI = 0; iI < scriptList.Count; ++iI)
        {
            LuaScript script = scriptList[iI];
            script.ThisCallFunction1(sFunc, args1);
        }
    }

    public void ThisCallFunction2(string sFunc, object args1, object args2)
    {
        List<LuaScript> scriptList = m_LuaScriptList;

        for (int iI = 0; iI < scriptList.Count; ++iI)
        {
            LuaScript script = scriptList[iI];
            script.ThisCallFunction2(sFunc, args1, args2);
        }
    }

    public void ThisCallFunction3(string sFunc, object args1, object args2, object args3)
    {
        List<LuaScript> scriptList = m_LuaScriptList;

        for (int iI = 0; iI < scriptList.Count; ++iI)
        {
            LuaScript script = scriptList[iI];
            script.ThisCallFunction3(sFunc, args1, args2, args3);
        }
    }

    public void ThisCallFunction4(string sFunc, object args1, object args2, object args3, object args4)
    {
        List<LuaScript> scriptList = m_LuaScriptList;

        for (int iI = 0; iI < scriptList.Count; ++iI)
        {
            LuaScript script = scriptList[iI];
            script.ThisCallFunction4(sFunc, args1, args2, args3, args4);
        }
    }
}

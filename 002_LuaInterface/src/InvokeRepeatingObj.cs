/*
 * Repeating counterpart to the one-shot invoke. AddInvokeRepeating stores a key, and
 * DoInvokeRepeating runs after the delay and then every repeatRate seconds, each time handing the
 * key to a Lua module.
 */
using UnityEngine;

public class InvokeRepeatingObj : MonoBehaviour
{
    string m_Key;

    public void AddInvokeRepeating(string k, float time, float repeatRate)
    {
        m_Key = k;
        InvokeRepeating("DoInvokeRepeating", time, repeatRate);
    }

    public void DoInvokeRepeating()
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy L = LuaProxy.GetInstance();
            L.Require("libs.invokerepeating");

            L.CallFunction("libs.invokerepeating.DoInvokeRepeating", m_Key);
        }
    }

    public void CanceInvokeObj()
    {
        CancelInvoke("DoInvokeRepeating");
    }

    /// <summary>
    /// The Lua module's Destroy function receives the same key even when repeating was already
    /// cancelled, and is skipped if no LuaProxy exists.
    /// </summary>
    public void OnDestroy()
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy L = LuaProxy.GetInstance();
            L.Require("libs.invokerepeating");

            L.CallFunction("libs.invokerepeating.Destroy", m_Key);
        }
    }
}

/*
 * Runs one delayed callback into Lua. AddInvoke stores a key and schedules DoInvoke, which passes
 * the key to the invoke manager module if a LuaProxy exists.
 */
using UnityEngine;

public class InvokeObj : MonoBehaviour
{
    string m_Key;

    public void AddInvoke(string k, float time)
    {
        m_Key = k;
        Invoke("DoInvoke", time);
    }

    public void DoInvoke()
    {
        if (LuaProxy.HasInstance())
        {
            LuaProxy L = LuaProxy.GetInstance();
            L.Require("libs.invokemgr");

            L.CallFunction("libs.invokemgr.DoInvoke", m_Key);
        }
    }

    public void CanceInvokeObj()
    {
        try
        {
            CancelInvoke("DoInvoke");
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }
}

/*
 * On Awake, loads the configured Lua module and calls the named function once with the three
 * assigned GameObjects. Nothing happens if no LuaProxy exists yet.
 */
using UnityEngine;

/* 只有一次调用，没有其他方法
 */
public class LuaCall3Gameobject : MonoBehaviour
{
    public string m_RequireName;
    public string m_FuncName;

    public GameObject go1;
    public GameObject go2;
    public GameObject go3;

    void Awake()
    {
        if (!LuaProxy.HasInstance())
        {
            return;
        }
        LuaProxy L = LuaProxy.GetInstance();
        L.Require(m_RequireName);
        L.CallFunction3(m_FuncName, go1, go2, go3);
    }
}

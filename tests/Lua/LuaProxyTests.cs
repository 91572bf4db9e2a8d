/*
 * Exercises LuaProxy on a VM that has loaded t4.calls. It covers calls by dotted name, DoString
 * and table reads, and the disposer queue that frees Lua references a frame later. It also covers
 * Reset, which puts a new LuaProxy instance in place.
 */
using System;
using System.Collections.Specialized;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>
/// The Lua VM as LuaProxy runs it (tests/data/lua/t4/calls.lua).
/// </summary>
public class LuaProxyTests : LuaTest
{
    readonly LuaProxy m_Lua;

    public LuaProxyTests()
    {
        m_Lua = LuaProxy.GetInstance();
        m_Lua.Require("t4.calls");
    }

    /// <summary>
    /// Returns element 1, the Lua function's first result; element 0 is the status that the Pair
    /// assert shows as true.
    /// </summary>
    object Call(string name, params object[] args)
    {
        return m_Lua.CallFunctionNoGCWithReturn(name, args)[1];
    }

    [Fact]
    public void CallsByDottedNameWithArgumentsAndResults_DoStringAndTableDict()
    {
        m_Lua.CallFunction("t4.calls.Record", 2.5, "b");
        Assert.Equal("2:2.5,b", Call("t4.calls.Got"));
        Assert.Equal(new object[] { true, 5.0, "23" }, m_Lua.CallFunctionNoGCWithReturn("t4.calls.Pair", new object[] { 2, 3 }));
        Assert.Null(m_Lua.CallFunctionNoGCWithReturn("t4.calls.Missing", new object[0]));

        m_Lua.DoString("t4.calls.count = t4.calls.count + 1");
        ListDictionary dict = m_Lua.GetTableDict("t4.calls");
        // The increment gives 4.0, so count started at 3; Lua numbers come back as double.
        Assert.Equal(4.0, dict["count"]);
        Assert.Equal("calls", dict["name"]);
        Assert.IsType<LuaFunction>(dict["Pair"]);
    }

    [Fact]
    public void TheDisposerReleasesDisposedReferencesOnTheNextFrame()
    {
        Call("t4.calls.Pair", 1, 2);
        LuaFunction func = m_Lua.m_GlobalFunc["t4.calls.Pair"];
        m_Lua.AddDispose(new IntPtr(1), 1);
        Assert.DoesNotContain(m_Lua.m_RefList, r => r.L == new IntPtr(1));

        m_Lua.DisposeAll();
        func.Dispose();
        LuaRef queued = m_Lua.m_RefList.Peek();
        // Right after Dispose the registry reference still holds a function, because it waits in
        // m_RefList until the next frame.
        Assert.Equal(LuaTypes.LUA_TFUNCTION, RegistryType(queued.reference));
        Engine.Step();

        Assert.True(m_Lua.IsDisposedAll());
        Assert.NotEqual(LuaTypes.LUA_TFUNCTION, RegistryType(queued.reference));
    }

    /// <summary>
    /// Pushes the registry entry, reads its type and pops it again; settop(-2) drops exactly the
    /// one pushed value, leaving the stack as it was.
    /// </summary>
    LuaTypes RegistryType(int reference)
    {
        IntPtr L = m_Lua.GetLuaStatePtr();
        LuaDLL.lua_getref(L, reference);
        LuaTypes type = LuaDLL.lua_type(L, -1);
        LuaDLL.lua_settop(L, -2);
        return type;
    }

    [Fact]
    public void ResetRebuildsTheVMThirtyFramesLaterAndTellsTheNewOne()
    {
        m_Lua.Reset("relogin", "a=1");
        // After 25 frames the old instance is still current; the rebuild comes within 10 more
        // frames, thirty after Reset.
        Engine.RunFrames(25);
        Assert.Same(m_Lua, LuaProxy.GetInstance());

        Assert.True(Engine.RunUntil(() => Logged("OnLuaReset relogin a=1"), 10));
        LuaProxy lua = LuaProxy.GetInstance();
        Assert.NotSame(m_Lua, lua);
        // The new VM has not loaded t4.calls, so the call finds no function and returns null.
        Assert.Null(lua.CallFunctionNoGCWithReturn("t4.calls.Pair", new object[] { 2, 3 }));
        Assert.NotNull(GameObject.Find("LuaDisposer"));
    }

    [Fact]
    public void AResetForAScriptErrorReloadsTheStartScene_WhoseVersionCheckStartsLuaAgain()
    {
        m_Lua.Reset("scripterr", string.Empty);

        Assert.True(Engine.RunUntil(() => { lock (m_Log) return m_Log.FindAll(s => s == "libs.resmgr.OnVersionCheck").Count == 2; }, 3000), string.Join("\n", m_Log));
        LuaProxy lua = LuaProxy.GetInstance();
        Assert.NotSame(m_Lua, lua);
        Assert.Null(lua.CallFunctionNoGCWithReturn("t4.calls.Pair", new object[] { 2, 3 }));
    }
}

/*
 * Binds Lua modules to GameObjects with BindScript and reads each module's own log. BindScript
 * adds relay components: for t4.mover a LuaUpdate but no LuaFixedUpdate. A failing message handler
 * is only logged while the other bound modules keep running. A failing Awake makes BindScript
 * throw. LuaCall3Gameobject calls its function when its object becomes active.
 */
using System.Linq;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>
/// Lua-bound objects: Lua modules bound to GameObjects (tests/data/lua/t4/mover.lua, broken.lua, badawake.lua,
/// three.lua).
/// </summary>
public class LuaScriptTests : LuaTest
{
    [Fact]
    public void BoundModuleGetsTheObjectsMessagesThroughTheRelays_LuaCall3GameobjectCallsOnce()
    {
        LuaProxy lua = LuaProxy.GetInstance();
        GameObject go = new GameObject("hero");
        lua.BindScript(go, "t4.mover");
        Assert.NotNull(go.GetComponent<LuaUpdate>());
        Assert.Null(go.GetComponent<LuaFixedUpdate>());

        Engine.RunFrames(3);
        go.SendMessage("OnTriggerEnter", new GameObject("wall").AddComponent<BoxCollider>());
        Object.Destroy(go);
        Engine.Step();
        // RunFrames(3) plus the Step make four frames, hence updates 4, and the destroy in the
        // last frame brings OnDestroy.
        Assert.Equal("Awake hero, Start, OnTriggerEnter wall, OnDestroy; updates 4", lua.CallFunctionNoGCWithReturn("t4.mover.Log", new object[0])[1]);

        GameObject holder = new GameObject("holder");
        // The holder stays inactive while its fields are set, so the call made on activation sees
        // go1 and go2; the third object is left unset and reaches Lua as nil.
        holder.SetActive(false);
        LuaCall3Gameobject call = holder.AddComponent<LuaCall3Gameobject>();
        call.m_RequireName = "t4.three";
        call.m_FuncName = "t4.three.Bind";
        call.go1 = new GameObject("a");
        call.go2 = new GameObject("b");
        holder.SetActive(true);
        Assert.Equal("a,b,nil", lua.CallFunctionNoGCWithReturn("t4.three.Names", new object[0])[1]);
    }

    [Fact]
    public void AFailingMessageIsLoggedAndTheOtherModulesStillRun_AFailingAwakeStopsTheBinding()
    {
        LuaProxy lua = LuaProxy.GetInstance();
        GameObject go = new GameObject("hero");
        lua.BindScript(go, "t4.broken");
        lua.BindScript(go, "t4.mover");

        Engine.RunFrames(2);

        Assert.EndsWith("updates 2", (string)lua.CallFunctionNoGCWithReturn("t4.mover.Log", new object[0])[1]);
        // Each of the two frames logs one error whose text starts with the failing function's name
        // and a newline.
        Assert.Equal(2, m_Log.Count(l => l.StartsWith("t4.broken.Update\n") && l.Contains("broken update")));

        Assert.Throws<LuaScriptException>(() => lua.BindScript(new GameObject("other"), "t4.badawake"));
        Assert.Contains(m_Log, l => l.StartsWith("LuaScript Init Error t4.badawake.Awake"));
    }

    [Fact]
    public void AModuleWithAnArrayEntryStillGetsItsMessages()
    {
        LuaProxy lua = LuaProxy.GetInstance();
        lua.Require("t4.mover");
        lua.DoString("t4.mover[1] = 'first'");
        GameObject go = new GameObject("hero");
        lua.BindScript(go, "t4.mover");

        Assert.NotNull(go.GetComponent<LuaUpdate>());
        Assert.StartsWith("Awake hero", (string)lua.CallFunctionNoGCWithReturn("t4.mover.Log", new object[0])[1]);
    }
}

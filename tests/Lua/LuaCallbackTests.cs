/*
 * Registers C# event sources with Lua modules and checks what the Lua side recorded. The first
 * test fires a click, a press, a button delegate, a tap gesture and a centering. It then compares
 * the fourth comma-separated field of the callback helper's debug info before and after a
 * destroyed object and a full GC. The second test runs frames around destroying an object and
 * reads the record kept by t4.life.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Callbacks from C# to Lua (tests/data/lua/t4/ui.lua, life.lua).
/// </summary>
public class LuaCallbackTests : LuaTest
{
    [Fact]
    public void ListenersDelegatesTouchHandlersAndSetDelegateReachLua()
    {
        LuaProxy lua = LuaProxy.GetInstance();
        GameObject go = new GameObject("btn");
        UIButton button = new GameObject("ok").AddComponent<UIButton>();
        UICenterOnChild center = new GameObject("center").AddComponent<UICenterOnChild>();
        lua.Require("t4.ui");
        lua.CallFunction3("t4.ui.Listen", go, button, center);

        UICamera.Notify(go, "OnClick", null);
        UICamera.Notify(go, "OnPress", true);
        UICamera.Notify(button.gameObject, "OnClick", null);
        EasyTouch.RaiseSimpleTap(new Gesture());
        center.CenterOn(go.transform);

        // CallFunctionNoGCWithReturn puts a status first, as LuaProxyTests' {true, 5.0, "23"}
        // shows, so the function's first result sits at index 1.
        Assert.Equal("click btn; press true; delegate ok; tap 0; center btn", lua.CallFunctionNoGCWithReturn("t4.ui.Got", new object[0])[1]);

        // A full GC drops the callbacks of objects that were destroyed.
        int before = int.Parse(LuaCallbackHelper.GetInstance().GetDebugInfo().Split(',')[3]);
        Object.Destroy(go);
        // Destroy only takes effect at the end of a frame, so a step is needed before the GC can
        // see the object gone.
        Engine.Step();
        GCCollect.GC(true);
        Assert.True(int.Parse(LuaCallbackHelper.GetInstance().GetDebugInfo().Split(',')[3]) < before);
    }

    [Fact]
    public void LifetimeHelpersReportToLuaAndUnregisterWhenTheObjectGoes()
    {
        LuaProxy lua = LuaProxy.GetInstance();
        GameObject go = new GameObject("hero");
        lua.Require("t4.life");
        lua.CallFunction1("t4.life.Setup", go);

        Engine.RunFrames(10);
        Object.Destroy(go);
        Engine.Step();
        Engine.RunFrames(5);

        string[] got = ((string)lua.CallFunctionNoGCWithReturn("t4.life.Got", new object[0])[1]).Split("; ");
        Assert.Equal(1, got.Count(s => s == "invoke once"));
        Assert.Equal(1, got.Count(s => s == "timer"));
        Assert.InRange(got.Count(s => s == "repeat tick"), 3, 5);
        Assert.Equal("gc 7", got.Last());
        Assert.Equal("false false false false", lua.CallFunctionNoGCWithReturn("t4.life.Left", new object[0])[1]);
    }
}

/*
 * Passes GameObjects, UI widgets, a texture and an unpacking Datapack to t4.wrap. It checks both
 * the string the script returns and the changes it made on the C# side. The second test checks
 * that the fast paths turn a destroyed GameObject and a short unpack into LuaScriptException
 * messages.
 */
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>
/// Fast Lua bindings: the LuaWrap fast paths, and CLib and LuaTool, called from Lua (tests/data/lua/t4/wrap.lua).
/// </summary>
public class LuaWrapTests : LuaTest
{
    [Fact]
    public void FastPathsAndStaticCallsWorkFromLua()
    {
        LuaProxy lua = LuaProxy.GetInstance();
        GameObject root = new GameObject("root");
        GameObject a = new GameObject("a");
        a.transform.parent = root.transform;
        new GameObject("b").transform.parent = a.transform;
        root.AddComponent<ChildTable>();
        UILabel label = new GameObject("label").AddComponent<UILabel>();
        UITexture tex = new GameObject("tex").AddComponent<UITexture>();
        Texture2D texture = new Texture2D(2, 2);
        Datapack pack = Datapack.GetPackInst();
        pack.PacketPrepare();
        pack.PackLong(42);
        Datapack unpack = Datapack.GetUnpackInst();
        // The unpacker reads the bytes the packer just wrote, so the 42 packed here is the 42 in
        // the returned string.
        unpack.RefForUnpack(pack.GetPackData());
        lua.Require("t4.wrap");

        object[] r = lua.CallFunctionNoGCWithReturn("t4.wrap.Run", new object[] { root, label, tex, texture, unpack });

        Assert.Equal("b 2 root false/true/true/1 42 4", r[1]);
        Assert.Equal(new Vector3(1, 2, 3), a.transform.localPosition);
        // Find returns b, which the script's reparenting moved from under a to directly under
        // root.
        Assert.Same(root.transform, root.transform.Find("b").parent);
        Assert.Equal("hi", label.text);
        Assert.Same(texture, tex.mainTexture);
    }

    [Fact]
    public void FastPathsRaiseLuaErrorsForDestroyedObjectsAndBadReads()
    {
        LuaProxy lua = LuaProxy.GetInstance();
        GameObject go = new GameObject("gone");
        lua.Require("t4.wrap");
        lua.CallFunction1("t4.wrap.Keep", go);
        Object.DestroyImmediate(go);

        Assert.Contains("The GameObject is destroyed", Assert.Throws<LuaScriptException>(() => lua.CallFunction0("t4.wrap.UseKept")).Message);
        lua.GetTranslator().clearDestroyedObject();
        // The same error is expected after clearDestroyedObject as before it.
        Assert.Contains("The GameObject is destroyed", Assert.Throws<LuaScriptException>(() => lua.CallFunction0("t4.wrap.UseKept")).Message);

        Datapack empty = Datapack.GetUnpackInst();
        // Four zero bytes make the read in t4.wrap.Short fail with an UnpackShort Error message.
        empty.RefForUnpack(new byte[4]);
        Assert.Contains("UnpackShort Error", Assert.Throws<LuaScriptException>(() => lua.CallFunction1("t4.wrap.Short", empty)).Message);
    }
}

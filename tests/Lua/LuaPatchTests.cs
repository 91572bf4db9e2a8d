using System.IO;
using System.Linq;
using System.Text;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>
/// Script loading: require served from the script packages (tests/data/lua/t4/ns, t4/pkg).
/// </summary>
public class LuaPatchTests : LuaTest
{
    [Fact]
    public void RequireLoadsModulesIntoTheirNamespaceTables_PackagesThroughInit()
    {
        LuaProxy lua = LuaProxy.GetInstance();
        lua.Require("t4.ns.mod");
        lua.Require("t4.pkg");

        Assert.Equal("mod", lua.CallFunctionNoGCWithReturn("t4.ns.mod.Name", new object[0])[1]);
        Assert.Equal("pkg", lua.CallFunctionNoGCWithReturn("t4.pkg.Name", new object[0])[1]);
        Assert.Throws<LuaScriptException>(() => lua.Require("t4.nothing"));
    }

    [Fact]
    public void BytecodeIsServedAsItIs_AnEntryThatDoesNotDecryptDropsTheData()
    {
        LuaProxy lua = LuaProxy.GetInstance();
        new GameObject("UI Root");
        byte[] bytecode = { 0x1B, (byte)'L', (byte)'J', 1, 2, 3 };
        File.WriteAllBytes(LuaPatch.GetScriptPath(), bytecode.Concat(Encoding.ASCII.GetBytes("not DES!")).ToArray());
        File.WriteAllText(LuaPatch.GetScriptInfoPath(), "{\"t4.bc\": {\"pos\": \"0,6\"}, \"t4.bad\": {\"pos\": \"6,8\"}}");
        LuaPatch.Reset();

        Assert.Equal(bytecode, LuaPatch.GetScript("t4.bc"));
        lua.DoString("function t4none() return t4 == nil end");
        Assert.Equal(true, lua.CallFunctionNoGCWithReturn("t4none", new object[0])[1]);

        Assert.Throws<LuaScriptException>(() => lua.Require("t4.bad"));
        Assert.False(File.Exists(LuaPatch.GetScriptPath()));
        Assert.Equal((UIAlertView.OnClickClose)LuaPatch.OnLoadScriptDataError, UIAlertView.m_OnClickClose);
    }
}

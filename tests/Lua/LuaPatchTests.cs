/*
 * Tests script loading through LuaPatch: modules and packages resolve through require, and an
 * unknown name throws. A hand-built script package is read back through its pos index, and a
 * failing entry removes the package file.
 */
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
    public void BytecodeIsServedAsItIsAndRuns_AnEntryThatDoesNotDecryptDropsTheData()
    {
        LuaProxy lua = LuaProxy.GetInstance();
        new GameObject("UI Root");
        string dump = Path.Combine(m_Dir, "bc.out");
        lua.DoString("local f = io.open([[" + dump + "]], 'wb') f:write(string.dump(function() return 'bc' end)) f:close()");
        byte[] bytecode = File.ReadAllBytes(dump);
        // The package is the bytecode followed by eight ASCII bytes. In the index, t4.bc's pos
        // starts at 0 with the bytecode's length, and t4.bad's starts right after it with 8.
        File.WriteAllBytes(LuaPatch.GetScriptPath(), bytecode.Concat(Encoding.ASCII.GetBytes("not DES!")).ToArray());
        File.WriteAllText(LuaPatch.GetScriptInfoPath(), "{\"t4.bc\": {\"pos\": \"0," + bytecode.Length + "\"}, \"t4.bad\": {\"pos\": \"" + bytecode.Length + ",8\"}}");
        // Reset comes after both files are rewritten, so LuaPatch reads the new package and index.
        LuaPatch.Reset();

        Assert.Equal(bytecode, LuaPatch.GetScript("t4.bc"));
        lua.DoString("function t4bc() return require('t4.bc'), t4 == nil end");
        object[] ret = lua.CallFunctionNoGCWithReturn("t4bc", new object[0]);
        Assert.Equal("bc", ret[1]);
        // The second result, t4 == nil, shows that requiring the bytecode created no t4 table.
        Assert.Equal(true, ret[2]);

        Assert.Throws<LuaScriptException>(() => lua.Require("t4.bad"));
        Assert.False(File.Exists(LuaPatch.GetScriptPath()));
        Assert.Equal((UIAlertView.OnClickClose)LuaPatch.OnLoadScriptDataError, UIAlertView.m_OnClickClose);
    }
}

using Xunit;

public class LuaProxyTests : LuaTest
{
    [Fact]
    public void CallsLuaByDottedNameWithArgumentsAndResults()
    {
        LuaProxy lua = LuaProxy.GetInstance();
        lua.DoString("test = { add = function(a, b) return a + b end }");

        object[] r = lua.CallFunctionNoGCWithReturn("test.add", new object[] { 2, 3 });

        Assert.Equal(5.0, r[1]);
    }
}

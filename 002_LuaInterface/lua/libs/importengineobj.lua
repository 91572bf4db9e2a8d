-- libs.importengineobj: the first module the Lua VM loads (LuaProxy.PreStart). It imports the C#
-- types the Lua side uses as globals, and loads libs.resmgr, whose hooks the version checkers call
-- by name right after the VM starts, without a require of their own.
VersionChecker = luanet.import_type("VersionChecker")

require "libs.resmgr"

-- LuaProxy.RealReset calls this by name in the new VM with the reason and arguments of the reset.
function OnLuaReset(sReason, sArgs)
	print("OnLuaReset " .. sReason .. " " .. sArgs)
end

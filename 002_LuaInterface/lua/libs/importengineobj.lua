-- libs.importengineobj: the first module the Lua VM loads (LuaProxy.PreStart). It imports the C#
-- types the Lua side uses as globals, and loads libs.resmgr, whose hooks the version checkers call
-- by name right after the VM starts, without a require of their own.
VersionChecker = luanet.import_type("VersionChecker")

require "libs.resmgr"

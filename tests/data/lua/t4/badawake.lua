-- Test module (LuaScriptTests): its Awake fails.
function t4.badawake.Awake(script)
	error("no awake")
end

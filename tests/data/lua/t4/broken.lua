-- Test module (LuaScriptTests): its Update fails every frame.
function t4.broken.Update(relay)
	error("broken update")
end

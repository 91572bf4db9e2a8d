-- Test module (LuaPatchTests): defines into t4.ns.mod without making the tables itself.
function t4.ns.mod.Name()
	return "mod"
end

-- Test module (LuaScriptTests): what LuaCall3Gameobject calls.
function t4.three.Bind(go1, go2, go3)
	t4.three.names = go1.name .. "," .. go2.name .. "," .. tostring(go3)
end

function t4.three.Names()
	return t4.three.names
end

-- t10.capture: wraps a function that C# calls by name so that a test can read back the arguments of
-- its last call; the wrapped function still runs.
t10.capture.last = {}

function t10.capture.Hook(sModule, sPath)
	require(sModule)
	local parent, key = _G, nil
	for part in string.gmatch(sPath, "[^%.]+") do
		if key ~= nil then
			parent = parent[key]
		end
		key = part
	end
	local f = parent[key]
	parent[key] = function(...)
		t10.capture.last[sPath] = { ... }
		return f(...)
	end
end

function t10.capture.Arg(sPath, i)
	local args = t10.capture.last[sPath]
	return args and args[i]
end

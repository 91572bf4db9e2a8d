-- Test module (LuaProxyTests): records what C# calls it with, returns results, fails on purpose.
local CLib = luanet.import_type("CLib")

t4.calls.got = {}
t4.calls.name = "calls"
t4.calls.count = 3

function t4.calls.Record(...)
	local parts = {}
	for i = 1, select("#", ...) do
		parts[i] = tostring((select(i, ...)))
	end
	table.insert(t4.calls.got, select("#", ...) .. ":" .. table.concat(parts, ","))
end

function t4.calls.Got()
	return table.concat(t4.calls.got, " ")
end

function t4.calls.Pair(a, b)
	return a + b, a .. b
end

function t4.calls.Fail(s)
	error("bad " .. s)
end

function t4.calls.Throw()
	return CLib.GBKLen(nil)
end

function t4.calls.Keep(o)
	t4.calls.kept = o
end

function t4.calls.Drop(o)
end

function t4.calls.Get(k)
	return t4.calls[k]
end

-- Test module (LuaProxyTests): records what C# calls it with and returns results.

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

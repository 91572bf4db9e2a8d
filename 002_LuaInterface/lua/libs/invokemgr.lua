-- libs.invokemgr: the Lua side of InvokeObj. InvokeObj calls DoInvoke by name with its key when the
-- delay is over; the key's function runs once and is dropped.
libs.invokemgr.m_List = {}	-- [key] = function(sKey)

function libs.invokemgr.DoInvoke(sKey)
	local f = libs.invokemgr.m_List[sKey]
	libs.invokemgr.m_List[sKey] = nil
	if f then
		f(sKey)
	end
end

-- libs.invokerepeating: the Lua side of InvokeRepeatingObj. It calls DoInvokeRepeating by name with
-- its key at every repeat, and Destroy when its object is gone.
libs.invokerepeating.m_List = {}	-- [key] = function(sKey)

function libs.invokerepeating.DoInvokeRepeating(sKey)
	local f = libs.invokerepeating.m_List[sKey]
	if f then
		f(sKey)
	end
end

function libs.invokerepeating.Destroy(sKey)
	libs.invokerepeating.m_List[sKey] = nil
end

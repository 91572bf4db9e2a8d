-- prop: the property callbacks that Lua keeps for an object's lifetime. CBDestory calls RemovePropCB
-- by name for each one it recorded when its object is destroyed.
prop.m_CB = {}	-- [index][property name][key] = function

function prop.RemovePropCB(iIdx, sPropName, sKey)
	local props = prop.m_CB[iIdx]
	if props and props[sPropName] then
		props[sPropName][sKey] = nil
	end
end

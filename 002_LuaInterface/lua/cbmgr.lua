-- cbmgr: the callbacks that Lua keeps for an object's lifetime. CBDestory calls RemoveCB by name for
-- each one it recorded when its object is destroyed.
cbmgr.m_CB = {}	-- [manager name][callback name][key] = function

function cbmgr.RemoveCB(sMgrName, sCBName, sKeyName)
	local mgr = cbmgr.m_CB[sMgrName]
	if mgr and mgr[sCBName] then
		mgr[sCBName][sKeyName] = nil
	end
end

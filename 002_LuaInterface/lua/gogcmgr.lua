-- gogcmgr: what Lua keeps for an object that carries a GoGC (CLib.AddGoGC). GoGC calls OnGC by name
-- with its index when the object is destroyed; the entry's function runs once and is dropped.
gogcmgr.m_List = {}	-- [index] = function(iIdx)

function gogcmgr.OnGC(iIdx)
	local f = gogcmgr.m_List[iIdx]
	gogcmgr.m_List[iIdx] = nil
	if f then
		f(iIdx)
	end
end

-- libs.resmgr: the hooks C# calls by name: the end of the version check (VersionChecker,
-- VersionChecker2) and the server info refresh (SrvInfoRefresher).
function libs.resmgr.OnVersionCheck()
	print("libs.resmgr.OnVersionCheck")
end

function libs.resmgr.OnVersionCheck2()
	print("libs.resmgr.OnVersionCheck2")
end

function libs.resmgr.OnDownloadServerList()
	print("server list " .. tostring(VersionChecker.m_ServerList))
end

function libs.resmgr.OnDownloadGongGao()
	print("notice " .. tostring(VersionChecker.m_GongGao))
end

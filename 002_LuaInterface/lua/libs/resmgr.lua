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

-- The resource hooks (ResourceManager, ResourceLoader, AsyncTask): an asynchronous load that
-- finished, failed or whose loader went away, a level loaded, and queued tasks.
function libs.resmgr.OnAsyncGetResource(sPath)
	print("libs.resmgr.OnAsyncGetResource " .. sPath)
end

function libs.resmgr.OnAsyncGetResourceFailed(sPath)
	print("libs.resmgr.OnAsyncGetResourceFailed " .. sPath)
end

function libs.resmgr.OnAsyncGetResourceRemoved(sPath)
	print("libs.resmgr.OnAsyncGetResourceRemoved " .. sPath)
end

function libs.resmgr.IsNeedLoadLevel(sSceneName)
	return true
end

function libs.resmgr.OnMyLevelLoad(sSceneName, iLoadIdx, bIsAsync)
	print("libs.resmgr.OnMyLevelLoad " .. sSceneName .. " " .. tostring(iLoadIdx) .. " " .. tostring(bIsAsync))
end

function libs.resmgr.OnAsyncTask(idx)
	print("libs.resmgr.OnAsyncTask " .. tostring(idx))
end

-- The device hooks: a photo picked (SelectPhoto), a QR code image made (Create2DCode), a scan
-- ended (Scan2dCode) and a voice picked (SelectYuYin); files arrive as byte arrays.
function libs.resmgr.OnSelectPhoto(idx, sFileName, bs)
	print("libs.resmgr.OnSelectPhoto " .. idx .. " " .. sFileName .. " " .. bs.Length .. " bytes")
end

function libs.resmgr.OnCreate2dCodeEnd(sUrl, sFileName, bs, sType)
	print("libs.resmgr.OnCreate2dCodeEnd " .. sUrl .. " " .. sFileName .. " " .. bs.Length .. " bytes " .. sType)
end

function libs.resmgr.OnScanEnd(sResult)
	print("libs.resmgr.OnScanEnd " .. tostring(sResult))
end

function libs.resmgr.OnSelectVoice(idx, sFileName, bs)
	print("libs.resmgr.OnSelectVoice " .. idx .. " " .. sFileName .. " " .. bs.Length .. " bytes")
end

-- The answer to a WWWTask request (WWWTask.StartWWWTask(sUrl, idx, form)): the finished WWW, or
-- nil when it failed.
function libs.resmgr.OnWWWTask(idx, www)
	if www == nil then
		print("libs.resmgr.OnWWWTask " .. idx .. " nil")
	else
		print("libs.resmgr.OnWWWTask " .. idx .. " " .. www.text)
	end
end

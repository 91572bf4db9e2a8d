-- libs.net: the game-server link's events, which Connection calls by name with itself (OnEvent, and
-- OnPacketArrived with the list of one receive when Connection.m_OnPacketArrivedList is set). A
-- packet waits in the connection's unpack Datapack; its body, once decrypted, starts with the
-- message id (a long; the heartbeat's is Connection.C2GS_HEARTBEAT, -1). Game modules read the rest
-- in the handler they put in libs.net.m_Handlers[id].
libs.net.m_Handlers = libs.net.m_Handlers or {}

function libs.net.OnConnected(conn)
	print("libs.net.OnConnected " .. conn:GetIP() .. ":" .. conn:GetPort())
end

function libs.net.OnConnectFailed(conn)
	print("libs.net.OnConnectFailed " .. conn:GetIP() .. ":" .. conn:GetPort())
end

function libs.net.OnDisconnected(conn)
	print("libs.net.OnDisconnected")
end

function libs.net.OnPacketArrived(conn, list)
	local pack = conn:GetUnpackInst()
	if list == nil then
		libs.net.Dispatch(conn, pack)
		return
	end
	for i = 0, list.Count - 1 do
		pack:RefForUnpack(list[i])
		libs.net.Dispatch(conn, pack)
	end
end

function libs.net.Dispatch(conn, pack)
	pack:DecryptData()
	local id = pack:UnpackLong()
	local handler = libs.net.m_Handlers[id]
	if handler then
		handler(conn, pack)
	end
end

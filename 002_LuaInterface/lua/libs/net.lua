-- libs.net: the game-server link's events, which Connection calls by name with itself (OnEvent, and
-- OnPacketArrived with the list of one receive when Connection.m_OnPacketArrivedList is set; without
-- it the packet waits in the connection's unpack Datapack).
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
	print("libs.net.OnPacketArrived")
end

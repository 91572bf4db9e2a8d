-- t6.net: drives the game-server link as the game's scripts do (tests/Net/ConnectionTests).
require "libs.net"
Connection = luanet.import_type("Connection")

function t6.net.Connect(port, second)
	local conn
	if second then
		conn = Connection.NewInstance2()
	else
		conn = Connection.NewInstance()
	end
	conn:ConnectTCP("127.0.0.1", "", tostring(port))
	return conn
end

-- Sends message id, then count, then the longs 1, 2, ... count; returns the packet's length.
function t6.net.Send(conn, id, count)
	local pack = conn:GetPackInst()
	pack:PacketPrepare()
	pack:PackLong(id)
	pack:PackLong(count)
	for i = 1, count do
		pack:PackLong(i)
	end
	pack:EncryptData()
	local data = pack:GetPackData()
	conn:SendData(data)
	return data.Length
end

-- The game server's hello: the client's address as a short length and a string.
libs.net.m_Handlers[0] = function(conn, pack)
	print("t6.net hello " .. pack:UnpackString(pack:UnpackShort()))
end

libs.net.m_Handlers[1001] = function(conn, pack)
	local n, sum = pack:UnpackLong(), 0
	for i = 1, n do
		sum = sum + pack:UnpackLong()
	end
	print("t6.net 1001 " .. n .. " " .. sum)
end

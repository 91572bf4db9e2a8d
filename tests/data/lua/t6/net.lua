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

-- Reads each packet as the game's scripts do: decrypted, then the message id (a long) and its values.
function libs.net.OnPacketArrived(conn, list)
	local pack = conn:GetUnpackInst()
	if list == nil then
		t6.net.Read(pack)
		return
	end
	for i = 0, list.Count - 1 do
		pack:RefForUnpack(list[i])
		t6.net.Read(pack)
	end
end

function t6.net.Read(pack)
	pack:DecryptData()
	local id = pack:UnpackLong()
	if id == 0 then
		-- The game server's hello: the client's address as a short length and a string.
		print("t6.net hello " .. pack:UnpackString(pack:UnpackShort()))
	elseif id == 1001 then
		local n, sum = pack:UnpackLong(), 0
		for i = 1, n do
			sum = sum + pack:UnpackLong()
		end
		print("t6.net 1001 " .. n .. " " .. sum)
	end
end

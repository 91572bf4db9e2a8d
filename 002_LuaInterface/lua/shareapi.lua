-- shareapi: the device's answer to a share (ShareAPI.OnShare).
function shareapi.OnShare(sResult)
	print("shareapi.OnShare " .. tostring(sResult))
end

-- gameplatform: the channel SDK callbacks. The {Game}{Platform}{OS}GamePlatform classes call these by
-- name with the SDK's answer (a JSON string, a state code or an empty string).
function gameplatform.OnInitSDK(result)
	print("gameplatform.OnInitSDK " .. tostring(result))
end

function gameplatform.OnLogin(result)
	print("gameplatform.OnLogin " .. tostring(result))
end

function gameplatform.OnLoginError(result)
	print("gameplatform.OnLoginError " .. tostring(result))
end

function gameplatform.OnLogout(result)
	print("gameplatform.OnLogout " .. tostring(result))
end

function gameplatform.OnSwitchAccount(result)
	print("gameplatform.OnSwitchAccount " .. tostring(result))
end

function gameplatform.OnQuickReg(result)
	print("gameplatform.OnQuickReg " .. tostring(result))
end

function gameplatform.OnReg(result)
	print("gameplatform.OnReg " .. tostring(result))
end

function gameplatform.OnRegError(result)
	print("gameplatform.OnRegError " .. tostring(result))
end

function gameplatform.OnPay(result)
	print("gameplatform.OnPay " .. tostring(result))
end

function gameplatform.OnRecharge(result)
	print("gameplatform.OnRecharge " .. tostring(result))
end

function gameplatform.OnGotoMyPlatformCenter(result)
	print("gameplatform.OnGotoMyPlatformCenter " .. tostring(result))
end

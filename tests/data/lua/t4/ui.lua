-- Test module (LuaCallbackTests): hands NGUI, EventDelegate, EasyTouch and delegate callbacks to
-- LuaCallbackHelper and records what comes back through libs.listener.
require "libs.listener"
local LuaCallbackHelper = luanet.import_type("LuaCallbackHelper")

t4.ui.got = {}

local function got(s)
	table.insert(t4.ui.got, s)
end

function t4.ui.Listen(go, button, center)
	local helper = LuaCallbackHelper.GetInstance()
	libs.listener.m_Listener[go:GetInstanceID()] = {
		onClick = function(o, param) got("click " .. o.name) end,
		onPress = function(o, state) got("press " .. tostring(state)) end,
	}
	helper:SetEventListener(go, "onClick")
	helper:SetEventListener(go, "onPress")
	libs.listener.m_Delegate[button:GetInstanceID()] = { onClick = { [1] = function(com) got("delegate " .. com.name) end } }
	helper:SetEventDelegate(button, "onClick", 1)
	libs.listener.m_EasyTouch.On_SimpleTap = { [2] = function(gesture) got("tap " .. gesture.fingerIndex) end }
	helper:SetEasyTouchHandler("On_SimpleTap", 2)
	helper:SetDelegate(center, "t4.ui.OnCenter", "onCenter")
end

function t4.ui.OnCenter(go)
	got("center " .. go.name)
end

function t4.ui.Got()
	return table.concat(t4.ui.got, "; ")
end

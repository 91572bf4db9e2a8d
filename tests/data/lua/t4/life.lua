-- Test module (LuaCallbackTests): registers what an object's lifetime helpers report back, and says
-- what is still registered.
require "cbmgr"
require "prop"
require "gogcmgr"
require "libs.invokemgr"
require "libs.invokerepeating"
require "libs.listener"
local CLib = luanet.import_type("CLib")
local DelayDelegateTimer = luanet.import_type("DelayDelegateTimer")

t4.life.got = {}

local function got(s)
	table.insert(t4.life.got, s)
end

function t4.life.Setup(go)
	t4.life.id = go:GetInstanceID()
	cbmgr.m_CB.bag = { onChange = { hero = got } }
	go:AddComponent("CBDestory"):AddData("bag", "onChange", "hero")
	prop.m_CB[5] = { hp = { hero = got } }
	go:GetComponent("CBDestory"):AddPropData(5, "hp", "hero")
	libs.listener.m_Listener[t4.life.id] = { onClick = got }
	go:AddComponent("CListenerDestory"):AddListen("onClick")
	gogcmgr.m_List[7] = function(idx) got("gc " .. idx) end
	CLib.AddGoGC(go, 7)
	libs.invokemgr.m_List.once = function(k) got("invoke " .. k) end
	go:AddComponent("InvokeObj"):AddInvoke("once", 0.1)
	libs.invokerepeating.m_List.tick = function(k) got("repeat " .. k) end
	go:AddComponent("InvokeRepeatingObj"):AddInvokeRepeating("tick", 0, 0.1)
	local timer = DelayDelegateTimer.Create()
	timer:InitTimer(0.1, function() got("timer") end)
	timer:StartTimer()
end

function t4.life.Got()
	return table.concat(t4.life.got, "; ")
end

function t4.life.Left()
	return tostring(cbmgr.m_CB.bag.onChange.hero ~= nil) .. " " .. tostring(prop.m_CB[5].hp.hero ~= nil) .. " "
		.. tostring(libs.listener.m_Listener[t4.life.id].onClick ~= nil) .. " " .. tostring(libs.invokerepeating.m_List.tick ~= nil)
end

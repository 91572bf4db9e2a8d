-- libs.listener: the Lua side of LuaCallbackHelper, CListenerDestory and LongPress. C# calls these by
-- name when an NGUI event, an EventDelegate, an EasyTouch gesture or a long press fires, and when an
-- object it watched is gone. Handlers are kept by the object's instance ID (EasyTouch's by event
-- name) and by the index that the C# side was given with them.
libs.listener.m_Listener = {}	-- [instance ID][event] = function(go, param)
libs.listener.m_Delegate = {}	-- [instance ID][event][index] = function(com)
libs.listener.m_EasyTouch = {}	-- [event][index] = function(gesture)
libs.listener.m_LongPress = {}	-- [instance ID] = function(go, bPressed)

function libs.listener.CallEventListener(go, sEvent, param)
	local events = libs.listener.m_Listener[go:GetInstanceID()]
	if events and events[sEvent] then
		events[sEvent](go, param)
	end
end

function libs.listener.CallEventDelegate(com, sEvent, iIdx)
	local events = libs.listener.m_Delegate[com:GetInstanceID()]
	if events and events[sEvent] and events[sEvent][iIdx] then
		events[sEvent][iIdx](com)
	end
end

function libs.listener.CallEasyTouchHandler(sEvent, iIdx, gesture)
	local handlers = libs.listener.m_EasyTouch[sEvent]
	if handlers and handlers[iIdx] then
		handlers[iIdx](gesture)
	end
end

function libs.listener.RemoveCallbackAndDelegateById(id)
	libs.listener.m_Listener[id] = nil
	libs.listener.m_Delegate[id] = nil
end

function libs.listener.CancelEventListener(go, sEvent, iFlag)
	local events = libs.listener.m_Listener[go:GetInstanceID()]
	if events then
		events[sEvent] = nil
	end
end

function libs.listener.CShapeCancelDelegate(id, sEvent)
	local events = libs.listener.m_Delegate[id]
	if events then
		events[sEvent] = nil
	end
end

function libs.listener.CallLongPress(go, bPressed)
	local f = libs.listener.m_LongPress[go:GetInstanceID()]
	if f then
		f(go, bPressed)
	end
end

function libs.listener.RemoveLongPressById(id)
	libs.listener.m_LongPress[id] = nil
end

-- Test module (LuaScriptTests): bound to a GameObject, it records the messages it gets.
t4.mover.log = {}
t4.mover.updates = 0

function t4.mover.Awake(script)
	table.insert(t4.mover.log, "Awake " .. script.gameObject.name)
end

function t4.mover.Start(relay)
	table.insert(t4.mover.log, "Start")
end

function t4.mover.Update(relay)
	t4.mover.updates = t4.mover.updates + 1
end

function t4.mover.OnTriggerEnter(relay, other)
	table.insert(t4.mover.log, "OnTriggerEnter " .. other.name)
end

function t4.mover.OnDestroy(script)
	table.insert(t4.mover.log, "OnDestroy")
end

function t4.mover.Log()
	return table.concat(t4.mover.log, ", ") .. "; updates " .. t4.mover.updates
end

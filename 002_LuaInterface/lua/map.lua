-- map: the map scene's hooks, which C# calls by name: the joysticks (MyJoystick sends the stick's two
-- axes, MoveController a ground direction), touches on the right half of the screen (MyJoystick with
-- OpenTouchMap), taps on a unit or on the road, the map camera's view on a see-through object, nav
-- ends and the hero's position (MapMgrObj), and an NPC's collisions (NpcCollision).
function map.MoveHero(x, y)
	if y == nil then
		x, y = x.x, x.z
	end
	print("map.MoveHero " .. x .. " " .. y)
end

function map.StopHero()
	print("map.StopHero")
end

function map.COnTouchStart(gesture)
	print("map.COnTouchStart " .. gesture.fingerIndex)
end

function map.COnTouchDown(gesture)
	print("map.COnTouchDown " .. gesture.fingerIndex)
end

function map.COnTouchUp(gesture)
	print("map.COnTouchUp " .. gesture.fingerIndex)
end

function map.ClickObj(obj)
	print("map.ClickObj " .. obj.name)
end

function map.CSharpClickMap(pos)
	print("map.CSharpClickMap " .. pos.x .. " " .. pos.y .. " " .. pos.z)
end

function map.CSharpTransObj(obj)
	print("map.CSharpTransObj " .. (obj and obj.name or "nil"))
end

function map.EndNav(idx)
	print("map.EndNav " .. idx)
end

function map.SendHeroPos(pos)
	print("map.SendHeroPos " .. pos.x .. " " .. pos.y .. " " .. pos.z)
end

function map.CheckCollision(obj)
	print("map.CheckCollision " .. obj.name)
end

-- Called every frame.
function map.MapUpdate()
end

function map.ClearAll()
	print("map.ClearAll")
end

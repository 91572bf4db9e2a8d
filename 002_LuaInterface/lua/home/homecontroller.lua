-- home.homecontroller: the home scene's furniture hooks, which HomeMgrObj (touches) and FurnCollision
-- (contacts) call by name.
function home.homecontroller.ClickObj(obj)
	print("home.homecontroller.ClickObj " .. obj.name)
end

function home.homecontroller.FirstClickObj(obj)
	print("home.homecontroller.FirstClickObj " .. obj.name)
end

function home.homecontroller.ShowTips()
	print("home.homecontroller.ShowTips")
end

-- Called every frame while an object is picked, with the road under the finger and the point to move
-- the object to.
function home.homecontroller.MonvObj(road, pos)
	print("home.homecontroller.MonvObj " .. road.name .. " " .. pos.x .. " " .. pos.y .. " " .. pos.z)
end

function home.homecontroller.CheckCollision(obj, other, bEnter)
	print("home.homecontroller.CheckCollision " .. obj.name .. " " .. other.name .. " " .. tostring(bEnter))
end

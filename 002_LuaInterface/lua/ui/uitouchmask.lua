-- ui.uitouchmask: a tap on the "War UI" layer (TouchMask), with the object hit and the point.
function ui.uitouchmask.ClickMap(obj, pos)
	print("ui.uitouchmask.ClickMap " .. obj.name .. " " .. pos.x .. " " .. pos.y .. " " .. pos.z)
end

-- jiuguan: the tavern scene's touch hooks, which EasyGuanTouch calls by name (without a require of its
-- own: the scene's module is loaded before it adds the component).
function jiuguan.COnTouchStart(gesture)
	print("jiuguan.COnTouchStart " .. gesture.fingerIndex)
end

function jiuguan.COnTouchDown(gesture)
	print("jiuguan.COnTouchDown " .. gesture.fingerIndex)
end

function jiuguan.COnTouchUp(gesture)
	print("jiuguan.COnTouchUp " .. gesture.fingerIndex)
end

-- libs.only: the device answers that LuaProxy.PreStart reads into Config when the VM starts.
function libs.only.IsLowMemoryDevice()
	return false
end

function libs.only.IsLowEffectDevice()
	return false
end

-- The back key (ShowPiece) closes the open dialog.
function libs.only.CloseDlg()
	print("libs.only.CloseDlg")
end

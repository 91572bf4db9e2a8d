-- libs.permission: the device's answers to Permission.RequestPermissions (OnGranted, OnRejected),
-- each with the request code that the request carried.
function libs.permission.OnGranted(iRequestCode)
	print("libs.permission.OnGranted " .. iRequestCode)
end

function libs.permission.OnRejected(iRequestCode)
	print("libs.permission.OnRejected " .. iRequestCode)
end

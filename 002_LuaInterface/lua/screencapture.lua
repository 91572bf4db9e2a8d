-- screencapture: the screen that ScreenCapture.Capture read at the end of the frame.
function screencapture.OnScreenCapture(idx, tex)
	print("screencapture.OnScreenCapture " .. idx .. " " .. tex.width .. "x" .. tex.height)
end

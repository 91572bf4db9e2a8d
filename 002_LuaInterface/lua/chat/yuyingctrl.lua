-- chat.yuyingctrl: plays a chat voice message (Speak.PlaySpeak) or resets it when it is missing.
function chat.yuyingctrl.OnStartPlaySpeak(clip, sHashCode)
	print("chat.yuyingctrl.OnStartPlaySpeak " .. sHashCode .. " " .. clip.samples .. " samples")
end

function chat.yuyingctrl.ResetSpeak(sHashCode)
	print("chat.yuyingctrl.ResetSpeak " .. sHashCode)
end

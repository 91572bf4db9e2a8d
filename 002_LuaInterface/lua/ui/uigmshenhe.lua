-- ui.uigmshenhe: plays a voice message under review (SelectYuYin.DoPlayVoice).
function ui.uigmshenhe.OnStartPlaySpeak(clip)
	print("ui.uigmshenhe.OnStartPlaySpeak " .. clip.samples .. " samples at " .. clip.frequency .. " Hz")
end

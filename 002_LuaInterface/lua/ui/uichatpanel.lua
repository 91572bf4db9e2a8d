-- ui.uichatpanel: shows the chat channel again after a recording that was too short.
function ui.uichatpanel.ShowTopChat()
	print("ui.uichatpanel.ShowTopChat")
end

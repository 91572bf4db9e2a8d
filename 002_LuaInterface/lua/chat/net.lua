-- chat.net: the chat hooks that C# calls by name: a player's talk bubble (TalkControl) is gone.
function chat.net.DelTalk(playerId)
	print("chat.net.DelTalk " .. playerId)
end

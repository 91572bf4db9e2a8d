-- npcsay: an NPC's talk bubble (TalkControl) is gone, from its place in the dialogue or on the map.
function npcsay.DelTalk(npcPos)
	print("npcsay.DelTalk " .. npcPos)
end

function npcsay.DelMapTalk(npcId)
	print("npcsay.DelMapTalk " .. npcId)
end

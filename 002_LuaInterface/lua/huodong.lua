-- huodong: the events; huodong.uibeauty is the dancer event's voice messages (Speak3).
huodong.uibeauty = huodong.uibeauty or {}

function huodong.uibeauty.OnRequestSpeakAuthorization(bHasAuthorization)
	print("huodong.uibeauty.OnRequestSpeakAuthorization " .. tostring(bHasAuthorization))
end

function huodong.uibeauty.NoticeRecordError()
	print("huodong.uibeauty.NoticeRecordError")
end

function huodong.uibeauty.OnUploadedSpeak(sHashCode, recordId, bs)
	print("huodong.uibeauty.OnUploadedSpeak " .. sHashCode .. " " .. recordId .. " " .. bs.Length .. " bytes")
end

function huodong.uibeauty.OnStartPlaySpeak(clip, sHashCode)
	print("huodong.uibeauty.OnStartPlaySpeak " .. sHashCode .. " " .. clip.samples .. " samples")
end

function huodong.uibeauty.OnResetSpeak()
	print("huodong.uibeauty.OnResetSpeak")
end

function huodong.uibeauty.OnRecognitionFinish(sText, recordId)
	print("huodong.uibeauty.OnRecognitionFinish " .. sText .. " " .. recordId)
end

function huodong.uibeauty.OnRecognitionError(sError)
	print("huodong.uibeauty.OnRecognitionError " .. tostring(sError))
end

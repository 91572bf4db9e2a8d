-- chat.uichat: the chat panel's voice messages (Speak): authorisation, a recording too short, the
-- uploaded voice's hash code and the recognised text.
function chat.uichat.OnRequestSpeakAuthorization(bHasAuthorization)
	print("chat.uichat.OnRequestSpeakAuthorization " .. tostring(bHasAuthorization))
end

function chat.uichat.NoticeRecordError()
	print("chat.uichat.NoticeRecordError")
end

function chat.uichat.OnUploadedSpeak(sHashCode, recordId)
	print("chat.uichat.OnUploadedSpeak " .. sHashCode .. " " .. recordId)
end

function chat.uichat.OnRecognitionFinish(sText, recordId)
	print("chat.uichat.OnRecognitionFinish " .. sText .. " " .. recordId)
end

function chat.uichat.OnRecognitionError(sError)
	print("chat.uichat.OnRecognitionError " .. tostring(sError))
end

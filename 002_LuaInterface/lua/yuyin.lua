-- yuyin: the confession wall's voice messages (Speak2).
function yuyin.OnRequestSpeakAuthorization(bHasAuthorization)
	print("yuyin.OnRequestSpeakAuthorization " .. tostring(bHasAuthorization))
end

function yuyin.NoticeRecordError()
	print("yuyin.NoticeRecordError")
end

function yuyin.OnUploadedSpeak(sHashCode, recordId)
	print("yuyin.OnUploadedSpeak " .. sHashCode .. " " .. recordId)
end

function yuyin.OnStartPlaySpeak(clip)
	print("yuyin.OnStartPlaySpeak " .. clip.samples .. " samples")
end

function yuyin.OnResetSpeak()
	print("yuyin.OnResetSpeak")
end

function yuyin.OnRecognitionFinish(sText, recordId)
	print("yuyin.OnRecognitionFinish " .. sText .. " " .. recordId)
end

function yuyin.OnRecognitionError(sError)
	print("yuyin.OnRecognitionError " .. tostring(sError))
end

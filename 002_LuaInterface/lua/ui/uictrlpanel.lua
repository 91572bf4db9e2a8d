-- ui.uictrlpanel: ShowPiece asks for the piece at the end of the frame.
function ui.uictrlpanel.CreatePiece()
	print("ui.uictrlpanel.CreatePiece")
end

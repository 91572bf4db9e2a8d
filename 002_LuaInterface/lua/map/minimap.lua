-- map.minimap: the small map, which MapMgrObj tells when the hero has moved.
function map.minimap.RefreshMyPos()
	print("map.minimap.RefreshMyPos")
end

-- Test module (LuaPatchTests): the package init that require "t4.pkg" falls back to.
function t4.pkg.Name()
	return "pkg"
end

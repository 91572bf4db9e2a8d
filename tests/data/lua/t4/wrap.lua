-- Test module (LuaWrapTests): works the LuaWrap fast paths, and CLib and LuaTool, from Lua.
local CLib = luanet.import_type("CLib")
local LuaTool = luanet.import_type("LuaTool")
local AnimationClip = luanet.import_type("UnityEngine.AnimationClip")

function t4.wrap.Run(root, label, tex, texture, pack)
	local out = {}
	local ts = root.transform
	local b = ts:Find("a/b")
	table.insert(out, b.gameObject.name)
	ts:GetChild(0).localPosition = { x = 1, y = 2, z = 3 }
	table.insert(out, ts:FindChild("a").localPosition.y)
	b.parent = ts
	local names = root:GetComponent("ChildTable"):GetChildTSData2(false)
	table.insert(out, names.b.parent.name)
	local ani = root:AddComponent("Animation")
	ani:AddClip(AnimationClip(), "walk")
	table.insert(out, tostring(ani:Play("run")) .. "/" .. tostring(ani:Play("walk")) .. "/"
		.. tostring(root.animation:IsPlaying("walk")) .. "/" .. LuaTool.HasAni(ani, "walk"))
	label.text = "hi"
	tex.mainTexture = texture
	table.insert(out, pack:UnpackLong())
	table.insert(out, CLib.GBKLen("ab中"))
	return table.concat(out, " ")
end

function t4.wrap.Keep(go)
	t4.wrap.kept = go
end

function t4.wrap.UseKept()
	t4.wrap.kept:SetActive(true)
end

function t4.wrap.Short(pack)
	return pack:UnpackShort()
end

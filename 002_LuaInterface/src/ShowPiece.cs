/*
 * Runs Lua functions: CreatePiece after the current frame ends, when DoShow is called, and
 * CloseDlg whenever Escape is pressed.
 */
using UnityEngine;
using System.Collections;

public class ShowPiece : MonoBehaviour {

    IEnumerator WaitForShowPiece() {		
		// Waits for end of frame before calling into Lua.
		yield return new WaitForEndOfFrame ();
		if (LuaProxy.HasInstance())
		{
			LuaProxy luaproxy = LuaProxy.GetInstance ();
			luaproxy.Require ("ui.uictrlpanel");
			luaproxy.CallFunction ("ui.uictrlpanel.CreatePiece");
		}
	}

	public void DoShow()
	{
        StartCoroutine(WaitForShowPiece());
	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown(KeyCode.Escape))
        {
            LuaProxy luaproxy = LuaProxy.GetInstance();
            luaproxy.Require("libs.only");
            luaproxy.CallFunction("libs.only.CloseDlg");
        }
	}

}

/*
 * Forwards single-touch EasyTouch gestures to Lua handlers while OpenTouchMap is set. A touch
 * start that the UI did not handle sets TouchMap and calls jiuguan.COnTouchStart. Down and up
 * events go to Lua only while TouchMap is set, and up clears it, so a drag is reported only when
 * its start reached the map. The handlers are added in OnEnable and removed in OnDisable and
 * OnDestroy.
 */
using UnityEngine;


public class EasyGuanTouch :MonoBehaviour{
	
	public bool TouchMap = false;
	
    public bool OpenTouchMap = true;

	void OnEnable(){
		EasyTouch.On_TouchStart += new EasyTouch.EasyTouchHandler(On_TouchStart);
		EasyTouch.On_TouchUp += new EasyTouch.EasyTouchHandler(On_TouchUp);
		EasyTouch.On_TouchDown +=  new EasyTouch.EasyTouchHandler(On_TouchDown);
	}

	void OnDisable(){
		// A new delegate for the same method and target compares equal, so this removes the
		// handler added in OnEnable.
		EasyTouch.On_TouchStart -= new EasyTouch.EasyTouchHandler(On_TouchStart);
		EasyTouch.On_TouchUp -= new EasyTouch.EasyTouchHandler(On_TouchUp);
		EasyTouch.On_TouchDown -=  new EasyTouch.EasyTouchHandler(On_TouchDown);
	}
	
	void OnDestroy(){
		EasyTouch.On_TouchStart -= new EasyTouch.EasyTouchHandler(On_TouchStart);
		EasyTouch.On_TouchUp -= new EasyTouch.EasyTouchHandler(On_TouchUp);
		EasyTouch.On_TouchDown -=  new EasyTouch.EasyTouchHandler(On_TouchDown);
	}

	void On_TouchStart(Gesture gesture){
        // When the UI already handled the touch this frame, TouchMap stays unchanged, so that
        // touch's down and up events are ignored too.
        if (UICamera.mHasNotifyThisFrame)
        {
            return;
        }

        Vector2 pos = gesture.position;
        if ( OpenTouchMap ){
            TouchMap = true;
            LuaProxy lp = LuaProxy.GetInstance();
            lp.CallFunction1("jiuguan.COnTouchStart", gesture);
			return;
        }
	}
	
	void On_TouchDown(Gesture gesture){
        // Drags with several fingers are not forwarded, but the later up event still is.
        if ( UnityEngine.Input.touchCount > 1){
            return;
        }
        if ( OpenTouchMap && TouchMap ){
            TouchMap = true;
            LuaProxy lp = LuaProxy.GetInstance();
            lp.CallFunction1("jiuguan.COnTouchDown", gesture);
            return;
        }
	}
	
	void On_TouchUp(Gesture gesture){
        if (OpenTouchMap && TouchMap) { 
            TouchMap = false;
            LuaProxy lp = LuaProxy.GetInstance();
            lp.CallFunction1("jiuguan.COnTouchUp", gesture);
            return;
        }
   	}
    

}

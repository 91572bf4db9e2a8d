/*
 * Keeps the widget inside the visible screen after the base follow update, working in UIRoot
 * units. The screen spans activeHeight high and activeHeight * aspect wide, centred on zero. The
 * world-space bounds are scaled by the local-to-world extent ratio to get a local centre. Any edge
 * past half the screen shifts the position back.
 */
using UnityEngine;

public class UIFollowTargetInScreen : UIFollowTarget {
	public 	UIRoot 			uiroot 		= null;
	
	protected override void OnUpdate (bool isVisible) 
	{
		if (uiroot == null)
			return;
		
		base.OnUpdate(isVisible);
		
		Bounds targetBounds = NGUIMath.CalculateAbsoluteWidgetBounds(transform);
		Bounds selfBounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
		
		// Extents of 1 or less mean nothing visible is sized yet.
		if (selfBounds.extents.x <= 1 && selfBounds.extents.y <= 1) return;
		
		float selfWidth = selfBounds.extents.x;
		float targetWidth = targetBounds.extents.x;
		float selfHeight = selfBounds.extents.y;
		float targetHeight = targetBounds.extents.y;
		
		// This guard keeps the ratios below from dividing by zero.
		if (targetWidth == 0 || targetHeight == 0)
			return;
		float RateOfWidth = selfWidth / targetWidth;
		float RateOfHeight = selfHeight / targetHeight;
		Vector3 selfExtents = selfBounds.extents;
		Vector2 selfBoundsExtend = new Vector2(selfExtents.x,selfBounds.extents.y);
		Vector3 targetCenter =  targetBounds.center;
		// "target" here is this object's own world-space bounds, converted back to UI units by the
		// ratios.
		Vector2 targetBoundsCenter = new Vector2(targetCenter.x * RateOfWidth,targetBounds.center.y * RateOfHeight);
		Vector2 screenExtend =new Vector2(uiroot.activeHeight * (((Screen.width *1.0f) / Screen.height)),uiroot.activeHeight);
		
		float top = targetBoundsCenter.y + selfBoundsExtend.y;
		float buttom =targetBoundsCenter.y - selfBoundsExtend.y;
		float left         =targetBoundsCenter.x - selfBoundsExtend.x;
		float right        =targetBoundsCenter.x + selfBoundsExtend.x;

		
		float offseTop     = screenExtend.y / 2 - top;
		float offseLeft    = -screenExtend.x / 2 - left;
		float offseButtom  = -screenExtend.y / 2 - buttom;
		// For example, at 1280×720 with activeHeight 720, half the width is 640. A right edge at
		// 700 gives -60, so x moves left by 60.
		float offseRight   = screenExtend.x / 2 - right;
		float positionx =transform.localPosition.x;
	    float positionY =transform.localPosition.y;
		// for y
		if(offseTop < 0)
		{
			positionY +=  offseTop;
		}
		// for x
		if(offseLeft > 0)
		{
			positionx  +=  offseLeft;
		}
		// for y
		if(offseButtom > 0)
		{
			positionY +=  offseButtom;
		}
		// for x
		if(offseRight < 0)
		{
			positionx +=  offseRight;
		}
		transform.localPosition = new Vector3( positionx,positionY,transform.localPosition.z);
	}
}

/*
 * Turns EasyTouch touches into a floating on-screen joystick and passes its output to Lua through
 * LuaProxy. A touch start records the time and the finger. Once that finger has been held past
 * delayTime, On_TouchDown centres the joystick under it and tracks its offset. On every second
 * frame LateUpdate shows the root and sends the scaled offset to map.MoveHero. Releasing a moving
 * joystick calls map.StopHero and hides the root. With OpenTouchMap set, touches starting on the
 * right half of the screen go instead to map.COnTouchStart, map.COnTouchDown and map.COnTouchUp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyJoystick : MonoBehaviour {
	
	#region Public Property

	public float delayTime = 0.1f;

	/// <summary>
	/// Offsets within this many pixels of the centre count as no movement.
	/// </summary>
	public float deadZone = 10f;

	/// <summary>
	/// Offset in pixels on each axis at which the output reaches full strength of ±1.
	/// </summary>
	public float noChangeZone = 30f;

	public float radius = 60;

	public float manualHeight = 960;

	public GameObject areaJoystick;
	public GameObject bg;
	public GameObject root;

	/// <summary>
	/// Time.time of the last recorded touch start, where 0 means none is pending.
	/// </summary>
	private float fDelay;

	private Vector2 joystickCenter;
	private Vector2 joyTouch;
	private bool virtualJoystick;
	/// <summary>
	/// Index of the finger that owns the joystick, or -1 when it is free.
	/// </summary>
	private int joystickIndex = -1;
	private int frameCount;

	#endregion

	#region Opensource Property

	public bool OpenTouchMap
	{
		get;
		set;
	}

	public bool TouchMap
	{
		get;
		set;
	}

	private bool sendEnd = false;

	private  Vector2 joystickAxis;
	
	private  Vector2 joystickValue;

	public Vector2 JoystickAxis
	{
		get
		{
			return joystickAxis;
		}
	}

	public Vector2 JoystickValue
	{
		get
		{
			return joystickValue;
		}
	}
	
	
	private LuaProxy m_LuaProxy
	{
		get
		{
			if (!LuaProxy.HasInstance())
			{
				return null;
			}
			return LuaProxy.GetInstance();
		}
	}


	#endregion

	void OnEnable()
	{
	    EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchUp += On_TouchUp;
		EasyTouch.On_TouchDown += On_TouchDown;
	}
	
	void OnDisable() 
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchUp -= On_TouchUp;
		EasyTouch.On_TouchDown -= On_TouchDown;
	}

	void OnDestroy()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchUp -= On_TouchUp;
		EasyTouch.On_TouchDown -= On_TouchDown;
	}
	
    void Awake()
    {
		// Loads the Lua map module, whose functions are called by name later on.
		m_LuaProxy.Require("map");
    }

	public bool IsAltDown()
	{
		return false;
	}

	void LateUpdate()
	{
		// Alternates between 1 and 0, so the rest of the method runs on every second frame.
		frameCount = (frameCount + 1) % 2;
		if(frameCount > 0) return;
		
		if (IsAltDown()) return;
		
		if (UICamera.mHasNotifyThisFrame)
		{
			fDelay = 0f;
			Hide();
			return;
		}
		
		if (!virtualJoystick) return;
		
		if (Input.touchCount > 1) return;
		
		if (virtualJoystick && !root.active) root.active = true;

		// Cancels any pending delayed hide so the joystick stays visible while it is in use.
		StopCoroutine("WaitForHide");
		UpdateJoystick();
	}
	
	void UpdateJoystick()
	{
		if (Application.isPlaying)
		{
            // With deadZone 10 an offset must exceed 10 pixels, and beyond that the axis is the
            // raw offset.
            if (joyTouch.sqrMagnitude > deadZone * deadZone)
            {
                joystickAxis = Vector2.zero;
                joystickAxis = new Vector2(joyTouch.x, joystickAxis.y);
                joystickAxis = new Vector2(joystickAxis.x, joyTouch.y);
            }
            else
            {
                joystickAxis = Vector2.zero;
            }
            if (joystickAxis != Vector2.zero)
            {
                sendEnd = false;
                OnJoystickMove();
            }
            else if (sendEnd == false)
            {
                sendEnd = true;
            }
		}
	}

	void On_TouchStart(Gesture gesture)
	{
		if (IsAltDown()) return;
		
		if (UICamera.mHasNotifyThisFrame) return;
        
		Vector2 touchPos = gesture.position;
		
		// Touches on the right half go to Lua, and TouchMap keeps the later down and up events of
		// that touch on the same route.
		if (OpenTouchMap && touchPos.x > Screen.width / 2)
		{
			TouchMap = true;
			
			LuaProxy luaProxy = LuaProxy.GetInstance();
			
			luaProxy.CallFunction1("map.COnTouchStart", gesture);
			
			return;
		}

		TouchMap = false;
		
		StopCoroutine("WaitForHide");
		
		fDelay = Time.time;
        
		// Only the first finger claims the joystick, and it stays owned until release or Reset.
		if (joystickIndex == -1) joystickIndex = gesture.fingerIndex;
	}

	private void On_TouchDown(Gesture gesture)
	{
		if (Input.touchCount > 1) return;

		// UpdateUI runs for every single-finger drag, including drags routed to the map.
		UpdateUI(gesture);
		
		if (OpenTouchMap && TouchMap)
		{
			TouchMap = true;
			LuaProxy luaProxy = LuaProxy.GetInstance();
			luaProxy.CallFunction1("map.COnTouchDown", gesture);
			return;
		}

		// Activates only once a recorded touch start has been held longer than delayTime (0.1 s by
		// default), centring the joystick at the current finger position.
		if(fDelay > 0 && (Time.time - fDelay) > delayTime && virtualJoystick == false)
		{
			virtualJoystick = true;
			joystickCenter = gesture.position;
			transform.position = UICamera.currentCamera.ScreenToWorldPoint(new Vector3(joystickCenter.x, joystickCenter.y, 0f));
		}
		
		if(gesture.fingerIndex == joystickIndex)
		{
			joyTouch = gesture.position - joystickCenter;
		}
	}

	private void On_TouchUp(Gesture gesture)
	{
		if (OpenTouchMap && TouchMap)
		{
			TouchMap = false;
			
			LuaProxy luaProxy = LuaProxy.GetInstance();
			
			luaProxy.CallFunction1("map.COnTouchUp", gesture);
			
			return;
		}
        
		// The joystick finger stops the hero and hides with a delay. Any other release stops it too
		// and hides the root immediately.
		if(gesture.fingerIndex == joystickIndex && virtualJoystick)
		{
            joystickIndex = -1;
			virtualJoystick = false;

            if (joystickAxis != Vector2.zero)
			{
				OnJoystickMoveEnd();
			}
			fDelay = 0f;
            Hide();
		}else{
			if (virtualJoystick && joystickAxis != Vector2.zero)
			{
				OnJoystickMoveEnd();
			}
			virtualJoystick = false;
			root.active = false;
			
			fDelay = 0f;
		}
	}

	private void OnJoystickMoveEnd()
	{
		m_LuaProxy.CallFunction("map.StopHero");
	}

	private void OnJoystickMove()
	{
		if (joystickAxis != Vector2.zero)
		{
			float x = joystickAxis.x;

			float y = joystickAxis.y;

			// Each axis is divided by noChangeZone and saturates at ±1, so with 30 an axis of (15,
			// -45) becomes (0.5, -1).
			if (Mathf.Abs(joystickAxis.x) > noChangeZone)
			{
				x = Mathf.Sign(joystickAxis.x) * 1;
			}
			else
			{
				x = joystickAxis.x / noChangeZone;
			}

			if (Mathf.Abs(joystickAxis.y) > noChangeZone)
			{
				y = Mathf.Sign(joystickAxis.y) * 1;
			}
			else
			{
				y = joystickAxis.y / noChangeZone;
			}
			
			m_LuaProxy.CallFunction2("map.MoveHero", x, y);
		}
	}

    /// <summary>
    /// Hide starts this by name so that StopCoroutine("WaitForHide") elsewhere can cancel it before
    /// the root is hidden after 0.5 s.
    /// </summary>
    IEnumerator WaitForHide()
    {
        yield return new WaitForSeconds(0.5f);
        root.active = false;
    }

    public void Hide()
    {
        StartCoroutine("WaitForHide");
    }

    IEnumerator WaitForNextFrame()
    {
        yield return new WaitForSeconds(0.01f);
    }

    public void Reset()
    {
        joystickIndex = -1;
        virtualJoystick = false;
        StopCoroutine("WaitForHide");
        fDelay = 0f;
        root.active = false;
    }

    public void OnApplicationFocus(bool bFocus)
    {
        // Any focus change, gained or lost, releases the joystick and hides it at once.
        Reset();
    }

	public void UpdateUI(Gesture gesture)
	{
		Vector2 position = gesture.position;
		Vector2 origin = joystickCenter;
		Vector2 v2 = position - origin;

		// The radius scales with screen height, so 60 on a 1920-pixel-high screen with
		// manualHeight 960 becomes 120.
		float scaledRadius = radius * Screen.height / manualHeight;
		// Past the radius, the knob is projected onto the circle. With scaledRadius 60 and offset (90,
		// 120), of length 150, it lands at (36, 48) from the centre.
		if ( Mathf.Pow(v2.x, 2) + Mathf.Pow(v2.y, 2) > Mathf.Pow(scaledRadius, 2) + 1){
			float x, y;
			x = 0; y = 0;
			if(v2.x >= 0){
				x = origin.x + scaledRadius / Mathf.Sqrt(1 + Mathf.Pow( v2.y / v2.x, 2));
			}else{
				x = origin.x - scaledRadius / Mathf.Sqrt(1 + Mathf.Pow( v2.y / v2.x, 2));
			}
			
			if(v2.y >= 0){
				y = origin.y + scaledRadius / Mathf.Sqrt(1 + Mathf.Pow( v2.x / v2.y, 2));
			}else{
				y = origin.y - scaledRadius / Mathf.Sqrt(1 + Mathf.Pow( v2.x / v2.y, 2));
			}
			
			position.x = x; position.y = y;
		}
		Ray ray = UICamera.currentCamera.ScreenPointToRay(position);
		// The ray origin becomes the knob's world position, with z set to 0.
		Vector3 v3 = ray.GetPoint(0);
		v3.z = 0;
		areaJoystick.transform.position = v3;
	}
}

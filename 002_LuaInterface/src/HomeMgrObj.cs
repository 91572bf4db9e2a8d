/*
 * Handles touch input in a home scene. It picks objects on the choose layer or the furniture layer
 * by raycast, follows the held finger, and forwards selection and movement to the Lua module
 * home.homecontroller. A touch on the choose layer selects at once. A touch on furniture selects
 * at once only if it is the object released last; otherwise On_TouchDown must see a still press
 * held past 0.6 s. While m_PickObj is set, LateUpdate raycasts the finger onto the placement layer
 * each frame and asks Lua to move the object there, adding the offset recorded at touch start.
 */
using UnityEngine;

public class HomeMgrObj : MonoBehaviour
{
	public bool m_ConstantPick;

	public GameObject m_PickObj;
	private int m_FurnitureLayer; // 家具
	private int m_PlaceLayer; // 放置层
	private int m_ChooseLayer;
	public bool m_CheckPick = true;

	private Vector2 joystickCenter; // 摇杆中心点
	private Vector2 joyTouch; // 手点击位置、摇杆滑动的终止点位置
	/// <summary>
	/// Index of the finger that owns the drag, or -1 when no finger does. It is set by the first
	/// single-finger TouchDown and cleared by that finger's TouchUp.
	/// </summary>
	private int joystickIndex = -1;
	private bool virtualJoystick; // 是否启用摇杆
	private bool m_SaveJoyStick;

	private float pressTime;
	/// <summary>
	/// World offset from the placement-layer hit point to the picked object's position at touch
	/// start. It keeps the grab point under the finger instead of snapping the object's origin to
	/// the finger.
	/// </summary>
	private Vector3 m_ChooseOffset;
	private GameObject m_Arrow;
	private GameObject m_LastObj;
	private GameObject m_FirstObj;

	public void ClearAllClickObj()
	{
	}

	public void PickObj()
	{
		if (!LuaProxy.HasInstance())
		{
			return;
		}
		LuaProxy pLuaProxy=LuaProxy.GetInstance();
		pLuaProxy.Require("home.homecontroller");
		pLuaProxy.CallFunction1("home.homecontroller.ClickObj", m_PickObj);
	}

	public void FirstClickObj()
	{
		if (!LuaProxy.HasInstance())
		{
			return;
		}
		LuaProxy pLuaProxy=LuaProxy.GetInstance();
		pLuaProxy.Require("home.homecontroller");
		pLuaProxy.CallFunction1("home.homecontroller.FirstClickObj", m_PickObj);
	}

 	void Awake()
	{
		m_FurnitureLayer = LayerMask.NameToLayer("Furniture");
		m_PlaceLayer = LayerMask.NameToLayer("MapRoad");
		m_ChooseLayer = LayerMask.NameToLayer("Qiang");
	}

	void Start()
	{
	}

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

	void On_TouchStart(Gesture gesture)
	{
		if (UICamera.mHasNotifyThisFrame)
		{
			return;
		}

		if (UnityEngine.Camera.main == null)
		{
			return;
		}
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(gesture.position);
		pressTime = 0;
		RaycastHit hits;
		// The choose layer is tested before furniture, so when both lie under the touch, the
		// choose-layer object wins.
		if (Physics.Raycast(ray, out hits, 10000, (1 << m_ChooseLayer)))
		{
			// The parent of the hit collider is taken as the object. GetTrueObj may swap it for
			// another object, but the offset below still uses the parent that the ray hit.
			m_PickObj = hits.transform.parent.gameObject;
			var GoBack = m_PickObj;
			m_PickObj = GetTrueObj(m_PickObj);
			PickObj();
			m_ChooseOffset = Vector3.zero;
			if (Physics.Raycast(ray, out hits, 10000, (1 << m_PlaceLayer)))
			{
				m_ChooseOffset = GoBack.transform.position - hits.point;
			}
		}
		// 点击家具
		else if (Physics.Raycast(ray, out hits, 10000, (1 << m_FurnitureLayer)))
		{
			m_FirstObj = hits.transform.parent.gameObject;
			var GoBack = m_FirstObj;
			m_FirstObj = GetTrueObj(m_FirstObj);
			// A touch on the object released last selects it at once. Any other furniture starts a
			// long-press timer, seeded with one frame's deltaTime so that pressTime > 0 marks the
			// timer as active.
			if(m_LastObj != null && m_LastObj == m_FirstObj){
				m_PickObj = m_FirstObj;
				PickObj();
				m_FirstObj = null;
			}else{
				pressTime = Time.deltaTime;
			}
			m_ChooseOffset = Vector3.zero;
			if(Physics.Raycast(ray, out hits, 10000, (1<<m_PlaceLayer)))
			{
				m_ChooseOffset = GoBack.transform.position - hits.point;
			}
		}
	}

	/// <summary>
	/// True once a furniture press passes 0.6 s. Time only accrues on TouchDown calls. The move
	/// test passes if both axes moved 10 pixels or less.
	/// </summary>
	private bool CheckIsChoose(Gesture gesture)
	{
		// 如果在点击家具物品的时候
		if (pressTime > 0f && m_FirstObj != null)
		{
			// 更新当前点击时间
			pressTime += Time.deltaTime;
			if (pressTime > 0.6f)
			{
				Vector2 beginVec = gesture.startPosition;
				Vector2 endVec = gesture.position;
				if (Mathf.Abs(beginVec.x - endVec.x) <= 10f && Mathf.Abs(beginVec.y - endVec.y) <= 10f)
				{
					return true;
				}
			}
		}
		return false;
	}

	void On_TouchDown(Gesture gesture)
	{
		// Multi-finger input is ignored, so neither the drag nor the long press advances while it
		// lasts.
		if (Input.touchCount > 1)
		{
			return;
		}
		if (!virtualJoystick)
		{
			joystickIndex = gesture.fingerIndex;
			virtualJoystick = true;
		}
		if (gesture.fingerIndex == joystickIndex)
		{
			joyTouch = gesture.position;
		}
		// The pending object becomes the pick and the timer is reset before Lua is told, so one
		// long press cannot fire twice.
		if (CheckIsChoose(gesture))
		{
			m_PickObj = m_FirstObj;
			m_FirstObj = null;
			pressTime = 0;
			PickObj();
			if(LuaProxy.HasInstance())
			{
				LuaProxy pLuaProxy=LuaProxy.GetInstance();
				pLuaProxy.Require("home.homecontroller");
				pLuaProxy.CallFunction("home.homecontroller.ShowTips");
			}
		}
	}

	void On_TouchUp(Gesture gesture)
	{
		if (gesture.fingerIndex == joystickIndex)
		{
			joystickIndex = -1;
			virtualJoystick = false;
			// The released pick is remembered, so the next touch on the same furniture selects it
			// without a long press.
			m_LastObj = m_PickObj;
			m_PickObj = null;
		}
		pressTime = 0f;
		m_FirstObj = null;
		if(m_Arrow)
		{
			GameObject.Destroy(m_Arrow);
			m_Arrow = null;
		}
	}

	public static Vector3 InitNewFurniturePos()
	{
		var ray = Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2, Screen.height / 2));
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 10000, (1 << LayerMask.NameToLayer("MapRoad"))))
		{
			return hit.point;
		}
		return Vector3.zero;
	}

	void LateUpdate()
	{
		if (!m_CheckPick) 
		{
			return;
		}
		if ( UICamera.mHasNotifyThisFrame )
		{
			return;
		}

		if (m_PickObj)
		{
			// joyTouch keeps the drag finger's last position, so the object follows that position
			// even on frames without a TouchDown.
			var ray = UnityEngine.Camera.main.ScreenPointToRay(joyTouch);
			RaycastHit hits;
			if (Physics.Raycast(ray, out hits, 10000, 1 << m_PlaceLayer))
			{
				if(LuaProxy.HasInstance())
				{
					LuaProxy pLuaProxy=LuaProxy.GetInstance();
					pLuaProxy.Require("home.homecontroller");
					pLuaProxy.CallFunction2("home.homecontroller.MonvObj", hits.transform.gameObject, hits.point+m_ChooseOffset);
				}
			}
		}
	}

	public void ShowTips()
	{
		// Reuses a TipsArrows child under UI Root if one exists, otherwise instantiates one there.
		// It then plays the arrows and keeps a reference so that TouchUp can destroy them.
		GameObject root = GameObject.Find("UI Root");
		var Arrows = root.transform.Find("TipsArrows");
		if(Arrows == null)
		{
			GameObject Go = ResourceManager.InstantiateObject("Prefabs/UI/TipsArrows", "TipsArrows", true) as GameObject;
			ResourceManager.AddChild(root,Go);
			Arrows = Go.transform;
		}
		Arrows.gameObject.GetComponent<TipsArrowsTw>().Play();
		Arrows.gameObject.GetComponent<TipsArrowsTw>().AddEndCB(OnSpr3Finished);
		m_Arrow = Arrows.gameObject;
	}

	private void OnSpr3Finished()
	{
	}

	/// <summary>
	/// If the object, or its parent, is named "Grass", returns the object at path Name/Name under
	/// the Grass object's parent, where Name is that parent's own name. Any other object is
	/// returned unchanged.
	/// </summary>
	private GameObject GetTrueObj(GameObject go)
	{
		var curTrans = go.transform;
		if(curTrans.parent.name == "Grass")
		{
			//获取父物体
			var parentTrans = curTrans.parent.parent;
			//获得墙角名
			string goName = parentTrans.gameObject.name;

			//获得墙角体
			return parentTrans.Find(goName + "/" + goName).gameObject;
		}
		else if(go.name == "Grass")
		{
			//获取父物体
			var parentTrans = curTrans.parent;
			//获得墙角名
			string goName = parentTrans.gameObject.name;

			//获得墙角体
			return parentTrans.Find(goName + "/" + goName).gameObject;
		}
		return go;
	}
}

/*
 * Pans this transform over the XZ plane with one-finger drags that start on the MapRoad layer,
 * using EasyTouch events. On_TouchStart sets the virtualJoystick flag, and while it is set
 * On_TouchDown moves this object and EditCamera2 together. On_TouchUp clears the flag, and so does
 * assigning a pick object. Touches the UI already handled this frame are ignored.
 */
using UnityEngine;

public class MozhenMoveAndScale : MonoBehaviour {

	#region get and set...
	
	public GameObject pickObj
	{
		get
		{
			return m_PickObj;
		}
		set
		{
			m_PickObj = value;
			// Assigning a non-null object ends any drag in progress, while assigning null leaves
			// the flag as it is.
			if (value)
			{
				virtualJoystick = false;
			}
		}
	}
	
	#endregion
	
	#region 按钮变量

	public Transform target;
	public float x;
	public float y;

	public float distance = 10f;

	public float xSpeed = 250f;
	public float ySpeed = 120f;

	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;

	public float minArea = -13f;
	public float maxArea = 3f;

	#endregion
	
	#region 私有变量

	private Vector2 oldPosition1;
	private Vector2 oldPosition2;

	private bool virtualJoystick = false;
	
	private int m_PlaceLayer;

	private int m_FurnitureLayer;

	private int m_ChooseLayer;

	private GameObject m_ChooseCam = null;
	
	private GameObject m_PickObj;
	
	#endregion

	#region 默认

	void Awake() {
		m_PlaceLayer = LayerMask.NameToLayer("MapRoad");
		m_FurnitureLayer = LayerMask.NameToLayer("Furniture");
		m_ChooseLayer = LayerMask.NameToLayer("Qiang");
		m_ChooseCam = GameObject.Find("EditCamera2");
	}

	void Start() 
	{
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;

		// Make the rigid body not change rotation
		if (rigidbody)
			rigidbody.freezeRotation = true;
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
	
	private void On_TouchStart(Gesture gesture)
	{
		if (UICamera.mHasNotifyThisFrame) return;
		
		if (Camera.main == null) return;
		
		var ray = Camera.main.ScreenPointToRay(gesture.position);
		RaycastHit info;
		
		// With an object picked, a touch on the Furniture or Qiang layer returns before the road
		// test, so no drag starts.
		if (pickObj != null && Physics.Raycast(ray, out info, 10000, 1 << m_FurnitureLayer | 1 << m_ChooseLayer)) {
			return;
		}
		
		if (Physics.Raycast(ray, out info, 10000, 1 << m_PlaceLayer))
		{
			virtualJoystick = true;
		}
	}
	
	private void On_TouchDown(Gesture gesture) {
		if (Input.touchCount > 1) return;
		
		if (UICamera.mHasNotifyThisFrame) return;
		
		// Start fills x and y with the Euler angles, but here they are overwritten with this
		// frame's pointer deltas.
		x = Input.GetAxis("Mouse X") * xSpeed * 0.02f;
		y = Input.GetAxis("Mouse Y") * ySpeed * 0.02f;	
		
		var pi45 = Mathf.PI / 4;
		// Rotates the delta by 45 degrees onto the world axes: x=1, y=0 gives mX≈0.707 and
		// mY≈-0.707.
		var mX = x * Mathf.Cos(pi45) + y * Mathf.Cos(pi45);
		var mY = -x * Mathf.Cos(pi45) + y * Mathf.Cos(pi45);
		
		if (target && virtualJoystick) {
			var position = transform.position;
			position.x -= mX;
			position.z -= mY;
			// Both coordinates are clamped to the same square, which is -13 to 3 by default.
			position.x = Mathf.Max(position.x, minArea);
			position.x = Mathf.Min(position.x, maxArea);
			position.z = Mathf.Max(position.z, minArea);
			position.z = Mathf.Min(position.z, maxArea);
			transform.position = position;
			m_ChooseCam.transform.position = position;
		}
	}
	
	private void On_TouchUp(Gesture gesture) {
		virtualJoystick = false;
	}
	#endregion

	#region 溅出方法

	void Update() {
		if (UICamera.mHasNotifyThisFrame)
			return;

	}

	/// <summary>
	/// Returns true when the distance between the two fingers grew from the old pair to the new
	/// pair.
	/// </summary>
	bool isEnlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2) {
		//function to know if the two finger are in inward or outward position to know if we are enlarging or zooming 
		double leng1 = Mathf.Sqrt((oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y));
		double leng2 = Mathf.Sqrt((nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y));
		if (leng1 < leng2) {
			return true;
		} else
			return false;
	}
	
	void LateUpdate() {
		if (UICamera.mHasNotifyThisFrame)
			return;
	}
	
	/// <summary>
	/// Wraps once by 360 and then clamps: -380 becomes -20, which stays -20 with limits of -20 to
	/// 80.
	/// </summary>
	private float ClampAngle(float angle, float min, float max) {
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp(angle, min, max);
	}

	#endregion
	
}

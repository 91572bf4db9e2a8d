/*
 * Orbit camera around targetObject. A one-finger drag rotates it, a pinch changes the desired
 * distance, and after idling it slowly auto-rotates around the target. LateUpdate eases the
 * rotation and distance toward their desired values with Lerp. It then places the camera at the
 * target position minus the rotated forward vector times the current distance, minus targetOffset.
 * Init seeds these values and runs from both OnEnable and Start, so on first enable it runs twice.
 * The second run finds the target already set and creates nothing. Debug labels under
 * "MoZhenCamInfo" are optional; each use checks that the object was found.
 */
using UnityEngine;

public class CameraRotate : MonoBehaviour
{
    /// <summary>
    /// 目标对象
    /// </summary>
    public Transform targetObject;
    /// <summary>
    /// 目标的偏移量
    /// </summary>
    public Vector3 targetOffset;
    /// <summary>
    /// 自由摄像机与目标物体之间的距离
    /// </summary>
    public float averageDistance = 5f;
    /// <summary>
    /// 最大距离限制
    /// </summary>
    public float maxDistance = 20;
    /// <summary>
    /// 最小距离限制
    /// </summary>
    public float minDistance = .6f;
    /// <summary>
    /// 水平旋转力度
    /// </summary>
    public float xSpeed = 200.0f;
    /// <summary>
    /// 垂直旋转力度
    /// </summary>
    public float ySpeed = 200.0f;
    /// <summary>
    /// 垂直角度最小限制
    /// </summary>
    public int yMinLimit = -80;
    /// <summary>
    /// 垂直角度最大限制
    /// </summary>
    public int yMaxLimit = 80;
    /// <summary>
    /// 缩放力度
    /// </summary>
    public int zoomSpeed = 40;
    /// <summary>
    /// 平移力度
    /// </summary>
    public float panSpeed = 0.3f;
    /// <summary>
    /// 阻尼系数
    /// </summary>
    public float zoomDampening = 5.0f;
    /// <summary>
    /// 自动旋转计时
    /// </summary>
    public float rotateOnOff = 1;
    /// <summary>
    /// 当前或预期摄像角度
    /// </summary>
    private float xDeg = 0.0f;
    /// <summary>
    /// Pitch in degrees (Euler x), kept within yMinLimit and yMaxLimit. xDeg is the yaw and is
    /// never clamped.
    /// </summary>
    private float yDeg = 0.0f;
    /// <summary>
    /// 摄像与物体之间的当前和预期距离
    /// </summary>

    private float currentDistance;
    /// <summary>
    /// Changed only by OnPinch, then clamped in LateUpdate; currentDistance eases toward it.
    /// </summary>
    private float desiredDistance;

    /// <summary>
    /// 当前和预期的发射角度
    /// </summary>
    private Quaternion currentRotation;
    private Quaternion desiredRotation;
    /// <summary>
    /// Last rotation applied, used to place the camera in LateUpdate.
    /// </summary>
    private Quaternion rotation;
    /// <summary>
    /// 摄像机的位置
    /// </summary>
    private Vector3 position;
    /// <summary>
    /// 相机空闲计时
    /// </summary>
    private float idleTimer = 0;
    /// <summary>
    /// 相机当前停顿次数
    /// </summary>
    private float idleSmooth = 0;
    /// <summary>
    /// 是否允许自动旋转
    /// </summary>
    public bool isAutoRotate = true;
    /// <summary>
    /// 是否禁止旋转
    /// </summary>
    public bool isStopRotate=false;

    private GameObject m_go_Caminfo;
    private GameObject m_go_pos;
    private GameObject m_go_rot;
    private GameObject m_go_dis;
    private UILabel m_lab_pos;
    private UILabel m_lab_rot;
    private UILabel m_lab_dis;


    private Transform m_transform;

    [HideInInspector]
    public bool isPinching = false;//是否缩放

    void Start()
    {
        m_transform = transform;
        m_go_Caminfo = GameObject.Find("MoZhenCamInfo");
        Init();
        if (m_go_Caminfo != null)
        {
            Transform info = m_go_Caminfo.transform.FindChild("info");
            m_go_pos = info.FindChild("CameraPos").gameObject;
            m_lab_pos = m_go_pos.GetComponent<UILabel>();
            m_go_rot = info.FindChild("CameraRot").gameObject;
            m_lab_rot = m_go_rot.GetComponent<UILabel>();
            m_go_dis = info.FindChild("CameraDis").gameObject;
            m_lab_dis = m_go_dis.GetComponent<UILabel>();
        }
    }

    void OnEnable()
    {
        Init();
    }

    void OnDestroy()
    {
        if (m_go_Caminfo != null && m_go_Caminfo.transform.FindChild("info").gameObject.activeSelf)
        {
            m_go_Caminfo.transform.FindChild("info").gameObject.SetActive(false);
        }
    }

    public void ShowCamInfo(bool isOpen)
    {
        if (m_go_Caminfo != null && m_go_Caminfo.transform.FindChild("info").gameObject.activeSelf != isOpen)
        {
            m_go_Caminfo.transform.FindChild("info").gameObject.SetActive(isOpen);
        }
    }

    public void Init()
    {
        //如果目标物体为空则新建一个
        if (!targetObject)
        {
            GameObject go = new GameObject("Cam Target");
            // The new target sits averageDistance ahead. Example: a camera at the origin facing +z
            // with the default 5 puts it at (0, 0, 5).
            go.transform.position = transform.position + (transform.forward * averageDistance);
            targetObject = go.transform;
        }
        //初始化当前的及预期的参数们
        currentDistance = averageDistance;
        desiredDistance = averageDistance;
        position = transform.position;
        rotation = transform.rotation;
        currentRotation = transform.rotation;
        desiredRotation = transform.rotation;
        //获取用户预定义的水平垂直旋转
        xDeg = desiredRotation.eulerAngles.y;
        yDeg = desiredRotation.eulerAngles.x;

        //获取目标的坐标变换为摄像机坐标
        position = targetObject.position - (Quaternion.Euler(yDeg, xDeg, 0) * Vector3.forward * currentDistance + targetOffset);
    }

    /// <summary>
    /// 锁定人物角度并不让人物摄像机产生抖动
    /// </summary>
    void LateUpdate()
    {
        // Labels update only every 20th frame, and only while the info panel is active.
        if (Time.frameCount % 20 == 0 && m_go_Caminfo != null && m_go_Caminfo.transform.FindChild("info").gameObject.activeSelf)
        {
            //调试显示相机坐标  
            m_lab_pos.text = "position    x:" + m_transform.position.x.ToString("0.0") + "   y:" + m_transform.position.y.ToString("0.0") + "   z:" + m_transform.position.z.ToString("0.0");
            m_lab_rot.text = "rotation    x:" + m_transform.rotation.eulerAngles.x.ToString("0.0") + "   y:" + m_transform.rotation.eulerAngles.y.ToString("0.0") + "   z:" + m_transform.rotation.eulerAngles.z.ToString("0.0");

            m_lab_dis.text = "distance   " + currentDistance.ToString("0.0");
        }
                

        if (UICamera.mHasNotifyThisFrame)
            return;
        //单点操作
        if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            //累加旋转距离
            xDeg += Input.GetAxis("Mouse X") * xSpeed * 0.02f;
            yDeg -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
            //垂直方向角度限制,避免仰视、俯视角度过大
            yDeg = ClampAngle(yDeg, yMinLimit, yMaxLimit);
            
            //设置相机的朝向
            desiredRotation = Quaternion.Euler(yDeg, xDeg, 0);
            currentRotation = transform.rotation;
            // With zoomDampening 5 the factor is 0.1, so each frame covers 10% of the remaining
            // angle.
            rotation = Quaternion.Lerp(currentRotation, desiredRotation, 0.02f * zoomDampening);
            transform.rotation = rotation;

            //重新初始化抖动参数
            idleTimer = 0;
            idleSmooth = 0;
            isAutoRotate = true;
        }
        else if (Input.GetMouseButton(0))
        {
        }
        else
        {
            // The timer grows by a fixed 0.02 per frame rather than real time, so rotateOnOff 1
            // means 50 idle frames.
            idleTimer += 0.02f;
            //设置为正常抖动频率
            if (idleTimer > rotateOnOff && rotateOnOff > 0 && isAutoRotate && !isStopRotate)
            {
                // The ramp starts at (0.02 + 0) * 0.005 = 0.0001 and is capped at 0.1. At the cap
                // the yaw step is 200 * 0.001 * 0.1 = 0.02 degrees per frame.
                idleSmooth += ((0.02f + idleSmooth) * 0.005f);
                idleSmooth = Mathf.Clamp(idleSmooth, 0, 0.1f);
                //累加旋转距离
                xDeg += xSpeed * 0.001f * idleSmooth;
            }
            //垂直方向角度限制,避免仰视、俯视角度过大
            yDeg = ClampAngle(yDeg, yMinLimit, yMaxLimit);
            //设置相机的朝向
            desiredRotation = Quaternion.Euler(yDeg, xDeg, 0);
            currentRotation = transform.rotation;
            // Easing here runs at twice the touch rate, 0.2 of the remaining angle per frame with
            // default dampening.
            rotation = Quaternion.Lerp(currentRotation, desiredRotation, 0.02f * zoomDampening * 2f);
            transform.rotation = rotation;
        }

        //保证摄像头不会出现范围外的问题
        desiredDistance = Mathf.Clamp(desiredDistance, minDistance, maxDistance);
        //设置距离随着时间渐变
        currentDistance = Mathf.Lerp(currentDistance, desiredDistance, 0.02f * zoomDampening);
        //求出新的摄像机坐标-当前的坐标-偏移量
        position = targetObject.position - (rotation * Vector3.forward * currentDistance + targetOffset);
        transform.position = position;
    }
	
    /// <summary>
    /// Subtracts or adds a single 360 only when the angle is beyond ±360, then clamps. Example:
    /// -370 becomes -10, then -10 is clamped to [-80, 80].
    /// </summary>
    static float ClampAngle(float angle, float min, float max)
    {
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp(angle, min, max);
	}

	void OnPinch(PinchGesture gesture){
		if (UICamera.mHasNotifyThisFrame)
			return;
		if (gesture.Phase == ContinuousGesturePhase.Started)
		{
			isPinching = true;
		}
		else if (gesture.Phase == ContinuousGesturePhase.Updated)
		{
			if (isPinching)
			{
				// The step scales with the current distance, so zooming feels proportional. At
				// distance 10 with zoomSpeed 40 it is Delta * deltaTime * 8, and a positive Delta
				// moves closer.
				desiredDistance -= gesture.Delta  * Time.deltaTime * 0.02f * zoomSpeed * Mathf.Abs(desiredDistance);


			}
		}
		else
		{
			// Any phase other than Started or Updated ends the pinch.
			if (isPinching)
				isPinching = false;
		}
	}
}

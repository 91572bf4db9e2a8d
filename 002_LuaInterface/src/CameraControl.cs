/*
 * Pans a pivot object (m_point) within fixed bounds with one-finger drags and pinch gestures, and
 * orbits this camera around that pivot with held turn buttons or a twist gesture. Start finds its
 * labels, sliders and buttons by scene name, so those objects must exist when Start runs. Each
 * Update derives the move speed from the pivot's distance to m_Target and a slider, then clamps
 * the pivot into bounds. Every 20 frames it also refreshes the debug labels. The gesture handlers
 * return early when UICamera.mHasNotifyThisFrame is set. Each tracks its gesture with a flag that
 * is set on Started, used on Updated and cleared on any other phase.
 */
using UnityEngine;

/// <summary>
/// 相机旋转和缩放
/// </summary>
/// 

public class CameraControl : MonoBehaviour
{
    /// <summary>
    /// Reference point for distance only; the code reads its position but never moves it.
    /// </summary>
    public GameObject m_Target;
    /// <summary>
    /// The pivot that gestures move and clamp, and that the camera orbits around.
    /// </summary>
    public GameObject m_point;

    private float m_moveSpeed;
    private float m_zoomSpeed;
    private float m_rotateSpeed;

    private float m_PosX;
    private float m_PosForward;
    private float m_PosBack;
    private float m_PosBottom;

    /// <summary>
    /// Last pivot position recorded during a pinch within range; OnPinch restores it when the pivot
    /// drifts more than 30 units from m_Target.
    /// </summary>
    private Vector3 m_pos;
    private Transform m_transform;

    private GameObject m_go_Pos;
    private UILabel m_lab_Pos;
    private GameObject m_go_Rot;
    private UILabel m_lab_Rot;
    private GameObject m_MozhenCameraData;
    private GameObject m_go_MoveSpeedSlider;
    private GameObject m_go_ZoomSpeedSlider;
    private GameObject m_go_RotateSpeedSlider;
    private UISlider m_slider_MoveSpeedSlider;
    private UISlider m_slider_ZoomSpeedSlider;
    private UISlider m_slider_RotateSpeedSlider;
    private GameObject m_btn_turnLeft;
    private GameObject m_btn_turnRight;

    /// <summary>
    /// Held-button flags that Update applies every frame.
    /// </summary>
    private bool isTurnRight;
    private bool isTurnLeft;

    [HideInInspector]
    public bool IsDraging = false;//是否拖拽
    [HideInInspector]
    public bool isPinching = false;//是否缩放
    [HideInInspector]
    private bool isRotating = false;//是否旋转

    void Start()
    {
        m_transform = transform;
        m_pos = m_point.transform.position;

        m_MozhenCameraData = GameObject.Find("MozhenCameraData");
        m_MozhenCameraData.transform.FindChild("Info").gameObject.SetActive(true);
        //调试显示相机坐标
        m_go_Pos = GameObject.Find("CameraPos");
        m_lab_Pos = m_go_Pos.GetComponent<UILabel>();
        m_go_Rot = GameObject.Find("CameraRot");
        m_lab_Rot = m_go_Rot.GetComponent<UILabel>();

        m_go_MoveSpeedSlider = GameObject.Find("MoveSpeedSlider");
        m_slider_MoveSpeedSlider = m_go_MoveSpeedSlider.GetComponent<UISlider>();
        m_go_ZoomSpeedSlider = GameObject.Find("ZoomSpeedSlider");
        m_slider_ZoomSpeedSlider = m_go_ZoomSpeedSlider.GetComponent<UISlider>();
        m_go_RotateSpeedSlider = GameObject.Find("RotateSpeedSlider");
        m_slider_RotateSpeedSlider = m_go_RotateSpeedSlider.GetComponent<UISlider>();

        m_btn_turnLeft = GameObject.Find("TurnLeftBtn");
        m_btn_turnRight = GameObject.Find("TurnRightBtn");

        UIEventListener.Get(m_btn_turnLeft).onPress = TurnLeft;
        UIEventListener.Get(m_btn_turnRight).onPress = TurnRight;

        // Base step in degrees per frame, scaled by the rotate slider value.
        m_rotateSpeed = 1;

        // Bounds used in Update: x stays in [-25, 25], z in [-22, 15], and y no lower than 1.
        m_PosX = 25;
        m_PosForward = 15;
        m_PosBack = -22;
        m_PosBottom = 1;

    }

    /// <summary>
    /// Wired to the button's onPress, so state is true while held and false on release.
    /// </summary>
    void TurnRight(GameObject go, bool state)
    {
        isTurnRight = state;
    }

    void TurnLeft(GameObject go, bool state)
    {
        isTurnLeft = state;
    }

    void OnDestroy()
    {
        // Hides the Info panel that Start switched on.
        if (m_MozhenCameraData.gameObject != null && m_MozhenCameraData.transform.FindChild("Info").gameObject.activeSelf)
        {
            m_MozhenCameraData.transform.FindChild("Info").gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

        // Pan speed grows with distance. Example: distance 100 with slider 0.5 gives 100 / 50 *
        // 0.5 = 1.
        m_moveSpeed = Vector3.Distance(m_point.transform.position, m_Target.transform.position) / 50 * m_slider_MoveSpeedSlider.value;
        m_zoomSpeed = Vector3.Distance(m_point.transform.position, m_Target.transform.position) / 200 * m_slider_ZoomSpeedSlider.value;

        // This runs every frame, so the Info panel activated in Start is hidden from the first
        // Update onward unless it is reopened between frames.
        ShowCamInfo(false);

        // Each axis is clamped separately. Example: x = 30 becomes 25, and z = -30 becomes -22.
        if (m_point.transform.position.x > m_PosX)
        {
            m_point.transform.position = new Vector3(m_PosX, m_point.transform.position.y, m_point.transform.position.z);
        }
        if (m_point.transform.position.x < -m_PosX)
        {
            m_point.transform.position = new Vector3(-m_PosX, m_point.transform.position.y, m_point.transform.position.z);
        }
        if (m_point.transform.position.z > m_PosForward)
        {
            m_point.transform.position = new Vector3(m_point.transform.position.x, m_point.transform.position.y, m_PosForward);
        }
        if (m_point.transform.position.z < m_PosBack)
        {
            m_point.transform.position = new Vector3(m_point.transform.position.x, m_point.transform.position.y, m_PosBack);
        }
        if (m_point.transform.position.y < m_PosBottom)
        {
            m_point.transform.position = new Vector3(m_point.transform.position.x, m_PosBottom, m_point.transform.position.z);

        }

        // Refreshes the labels only on every 20th frame.
        if (Time.frameCount % 20 == 0)
        {
            //调试显示相机坐标 
            m_lab_Pos.text = "position    x:" + m_point.transform.position.x.ToString("0.0") + "   y:" + m_point.transform.position.y.ToString("0.0") + "   z:" + m_point.transform.position.z.ToString("0.0");
            m_lab_Rot.text = "rotation    x:" + m_transform.rotation.eulerAngles.x.ToString("0.0") + "   y:" + m_transform.rotation.eulerAngles.y.ToString(".00") + "   z:" + m_transform.rotation.eulerAngles.z.ToString("0.0");
        }
        if (isTurnRight)
        {
            // RotateAround takes degrees, so a slider at 0.5 turns 0.5 degrees per frame. Holding
            // both buttons cancels out.
            m_transform.RotateAround(m_point.transform.position, Vector3.up, m_rotateSpeed * m_slider_RotateSpeedSlider.value);
        }
        if (isTurnLeft)
        {
            m_transform.RotateAround(m_point.transform.position, Vector3.up, -m_rotateSpeed * m_slider_RotateSpeedSlider.value);
        }
    }

    public void ShowCamInfo(bool isOpen)
    {
        // Changes the active state only when it differs from the request.
        if (m_MozhenCameraData.gameObject != null && m_MozhenCameraData.transform.FindChild("Info").gameObject.activeSelf != isOpen)
        {
            m_MozhenCameraData.transform.FindChild("Info").gameObject.SetActive(isOpen);
        }
    }

    /// <summary>
    /// 移动
    /// </summary>
    /// <param name="gesture"></param>
    void OnDrag(DragGesture gesture)
    {
        if (UICamera.mHasNotifyThisFrame)
            return;
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {//拖拽开始
            IsDraging = true;
        }
        else if (gesture.Phase == ContinuousGesturePhase.Updated)
        {//拖拽中
            if (IsDraging)
            {
                // The drag must exceed 1 unit in total before the pivot moves. Only the dominant
                // axis is applied: a TotalMove of (5, 2) pans along world X only.
                if (gesture.TotalMove.magnitude > 1)
                {
                    if (Mathf.Abs(gesture.TotalMove.x) > Mathf.Abs(gesture.TotalMove.y))
                    {//水平移动
                        // The negative speed moves the pivot against the finger's direction.
                        m_point.transform.Translate(Vector3.right * gesture.DeltaMove.x * Time.deltaTime * -m_moveSpeed, Space.World);
                    }
                    else
                    {//垂直移动
                        m_point.transform.Translate(Vector3.forward * gesture.DeltaMove.y * Time.deltaTime * -m_moveSpeed, Space.World);
                    }
                }
            }
        }
        else
        {//拖拽结束
            if (IsDraging)
                IsDraging = false;
        }
    }

    /// <summary>
    /// 缩放
    /// </summary>
    /// <param name="gesture"></param>
    void OnPinch(PinchGesture gesture)
    {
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
                float dis = Vector3.Distance(m_point.transform.position, m_Target.transform.position);

                // Beyond 30 units the pivot snaps back to the last in-range position, and the
                // method returns before the z clamp below.
                if (dis > 30)
                {
                    m_point.transform.position = m_pos;
                    return;
                }
                if (dis <= 30)
                {
                    m_pos = m_point.transform.position;
                    // Moves the pivot along its own forward axis by the pinch delta, while z is
                    // within the forward bound or y is at or above the floor.
                    if (m_point.transform.position.z <= m_PosForward || m_point.transform.position.y >= m_PosBottom)
                        m_point.transform.Translate(Vector3.forward * gesture.Delta * Time.deltaTime * 1 * 1, Space.Self);
                    if (m_point.transform.position.z < m_PosForward)
                    {
                        // Tilts the camera pitch by delta times (2 / dis) squared, so the tilt
                        // shrinks with distance. At dis 10 the factor is 0.04; at dis 2 it is 1.
                        m_transform.eulerAngles = new Vector3(m_transform.rotation.eulerAngles.x - gesture.Delta * Time.deltaTime * Mathf.Pow(2 / dis, 2), m_transform.rotation.eulerAngles.y, m_transform.rotation.eulerAngles.z);
                    }
                }

            }
            // Reached on every Updated phase, even when isPinching is false, keeping z at or below
            // 15.
            if (m_point.transform.position.z > m_PosForward)
            {
                m_point.transform.position = new Vector3(m_point.transform.position.x, m_point.transform.position.y, m_PosForward);
            }
        }
        else
        {
            if (isPinching)
                isPinching = false;
        }
    }

    /// <summary>
    /// 绕其自身轴旋转
    /// </summary>
    /// <param name="gesture"></param>
    void OnTwist(TwistGesture gesture)
    {
        if (UICamera.mHasNotifyThisFrame)
            return;
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            isRotating = true;
        }
        else if (gesture.Phase == ContinuousGesturePhase.Updated)
        {
            if (isRotating)
            {
                // Each update turns by the slider-scaled step in the same direction; the gesture's
                // own values are not read.
                m_transform.RotateAround(m_point.transform.position, Vector3.up, m_rotateSpeed * m_slider_RotateSpeedSlider.value);
            }
        }
        else
        {
            if (isRotating)
                isRotating = false;
        }
    }
}

using UnityEngine;
/// <summary>
/// 临时摄像机相机位置控制
/// </summary>
public class CameraSetPos : MonoBehaviour {
	/// <summary>
	/// 初始化位置
	/// </summary>
	public GameObject m_ObjStart;
	/// <summary>
	/// 终点位置
	/// </summary>
	public GameObject m_ObjEnd;
	/// <summary>
	/// 看向目标
	/// </summary>
	public GameObject m_LookAtTarget;
	// Update is called once per frame
	void Update () {
		// Re-aims at m_LookAtTarget every frame, so the view tracks it as it moves.
		transform.LookAt(m_LookAtTarget.transform);
	}
}

/*
 * Each frame, turns this object toward cameraToLookAt, rotating it only about the vertical axis.
 */
using UnityEngine;
public class BillboardBase : MonoBehaviour
{
	public GameObject cameraToLookAt;
	private void Update()
	{
		Vector3 v = this.cameraToLookAt.transform.position - base.transform.position;
		// Only the height gap stays in v, so the look point is level with this object.
		v.x = (v.z = 0f);
		base.transform.LookAt(this.cameraToLookAt.transform.position - v);
	}
}

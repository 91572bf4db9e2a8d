/*
 * Each physics step, places this object at target plus offset and turns it to face the target.
 * Nothing moves while target is null.
 */
using UnityEngine;
public class AttachCamera : MonoBehaviour
{
	private Transform myTransform;
	public Transform target;
	/// <summary>
	/// With the default offset, the object sits 5 units above and 5 units behind the target along
	/// z.
	/// </summary>
	public Vector3 offset = new Vector3(0f, 5f, -5f);
	private void Start()
	{
		this.myTransform = base.transform;
	}
	private void FixedUpdate()
	{
		if (this.target != null)
		{
			this.myTransform.position = this.target.position + this.offset;
			this.myTransform.LookAt(this.target.position, Vector3.up);
		}
	}
}

/*
 * Freezes the rigidbody at start so it can move only along Y and never rotates.
 */
using UnityEngine;

	public class NPCRigidBodySetUp : MonoBehaviour {

		// Use this for initialization
		void Start () {
			rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationZ| RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationX;
		}
	}

using UnityEngine;

public class RotateProjector : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate()
    {
        // A fixed 0.5 degrees per physics step; at a 0.02 second step this is 25 degrees per
        // second.
        transform.localEulerAngles += new Vector3(0, 0.5f, 0);
	}
}

/*
 * Spins this object continuously around each enabled local axis at Speed degrees per second in
 * LateUpdate; enabled axes each add their turn every frame.
 */
using UnityEngine;

public class RTAroundSelf : MonoBehaviour {
    public float Speed;
    public bool X;
    public bool Y;
    public bool Z;

	// Use this for initialization
	void Start () {
	
	}
	
	void LateUpdate () {
        if (X)
        {
            // A negative Speed reverses the spin.
            gameObject.transform.Rotate(Vector3.right, Speed * Time.deltaTime);
        }

        if (Y)
        {
            gameObject.transform.Rotate(Vector3.up, Speed * Time.deltaTime);
        }

        if (Z)
        {
            gameObject.transform.Rotate(Vector3.forward, Speed * Time.deltaTime);
        }
	}
}

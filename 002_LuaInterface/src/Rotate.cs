using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float Speed = 3f;
    public float Rot = 80f;
    // Update is called once per frame
    void Update()
    {
        // Rot is in degrees per second about the local Y axis; the default 80 turns once in 4.5
        // seconds.
        transform.Rotate(new Vector3(0f, Rot, 0f) * Time.deltaTime);

    }
}

/*
 * Turns this object every frame to face a fixed world-space point instead of a Transform.
 */
using UnityEngine;

public class LookAt2 : MonoBehaviour
{
    public Vector3 target;

    void Update()
    {
        transform.LookAt(target);
    }
}

using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class UpdateTail : MonoBehaviour
{
    public WeaponTrail trail;
    public float t = 0.033f;

	void Awake()
    {
        if (trail == null)
            trail = GetComponent<WeaponTrail>();
    }

    void LateUpdate()
    {
        if (trail != null)
        {
            float delta = Mathf.Clamp(Time.deltaTime, 0, t);
            if (delta > 0f)
            {
                trail.Itterate(Time.time - delta);
                trail.UpdateTrail(Time.time, delta);
            }
        }
    }
}

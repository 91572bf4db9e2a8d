/*
 * Each frame moves this transform to a bone's world position, then scales its local height offset
 * from the start position by how far puluTS is tilted around z.
 */
using UnityEngine;

public class PuluPos : MonoBehaviour {
    public Transform puluTS;
    public Transform boneTS;
    public Vector3 startpos;
    // Use this for initialization
    void Awake()
    {
        startpos = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 angle = puluTS.localEulerAngles;
        // puluTS is set to a fixed rotation while the position is computed and its real angles are
        // restored at the end.
        puluTS.localEulerAngles = new Vector3(0,-180,0);
        transform.position = boneTS.position;
        float ff = transform.localPosition.y - startpos.y;
        // Folds z into 0..90 as the distance from 0 or 180 degrees; e.g. z=200 gives 20 and z=300
        // gives 60.
        float sin = Mathf.Abs(angle.z - 180);
        if (sin > 90)
            sin = 180 - sin;
        // Falls linearly from 1 at 0 degrees to 0 at 45 and -1 at 90; e.g. sin 20 gives 1 - 20/45,
        // about 0.56.
        float yscale = -1f*(1f/45)*sin + 1;
        float yy = yscale * ff;
        transform.localPosition = new Vector3(startpos.x, yy - 2, startpos.z);
        puluTS.localEulerAngles = angle;
    }

}

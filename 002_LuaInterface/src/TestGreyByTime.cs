/*
 * Fades the saturation of every active SkinnedMeshRenderer material under this object from 1 to 0
 * over one second. The value drops with it but is held at 0.7 or above.
 */
using UnityEngine;

public class TestGreyByTime : MonoBehaviour {

    SkinnedMeshRenderer[] mts = null;
    float fCurTime = 0.0f;

    /// <summary>
    /// Serves as both the starting shader value and the fade length in seconds.
    /// </summary>
    float fStart = 1.0f;

	// Use this for initialization
	void Start () {
        mts = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(false);
        foreach (SkinnedMeshRenderer mt in mts)
        {
            for (int i = 0; i < mt.materials.Length; i++)
            {
                Material kMat = mt.materials[i];
                kMat.SetFloat("_Saturation", fStart);
                kMat.SetFloat("_Value", fStart);
            }
        }
        fCurTime = 0.0f;
       
	}
	
	// Update is called once per frame
	void Update () {
        fCurTime += Time.deltaTime;
        // Clamps so that saturation stops at 0. At 0.5 s, saturation is 0.5 and value is max(0.5,
        // 0.7) = 0.7.
        if (fCurTime > fStart)
            fCurTime = 1.0f;     
        foreach (SkinnedMeshRenderer mt in mts)
        {
            for (int i = 0; i < mt.materials.Length; i++)
            {
                Material kMat = mt.materials[i];
                kMat.SetFloat("_Saturation", fStart - fCurTime);
                kMat.SetFloat("_Value", Mathf.Max(fStart - fCurTime, 0.7f));
            }
        }        
	}
}

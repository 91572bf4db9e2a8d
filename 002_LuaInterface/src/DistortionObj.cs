/*
 * A DistortionObj registers with the DistortionMgr on the object named "CamObj" when it starts and
 * unregisters when destroyed. The manager passes each request to the DistortionEffect components
 * on its active children. It keeps a count of registrations so the effects are cancelled only when
 * the last registered object goes away.
 */
using UnityEngine;

public class DistortionMgr : MonoBehaviour {
	public int m_CurNum = 0;
	
	public void DoDistort(DistortionObj dobj) {
		m_CurNum ++;
		foreach (Transform t in transform) {
			GameObject o = t.gameObject;
			if (o.activeSelf) {
				DistortionEffect idobj = o.GetComponent<DistortionEffect>();
				if (idobj != null) {
					idobj.DoDistort(dobj);
		        }
			}
		}
	}
	
	public void CancelDistort() {
		m_CurNum --;
		// Cancelling waits while other objects still hold the effect: two DoDistort calls followed
		// by one CancelDistort leave m_CurNum at 1 and return here.
		if (m_CurNum > 0) return;
		foreach (Transform t in transform) {
			GameObject o = t.gameObject;
			if (o.activeSelf) {
			DistortionEffect idobj = o.GetComponent<DistortionEffect>();
				if (idobj != null) {
					idobj.CancelDistort();
				}
			}
		}
	}
}

public class DistortionObj : MonoBehaviour {
    public AnimationCurve m_Curve;
	public float m_Form;
	public float m_To;
	public float m_Duration;
	private float m_StartTime;
	
	public bool IsControlForce() {
		// Durations under 0.01 seconds report no controlled force.
		if (m_Duration < 0.01) return false;
		return true;
	}
	
	public float GetForceValue() {
		// Uses unscaled real time: with m_Duration 2 and 1 second elapsed, t is 0.5. The curve
		// value at 0.5 then blends m_Form toward m_To.
		float t = (Time.realtimeSinceStartup - m_StartTime) / m_Duration;
		if (t < 0) t = 0;
		if (t > 1f) t = 1;
        t = m_Curve.Evaluate(t);
		float f = m_Form * (1f - t) + m_To * t;
		return f;
	}
	
	void Start () {
		m_StartTime = Time.realtimeSinceStartup;
		GameObject camobj = GameObject.Find("CamObj");
		if (camobj != null) {
			camobj.GetComponent<DistortionMgr>().DoDistort(this);
		}
	}
	
	void OnDestroy () {
		GameObject camobj = GameObject.Find("CamObj");
		if (camobj != null) {
			camobj.GetComponent<DistortionMgr>().CancelDistort();
		}
	}
}

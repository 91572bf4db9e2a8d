/*
 * Animates one float property on this renderer's material from m_Form to m_To over m_Duration
 * seconds of real time, shaped by m_Curve.
 */
using UnityEngine;

public class ShaderFloatCurve : MonoBehaviour{
    public AnimationCurve m_Curve;
    public float m_Form;
    public float m_To;
    public float m_Duration;
    public string m_FieldName;
    float m_StartTime;
    // Use this for initialization
	void Start () {
        m_StartTime = Time.realtimeSinceStartup;
        renderer.material.SetFloat(m_FieldName, m_Form);
	}
	
	// Update is called once per frame
	void Update () {
        // Clamped to 0..1, so once the duration is over the end value keeps being written every
        // frame.
        float cur = (Time.realtimeSinceStartup - m_StartTime) / m_Duration;
        if (cur < 0)
            cur = 0;
        if (cur > 1)
            cur = 1;
        cur = m_Curve.Evaluate(cur);
        // Blends linearly by the curve value; e.g. from 0 to 10 with a curve value of 0.25 gives
        // 2.5.
        float tar = m_Form * (1 - cur) + m_To * cur;
        renderer.material.SetFloat(m_FieldName, tar);
    }
}

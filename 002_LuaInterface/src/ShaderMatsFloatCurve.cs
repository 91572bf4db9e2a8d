/*
 * Animates one named float on every material in m_MatList from m_Form to m_To over m_Duration
 * seconds of real time. Start writes the start value, and each Update writes the curve-shaped
 * blend to all of the materials.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShaderMatsFloatCurve : MonoBehaviour
{
    public AnimationCurve m_Curve;
    public float m_Form;
    public float m_To;
    public float m_Duration;
    public string m_FieldName;
    /// <summary>
    /// The material assets are changed directly, so every renderer using one of them changes too.
    /// </summary>
    public List<Material> m_MatList;
    float m_StartTime;
    // Use this for initialization
    void Start()
    {
        m_StartTime = Time.realtimeSinceStartup;
        foreach (Material mat in m_MatList)
        {
            mat.SetFloat(m_FieldName, m_Form);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Elapsed real time as a fraction, e.g. 1.5 s into a 3 s run gives 0.5 before the curve is
        // applied.
        float cur = (Time.realtimeSinceStartup - m_StartTime) / m_Duration;
        if (cur < 0)
            cur = 0;
        if (cur > 1)
            cur = 1;
        cur = m_Curve.Evaluate(cur);
        // The curve output is not clamped, so a curve going above 1 carries the value past m_To.
        float tar = m_Form * (1 - cur) + m_To * cur;
        foreach(Material mat in m_MatList){
            mat.SetFloat(m_FieldName, tar);
        }
    }
}

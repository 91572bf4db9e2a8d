// Small replacement for the WeaponTrail plug-in (PocketRPG trails), written from the project's callers. It
// keeps the trail's sections, the points the transform passed through and when; drawing them is left
// out.
using System.Collections.Generic;
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
    // How long a section lasts, in seconds.
    public float time = 2f;
    // How far the transform must move before a new section starts.
    public float minDistance = 0.1f;

    List<KeyValuePair<Vector3, float>> m_Sections = new List<KeyValuePair<Vector3, float>>();

    // Adds a section at the transform's position when it has moved far enough since the newest one.
    public void Itterate(float itterateTime)
    {
        Vector3 position = transform.position;
        if (m_Sections.Count == 0 || Vector3.Distance(m_Sections[0].Key, position) > minDistance)
        {
            m_Sections.Insert(0, new KeyValuePair<Vector3, float>(position, itterateTime));
        }
    }

    // Drops the sections older than the trail's time.
    public void UpdateTrail(float currentTime, float deltaTime)
    {
        while (m_Sections.Count > 0 && currentTime > m_Sections[m_Sections.Count - 1].Value + time)
        {
            m_Sections.RemoveAt(m_Sections.Count - 1);
        }
    }
}

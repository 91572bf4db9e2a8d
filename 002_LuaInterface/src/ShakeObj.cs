/*
 * Shakes this object by pushing its local position along one random axis by m_ShakeScope,
 * re-rolled every m_RateFrame frames, for m_Duration seconds after a delay of m_StartTime seconds
 * from enable. On each shaken frame the previous offset is removed first, then a new one is added.
 * MarkChild takes a snapshot of the direct children's world positions, and MoveBackChild puts them
 * back, so children hold still while the parent moves. Reset removes any pending offset, restarts
 * the clock and takes a new snapshot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShakeObj : MonoBehaviour
{
    /// <summary>
    /// Delay in seconds after m_EnableTime; shaking runs from m_EnableTime + m_StartTime until
    /// m_Duration seconds later.
    /// </summary>
    public float m_StartTime;
    public float m_Duration = 1F;
    public float m_ShakeScope = 0.1F;
    /// <summary>
    /// The shake only changes on frames where Time.frameCount is a multiple of this value, and 0
    /// turns it off. With 4 the offset changes on frames 4, 8, 12 and stays in place between them.
    /// </summary>
    public int m_RateFrame = 4;
    public bool m_IgnoreTimeScale = true; //时间不受timeScale影响

    [HideInInspector]
    public float m_EnableTime;
    [HideInInspector]
    public bool m_IsEnd;
    [HideInInspector]
    public Dictionary<int, Vector3> m_ChildVector3;
    [HideInInspector]
    public Vector3 m_LastVec3 = Vector3.zero;

    void OnEnable()
    {
        // Time origin for the shake window, taken from the same clock that LateUpdate reads.
        m_EnableTime = m_IgnoreTimeScale ? RealTime.time : Time.time;
    }
    // Use this for initialization
    void Start()
    {
        MarkChild();
    }

    /// <summary>
    /// 记录孩子节点的位置
    /// </summary>
    public void MarkChild()
    {
        // Keyed by GameObject instance ID and holding world positions of direct children only, so
        // restoring them cancels the parent's movement.
        m_ChildVector3 = new Dictionary<int, Vector3>();
        foreach (Transform des in transform)
        {
            int desInstanceID = des.gameObject.GetInstanceID();
            m_ChildVector3[desInstanceID] = des.position;
        }
    }

    /// <summary>
    /// 恢复孩子节点坐标
    /// </summary>
    public void MoveBackChild()
    {
        foreach (Transform des in transform)
        {
            int desInstanceID = des.gameObject.GetInstanceID();
            if (m_ChildVector3 != null && m_ChildVector3.ContainsKey(desInstanceID))
                des.position = m_ChildVector3[desInstanceID];
        }
    }

    public void Reset(float startTime,float duration, float shakeScope, int rateFrame)
    {
        // Removes the old offset before the snapshot is taken again, so the children are recorded
        // at rest.
        ReduceShake();
        OnEnable();
        m_StartTime = startTime;
        m_Duration = duration;
        m_ShakeScope = shakeScope;
        m_RateFrame = rateFrame;
        m_IsEnd = false;
        MarkChild();
    }

    public void ReduceShake()
    {
        // Vector3.zero means no offset is pending.
        if (m_LastVec3 != Vector3.zero)
        {
            transform.localPosition = transform.localPosition - m_LastVec3;
            m_LastVec3 = Vector3.zero;
            MoveBackChild();
        }
    }
    // Update is called once per frame
    void LateUpdate()
    {
        if (m_IsEnd) return;

        if (m_RateFrame == 0)
            return;

        if (Time.frameCount % m_RateFrame != 0)
            return;

        float curTime = m_IgnoreTimeScale ? RealTime.time : Time.time;
        // Runs before the window checks, so the object is back at rest before the start time and
        // once the shake ends.
        ReduceShake();
        if (curTime < m_EnableTime + m_StartTime) //开始时间未到
            return;
        if (curTime > m_EnableTime + m_StartTime + m_Duration) //持续时间到了
        {
            m_IsEnd = true;
            return;
        }
        // The integer max is exclusive, giving 1, 2 or 3 for the x, y or z axis.
        int xyzIdx = UnityEngine.Random.Range(1, 4);
        Vector3 vDir = Vector3.zero;
        switch (xyzIdx)
        {
            case 1:
                vDir = new Vector3(m_ShakeScope, 0, 0);
                break;
            case 2:
                vDir = new Vector3(0, m_ShakeScope, 0);
                break;
            case 3:
                vDir = new Vector3(0, 0, m_ShakeScope);
                break;
        }
        m_LastVec3 = vDir;
        transform.localPosition = transform.localPosition + vDir;
        MoveBackChild();
    }
}

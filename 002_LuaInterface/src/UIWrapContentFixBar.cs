using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Long list in a scroll view made of a few reused children, in the manner of NGUI's
/// UIWrapContent. The children stand m_ItemSize apart, down the list or to the right, and when
/// scrolling takes one beyond an end of the view it moves to the other end and is handed to
/// onInitializeItem with its child index and the item index it now shows (0 for the first item).
/// Unlike UIWrapContent the item index stays inside m_MinIndex..m_MaxIndex, so the list stops at
/// its first and last items and the scroll bar keeps a fixed range; with the two equal the list
/// has no ends. Children whose first item is out of range are hidden.
/// </summary>
public class UIWrapContentFixBar : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public OnInitializeItem onInitializeItem;

    public int m_ItemSize = 100;
    public bool m_Horizontal = false;
    public int m_MinIndex = 0;
    public int m_MaxIndex = 0;

    // The scroll view's panel (this object's parent), which moves as the list scrolls.
    private Transform m_Panel;
    // The view's centre in the panel's parent: the panel's place at Start. Scrolling moves the
    // panel and offsets its clipping the other way, so the view itself stays put.
    private Vector3 m_ViewCenter;
    private List<Transform> m_Children = new List<Transform>();

    void Start()
    {
        m_Panel = transform.parent;
        if (m_Panel != null)
        {
            m_ViewCenter = m_Panel.localPosition;
        }

        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            m_Children.Add(t);
            t.localPosition = m_Horizontal ? new Vector3(i * m_ItemSize, 0f, 0f) : new Vector3(0f, -i * m_ItemSize, 0f);
            if (IsInRange(i))
            {
                UpdateItem(t, i);
            }
            else
            {
                t.gameObject.SetActive(false);
            }
        }
    }

    void LateUpdate()
    {
        if (m_Panel == null || m_Children.Count == 0)
        {
            return;
        }

        Vector3 center = m_ViewCenter;
        if (m_Panel.parent != null)
        {
            center = m_Panel.parent.TransformPoint(center);
        }
        center = transform.InverseTransformPoint(center);

        // The children cover one span; a child more than half a span from the view's centre
        // belongs at the other end.
        float fExtents = m_ItemSize * m_Children.Count * 0.5f;
        for (int i = 0; i < m_Children.Count; ++i)
        {
            Transform t = m_Children[i];
            Vector3 pos = t.localPosition;
            float fDistance = m_Horizontal ? pos.x - center.x : pos.y - center.y;
            float fMove = 0f;
            if (fDistance < -fExtents)
            {
                fMove = fExtents * 2f;
            }
            else if (fDistance > fExtents)
            {
                fMove = -fExtents * 2f;
            }
            if (fMove == 0f)
            {
                continue;
            }

            if (m_Horizontal)
            {
                pos.x += fMove;
            }
            else
            {
                pos.y += fMove;
            }
            if (!IsInRange(GetRealIndex(pos)))
            {
                continue;
            }
            t.localPosition = pos;
            UpdateItem(t, i);
        }
    }

    private int GetRealIndex(Vector3 pos)
    {
        return m_Horizontal ? Mathf.RoundToInt(pos.x / m_ItemSize) : Mathf.RoundToInt(-pos.y / m_ItemSize);
    }

    private bool IsInRange(int iRealIndex)
    {
        if (m_MinIndex == m_MaxIndex)
        {
            return true;
        }
        return iRealIndex >= m_MinIndex && iRealIndex <= m_MaxIndex;
    }

    private void UpdateItem(Transform t, int iWrapIndex)
    {
        if (onInitializeItem != null)
        {
            onInitializeItem(t.gameObject, iWrapIndex, GetRealIndex(t.localPosition));
        }
    }
}

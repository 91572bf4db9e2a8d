// Small replacement for the NGUI plug-in: UICenterOnChild and UIWrapContent, the helpers of a scroll view,
// written from the project's callers.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);
    public delegate void OnFinished();

    public OnCenterCallback onCenter;
    public OnFinished onFinished;

    // Moves the scroll view's panel so that the target sits in the middle of its clipped area. NGUI
    // springs there over a few frames; here it gets there at once.
    public void CenterOn(Transform target)
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel != null && target != null)
        {
            Transform pt = panel.transform;
            Vector3 offset = pt.InverseTransformPoint(target.position) - new Vector3(panel.clipOffset.x, panel.clipOffset.y, 0f);
            offset.z = 0f;
            pt.localPosition = pt.localPosition - offset;
            panel.clipOffset = new Vector2(panel.clipOffset.x + offset.x, panel.clipOffset.y + offset.y);
        }
        if (onCenter != null)
        {
            onCenter(target != null ? target.gameObject : null);
        }
        if (onFinished != null)
        {
            onFinished();
        }
    }
}

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    public OnInitializeItem onInitializeItem;

    protected virtual void Start()
    {
        SortBasedOnScrollMovement();
    }

    // Lays the children out in a row, itemSize apart, and has each one filled in for its place.
    public void SortBasedOnScrollMovement()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            t.localPosition = new Vector3(i * itemSize, 0f, 0f);
            if (onInitializeItem != null)
            {
                onInitializeItem(t.gameObject, i, i);
            }
        }
    }
}

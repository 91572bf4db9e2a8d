// Small replacement for the NGUI plug-in: UIPanel and UIRoot, written from the project's callers. A panel
// batches the widgets below it into draw calls once a frame, as NGUI does in LateUpdate.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPanel : UIRect
{
    public delegate void OnClippingMoved(UIPanel panel);

    // NGUI's first render queue for the draw calls of a panel.
    const int StartingRenderQueue = 3000;

    public OnClippingMoved onClipMove;

    float mAlpha = 1f;
    Vector2 mClipOffset;
    List<UIDrawCall> mDrawCalls = new List<UIDrawCall>();

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

    // Moving the clipped area (a scroll view does) tells onClipMove.
    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (mClipOffset != value)
            {
                mClipOffset = value;
                if (onClipMove != null)
                {
                    onClipMove(this);
                }
            }
        }
    }

    void LateUpdate()
    {
        Rebuild();
    }

    // Widgets in depth order share a draw call while they have the same material and texture; each
    // draw call renders one queue after the one before.
    internal void Rebuild()
    {
        IEnumerable<UIWidget> widgets = GetComponentsInChildren<UIWidget>()
            .Where(w => w.enabled && NGUITools.FindInParents<UIPanel>(w.gameObject) == this)
            .OrderBy(w => w.depth);
        UIDrawCall dc = null;
        Material mat = null;
        Texture tex = null;
        int count = 0;
        foreach (UIWidget w in widgets)
        {
            if (dc == null || w.material != mat || w.mainTexture != tex)
            {
                if (count == mDrawCalls.Count)
                {
                    mDrawCalls.Add(new UIDrawCall());
                }
                dc = mDrawCalls[count];
                dc.renderQueue = StartingRenderQueue + count;
                count++;
                mat = w.material;
                tex = w.mainTexture;
            }
            w.drawCall = dc;
        }
    }
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;

    public int activeHeight { get { return manualHeight; } }

    // NGUI's fixed size scaling: the root scales the UI so that activeHeight pixels fill the height of the
    // UI camera (2 units).
    void Update()
    {
        float size = 2f / activeHeight;
        transform.localScale = new Vector3(size, size, size);
    }
}

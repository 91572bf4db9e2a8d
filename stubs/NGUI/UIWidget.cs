// Small replacement for the NGUI plug-in: UIRect, UIWidget and UIDrawCall, written from the project's
// callers. A widget is a rectangle of width by height placed around its transform by its pivot; its
// panel hands out the draw calls (see UIPanel).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }

    // Set by the panel when it batches its widgets; null until then.
    public UIDrawCall drawCall;

    Color mColor = Color.white;
    Pivot mPivot = Pivot.Center;
    int mWidth = 100;
    int mHeight = 100;
    int mDepth;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }

    // NGUI keeps a widget at least 2 by 2.
    public int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 2); } }
    public int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 2); } }

    public virtual Material material
    {
        get { return null; }
        set { throw new System.NotImplementedException(GetType() + " has no material setter"); }
    }

    public virtual Texture mainTexture
    {
        get { Material mat = material; return mat != null ? mat.mainTexture : null; }
        set { throw new System.NotImplementedException(GetType() + " has no mainTexture setter"); }
    }

    // Bottom-left, top-left, top-right, bottom-right, in the widget's own space.
    public Vector3[] localCorners
    {
        get
        {
            int p = (int)mPivot;
            float x0 = -(p % 3) * 0.5f * mWidth;
            float y0 = -(1f - (p / 3) * 0.5f) * mHeight;
            float x1 = x0 + mWidth;
            float y1 = y0 + mHeight;
            return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    public Vector3[] worldCorners
    {
        get
        {
            Vector3[] corners = localCorners;
            for (int i = 0; i < 4; i++)
            {
                corners[i] = transform.TransformPoint(corners[i]);
            }
            return corners;
        }
    }
}

public class UIDrawCall
{
    public int renderQueue { get; internal set; }
}

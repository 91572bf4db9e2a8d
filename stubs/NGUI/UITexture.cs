// Small replacement for the NGUI plug-in: UITexture, written from the project's callers.
using UnityEngine;

public class UITexture : UIWidget
{
    Texture mTexture;
    Material mMat;

    public override Texture mainTexture
    {
        get { return mTexture != null ? mTexture : (mMat != null ? mMat.mainTexture : null); }
        set { mTexture = value; }
    }

    public override Material material { get { return mMat; } set { mMat = value; } }

    // The widget takes the size of its texture.
    public void MakePixelPerfect()
    {
        if (mTexture != null)
        {
            width = mTexture.width;
            height = mTexture.height;
        }
    }

    // Project addition: re-adds the widget to its panel as OnEnable does, so that its draw call is rebuilt
    // at once with the material's new values.
    public void CallOnEnable()
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (panel != null)
        {
            panel.Rebuild();
        }
    }
}

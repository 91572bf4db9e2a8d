// Small replacement for the NGUI plug-in: UISlider and UIPopupList, written from the project's callers.
// Changing the value runs onChange.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Setting value only stores it and runs onChange; NGUI also redraws the slider's thumb and
/// foreground.
/// </summary>
public class UISlider : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();

    float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue != v)
            {
                mValue = v;
                EventDelegate.Execute(onChange);
            }
        }
    }
}

public class UIPopupList : MonoBehaviour
{
    public Font trueTypeFont;
    public UIFont bitmapFont;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    string mSelectedItem;

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            mSelectedItem = value;
            if (value != null)
            {
                EventDelegate.Execute(onChange);
            }
        }
    }
}

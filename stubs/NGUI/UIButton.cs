// Small replacement for the NGUI plug-in: UIButtonColor and UIButton, written from the project's callers.
// The state colours the widget on the button's object at once (NGUI tweens to it).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SetState ignores its instant argument, which in NGUI skips the colour tween; every state change
/// here sets the widget's colour directly.
/// </summary>
public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled
    }

    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    State mState = State.Normal;
    UIWidget mWidget;
    Color mDefaultColor;

    public State state { get { return mState; } set { SetState(value, false); } }

    public void SetState(State state, bool instant)
    {
        if (mWidget == null)
        {
            mWidget = GetComponent<UIWidget>();
            if (mWidget != null)
            {
                mDefaultColor = mWidget.color;
            }
        }
        mState = state;
        if (mWidget != null)
        {
            mWidget.color = state == State.Hover ? hover : state == State.Pressed ? pressed : state == State.Disabled ? disabledColor : mDefaultColor;
        }
    }
}

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    // A button with a disabled collider takes no touches.
    public bool isEnabled
    {
        get
        {
            Collider col = collider;
            return enabled && (col == null || col.enabled);
        }
        set
        {
            if (isEnabled != value)
            {
                Collider col = collider;
                if (col != null)
                {
                    col.enabled = value;
                    SetState(value ? State.Normal : State.Disabled, false);
                }
                else
                {
                    enabled = value;
                }
            }
        }
    }

    void OnClick()
    {
        if (isEnabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}

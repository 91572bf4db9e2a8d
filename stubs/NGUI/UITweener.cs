// Small replacement for the NGUI plug-in: UITweener, TweenAlpha and TweenPosition, written from the
// project's callers. A tween runs once from its start to its end over duration seconds of real time,
// after delay, then disables itself and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    bool mStarted;
    float mStartTime;
    float mFactor;

    protected virtual void Start()
    {
        Update();
    }

    void Update()
    {
        float time = RealTime.time;
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = time + delay;
        }
        if (time < mStartTime)
        {
            return;
        }
        mFactor += (duration > 0f ? 1f / duration : 1000f) * RealTime.deltaTime;
        if (duration == 0f || mFactor > 1f)
        {
            mFactor = 1f;
            OnUpdate(1f, true);
            enabled = false;
            // The listeners run from a fresh list, so that one of them may add itself again; the others
            // are put back after.
            List<EventDelegate> finished = onFinished;
            onFinished = new List<EventDelegate>();
            EventDelegate.Execute(finished);
            foreach (EventDelegate ed in finished)
            {
                EventDelegate.Add(onFinished, ed);
            }
        }
        else
        {
            OnUpdate(mFactor, false);
        }
    }

    void OnDisable()
    {
        mStarted = false;
    }

    public void PlayForward()
    {
        enabled = true;
        Update();
    }

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = 0f;
        OnUpdate(0f, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        UIRect rect = GetComponent<UIRect>();
        if (rect != null)
        {
            rect.alpha = Mathf.Lerp(from, to, factor);
        }
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localPosition = from * (1f - factor) + to * factor;
    }
}

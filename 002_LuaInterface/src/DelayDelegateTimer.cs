/*
 * Runs a callback once after a delay. Create makes a host GameObject with this component.
 * InitTimer stores the delay and callback but leaves the timer stopped, and StartTimer or Reset
 * arms it. Update then checks elapsed Time.time each frame.
 */
using UnityEngine;

public class DelayDelegateTimer : MonoBehaviour
{
    public delegate void OnCallback();

    OnCallback fun;
    float fTimeLimit;  //如3.0f
    bool bStart = false;
    float fStartTime = 0.0f;

    static public DelayDelegateTimer Create()
    {
        GameObject cachedObject = new GameObject("DelayDelegateTimer");

        DelayDelegateTimer script = cachedObject.AddComponent<DelayDelegateTimer>();

        return script;
    }

    public void InitTimer(float fTimeLimit, OnCallback fun)
    {
        this.fun = fun;
        this.fTimeLimit = fTimeLimit;

        this.bStart = false;

    }

    public void StartTimer()
    {
        this.bStart = true;
        this.fStartTime = Time.time;
    }

    public void StopTimer()
    {
        this.bStart = false;
    }

    public void Reset()
    {
        // Same as StartTimer: the countdown restarts from now, even after the callback has fired.
        this.bStart = true;
        this.fStartTime = Time.time;
    }

    void Update()
    {
        if (!bStart)
        {
            return;
        }

        float fUseTime = Time.time - fStartTime;
        if (fTimeLimit <= fUseTime)
        {
            // The callback runs before StopTimer, so a StartTimer or Reset called from inside it
            // is cancelled at once.
            fun();
            this.StopTimer();
        }
    }
}

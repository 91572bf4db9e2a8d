/*
 * Runs motion and timing components over counted frames and checks transforms, active flags and
 * saved settings. The timings show a frame step of 1/30 s: 90 degrees a second turns 45 degrees in
 * 15 frames, and a 0.5 s delay has not passed after 10 frames but has after 20. Components are
 * mostly configured on inactive objects so their fields are set when they wake. OpenCGCtrl also
 * reads and writes the opencg run entry in ConfigIni, so its test clears that entry first.
 */
using UnityEngine;
using Xunit;

// Motion and lifetime: frames and time move, shake and switch objects.
public class MotionTests : EngineTest
{
    [Fact]
    public void RotateTurnsBySpeedTimesFrameTime()
    {
        GameObject fan = new GameObject("Fan");
        fan.AddComponent<Rotate>().Rot = 90f;

        Engine.RunFrames(15);

        Assert.Equal(45f, fan.transform.localEulerAngles.y, 2);
    }

    [Fact]
    public void ShakeObjShakesOnOneAxisForItsDurationThenRestoresThePosition()
    {
        GameObject body = new GameObject("Body");
        // Inactive while the start position, child and shake fields are set, so the shake starts
        // from (1, 2, 3).
        body.SetActive(false);
        body.transform.position = new Vector3(1f, 2f, 3f);
        Transform hat = new GameObject("Hat").transform;
        hat.parent = body.transform;
        hat.position = new Vector3(1f, 3f, 3f);
        ShakeObj shake = body.AddComponent<ShakeObj>();
        shake.m_Duration = 0.5f;
        shake.m_ShakeScope = 0.25f;
        shake.m_RateFrame = 2;
        body.SetActive(true);

        Engine.RunFrames(2);
        Vector3 offset = body.transform.position - new Vector3(1f, 2f, 3f);
        // The sum of the absolute parts equals the length only when at most one part is non-zero,
        // so both lines together show the 0.25 offset lies on one axis.
        Assert.Equal(0.25f, Mathf.Abs(offset.x) + Mathf.Abs(offset.y) + Mathf.Abs(offset.z), 4);
        Assert.Equal(0.25f, offset.magnitude, 4);
        // The hat keeps its world position while its parent shakes.
        Assert.True(Vector3.Distance(new Vector3(1f, 3f, 3f), hat.position) < 1e-5f);

        Engine.RunFrames(20);
        // 22 frames, about 0.73 s, is past the 0.5 s duration; the end flag is set and the body is
        // back at its start.
        Assert.True(shake.m_IsEnd);
        Assert.Equal(new Vector3(1f, 2f, 3f), body.transform.position);
        Assert.True(Vector3.Distance(new Vector3(1f, 3f, 3f), hat.position) < 1e-5f);
    }

    [Fact]
    public void DelayShowAndDelayDisableSwitchTheirObjectAfterTheDelay()
    {
        GameObject shown = new GameObject("Shown");
        // SetDalayTime hides the object now and shows it once the delay has run.
        shown.AddComponent<DelayShow>().SetDalayTime(0.5f);
        GameObject hidden = new GameObject("Hidden");
        hidden.SetActive(false);
        hidden.AddComponent<DelayDisable>().delayTime = 0.5f;
        hidden.SetActive(true);

        Engine.RunFrames(10);
        // 10 frames is about 0.33 s, short of 0.5; 20 frames, about 0.67 s, is past it.
        Assert.False(shown.activeSelf);
        Assert.True(hidden.activeSelf);
        Engine.RunFrames(10);
        Assert.True(shown.activeSelf);
        Assert.False(hidden.activeSelf);

        // Each enable starts the delay again.
        hidden.SetActive(true);
        Engine.RunFrames(10);
        Assert.True(hidden.activeSelf);
        Engine.RunFrames(10);
        Assert.False(hidden.activeSelf);
    }

    [Fact]
    public void OpenCGCtrlPlaysTheOpeningOnTheFirstRunAndItsSkipButtonEndsItForGood()
    {
        // Deleting the run entry makes this the first run.
        ConfigIni.Del("opencg", "run");
        GameObject cg = new GameObject("CG");
        cg.SetActive(false);
        GameObject skip = new GameObject("Skip");
        GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener));
        UIPanel panel = new GameObject("Panel", typeof(UIPanel)).GetComponent<UIPanel>();
        TweenAlpha fade = panel.gameObject.AddComponent<TweenAlpha>();
        fade.enabled = false;
        GameObject go = new GameObject("OpenCG");
        go.SetActive(false);
        OpenCGCtrl ctrl = go.AddComponent<OpenCGCtrl>();
        ctrl.m_CGObject = cg;
        ctrl.m_SkipButton = skip;
        ctrl.m_MainCamera = cam.GetComponent<Camera>();
        ctrl.m_MainListener = cam.GetComponent<AudioListener>();
        ctrl.m_MainPanel = panel;
        ctrl.m_MainPanelAlpha = fade;
        go.SetActive(true);

        // On activation the panel is hidden and the main camera is off before any frame runs.
        Assert.Equal(0f, panel.alpha);
        Assert.False(ctrl.m_MainCamera.enabled);
        Engine.RunFrames(20);
        Assert.True(cg.activeSelf);

        // NGUI's click notification on the skip button ends the opening.
        UICamera.Notify(skip, "OnClick", null);
        Engine.RunFrames(1);

        Assert.True(cg == null);
        Assert.False(OpenCGCtrl.IsRunningCG());
        Assert.Equal(1f, panel.alpha);
        Assert.True(ctrl.m_MainCamera.enabled && ctrl.m_MainListener.enabled);
        // The skip records run as 1 in ConfigIni, the entry deleted at the start.
        Assert.Equal("1", ConfigIni.Get("opencg", "run"));
    }
}

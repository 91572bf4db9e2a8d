/*
 * Drives three UI widgets through NGUI events sent with UICamera.Notify and through engine frame
 * steps, then checks their visible state. The widgets are a NumberBar held to its range, a
 * TwHearBeat alpha pulse, and a UIAlertView closed by its own button. Each test builds its own
 * objects in the fresh scene given by EngineTest. The alert test also points Resources at the
 * app's Resources folder before it shows the alert.
 */
using System.IO;
using UnityEngine;
using Xunit;

// UI widgets, driven by NGUI events (UICamera.Notify) and the frame clock.
public class WidgetTests : EngineTest
{
    /// <summary>
    /// Creates a named object with one component of the given type and makes it a child of parent,
    /// so the widget finds it under its parent by name.
    /// </summary>
    static GameObject Child(GameObject parent, string name, System.Type type)
    {
        GameObject go = new GameObject(name, type);
        go.transform.parent = parent.transform;
        return go;
    }

    [Fact]
    public void NumberBarKeepsItsValueInRangeWhileAButtonIsHeld()
    {
        GameObject bar = new GameObject("NumberBar");
        // The bar stays inactive until its children and the NumberBar are all added, so anything
        // the component does on activation already sees the buttons and label.
        bar.SetActive(false);
        GameObject add = Child(bar, "BtnAdd", typeof(UIButton));
        GameObject reduce = Child(bar, "BtnReduce", typeof(UIButton));
        Child(bar, "LabInput", typeof(UILabel));
        NumberBar numbers = bar.AddComponent<NumberBar>();
        bar.SetActive(true);
        Assert.False(reduce.GetComponent<UIButton>().enabled);
        numbers.SetRange(1, 20, 1);

        // The press steps the value at once, from 1 to 2. Holding it for 90 frames keeps stepping
        // until the value stops at the upper bound of 20, where the add button is disabled.
        UICamera.Notify(add, "OnPress", true);
        Assert.Equal(2, numbers.GetValue());
        Engine.RunFrames(90);
        UICamera.Notify(add, "OnPress", false);
        Assert.Equal(20, numbers.GetValue());
        Assert.False(add.GetComponent<UIButton>().enabled);
        Assert.Equal(UIButtonColor.State.Disabled, add.GetComponent<UIButton>().state);

        // One held frame on reduce moves the value only from 20 to 19, and leaving the top bound
        // enables add again.
        UICamera.Notify(reduce, "OnPress", true);
        Engine.RunFrames(1);
        UICamera.Notify(reduce, "OnPress", false);
        Assert.Equal(19, numbers.GetValue());
        Assert.True(add.GetComponent<UIButton>().enabled);

        // SetValue is clamped as well: 99 reads back as 20.
        numbers.SetValue(99);
        Assert.Equal(20, numbers.GetValue());
    }

    [Fact]
    public void TwHearBeatFadesOutAfterASecondThenBackIn()
    {
        GameObject heart = new GameObject("Heart", typeof(UISprite), typeof(TweenAlpha), typeof(TwHearBeat));
        UISprite sprite = heart.GetComponent<UISprite>();

        // After 60 frames alpha is near 0.5, checked to one decimal place. It is near 0.5 again 45
        // frames later, with the tween's target set back to 1, and 30 frames after that it reaches
        // full alpha.
        Engine.RunFrames(60);
        Assert.Equal(0.5f, sprite.alpha, 1);
        Engine.RunFrames(45);
        Assert.Equal(0.5f, sprite.alpha, 1);
        Assert.Equal(1f, heart.GetComponent<TweenAlpha>().to);
        Engine.RunFrames(30);
        Assert.Equal(1f, sprite.alpha);
    }

    [Fact]
    public void UIAlertViewShowsItsMessageAndItsCloseButtonRunsTheCallbackOnce()
    {
        Resources.Root = Path.Combine(StandInServer.Repo, "002_LuaInterface", "Resources");
        new GameObject("UI Root");
        int closed = 0;
        UIAlertView.ShowAlert("Title", "Message");
        // The callback is set after ShowAlert returns, and the test expects it to run exactly once
        // on the close click and then be reset to null.
        UIAlertView.m_OnClickClose = () => closed++;
        GameObject tips = UIAlertView.thisGameObj;
        Assert.Equal("Message", tips.transform.Find("DescLab").GetComponent<UILabel>().text);

        UICamera.Notify(tips.transform.Find("BtnClose").gameObject, "OnClick", null);
        Engine.RunFrames(1);

        Assert.Equal(1, closed);
        // Unity's overloaded == makes a destroyed object compare equal to null even though the
        // reference is still held.
        Assert.True(tips == null);
        Assert.Null(UIAlertView.m_OnClickClose);
    }
}

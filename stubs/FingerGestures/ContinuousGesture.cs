// Small replacement for the FingerGestures plug-in: the pinch, drag and twist gestures that it delivers by
// SendMessage "OnPinch", "OnDrag" and "OnTwist"; the host or a test sends them. Kept apart from
// EasyTouch's Gesture.
using UnityEngine;

public enum ContinuousGesturePhase
{
    None = 0,
    Started,
    Updated,
    Ended
}

public class ContinuousGesture
{
    public ContinuousGesturePhase Phase;
}

public class PinchGesture : ContinuousGesture
{
    // The change of the gap between the two fingers since the last update, in pixels.
    public float Delta;
}

public class DragGesture : ContinuousGesture
{
    public Vector2 DeltaMove;
    public Vector2 TotalMove;
}

public class TwistGesture : ContinuousGesture
{
}

// Small replacement for the EasyTouch plug-in: Gesture, what a touch event hands its handlers, written from
// the project's callers. Positions are in screen pixels.
using UnityEngine;

public class Gesture
{
    public int fingerIndex;
    public int touchCount;
    public Vector2 startPosition;
    public Vector2 position;
    public Vector2 deltaPosition;
}

// Small replacement for the EasyTouch plug-in: EasyJoystick and MovingJoystick, written from the project's
// callers. The host or a test moves a joystick with the Raise methods.
using UnityEngine;

public class EasyJoystick : MonoBehaviour
{
    public delegate void JoystickMoveHandler(MovingJoystick move);
    public delegate void JoystickMoveEndHandler(MovingJoystick move);

    public static event JoystickMoveHandler On_JoystickMove;
    public static event JoystickMoveEndHandler On_JoystickMoveEnd;

    public static void RaiseJoystickMove(MovingJoystick move) { if (On_JoystickMove != null) On_JoystickMove(move); }
    public static void RaiseJoystickMoveEnd(MovingJoystick move) { if (On_JoystickMoveEnd != null) On_JoystickMoveEnd(move); }
}

public class MovingJoystick
{
    public string joystickName;
    public Vector2 joystickAxis;
}

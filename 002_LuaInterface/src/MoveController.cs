/*
 * Forwards moves of the joystick named "EasyJoystick" to Lua: map.MoveHero gets the stick axis as
 * an x/z direction, and map.StopHero is called when the stick is released. Handlers are added in
 * OnEnable and removed on disable or destroy. Removing a new delegate works because delegates
 * compare equal by target and method.
 */
using UnityEngine;

public class MoveController : MonoBehaviour
{
    /// <summary>
    /// Returns null when no Lua instance exists, and both handlers call through it without
    /// checking.
    /// </summary>
    LuaProxy m_LuaProxy
    {
        get
        {
            if(!LuaProxy.HasInstance())
            {
                return null;
            }
            return LuaProxy.GetInstance();
        }
    }
    void OnEnable()
    {
        EasyJoystick.On_JoystickMove += new EasyJoystick.JoystickMoveHandler(OnJoystickMove);
        EasyJoystick.On_JoystickMoveEnd += new EasyJoystick.JoystickMoveEndHandler(OnJoystickMoveEnd);
    }
    void OnDisable()
    {
        EasyJoystick.On_JoystickMove -= new EasyJoystick.JoystickMoveHandler(OnJoystickMove);
        EasyJoystick.On_JoystickMoveEnd -= new EasyJoystick.JoystickMoveEndHandler(OnJoystickMoveEnd);
    }
    void OnDestroy()
    {
        EasyJoystick.On_JoystickMove -= new EasyJoystick.JoystickMoveHandler(OnJoystickMove);
        EasyJoystick.On_JoystickMoveEnd -= new EasyJoystick.JoystickMoveEndHandler(OnJoystickMoveEnd);
    }  
    void OnJoystickMoveEnd(MovingJoystick move)
    {
        if(move.joystickName == "EasyJoystick")
        {            
            m_LuaProxy.Require("map");
            m_LuaProxy.CallFunction("map.StopHero");            
        }
    }

    void OnJoystickMove(MovingJoystick move)
    {
        if(move.joystickName != "EasyJoystick")
        {
            return;
        }
        float joystickX = move.joystickAxis.x;
        float joystickY = move.joystickAxis.y;
        // A centred stick sends nothing; axis (0.5, -1) sends Vector3(0.5, 0, -1).
        if(joystickY != 0 || joystickX != 0)
        {
            m_LuaProxy.Require("map");
            m_LuaProxy.CallFunction("map.MoveHero", new Vector3(joystickX, 0.0f, joystickY));
        }
    }
}

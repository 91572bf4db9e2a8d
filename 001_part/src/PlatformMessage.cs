/*
 * Turns each On* call into a SendMessage broadcast, under the same event name with a "PlatformOn"
 * prefix, to every script on this GameObject. One such script is the game-specific component that
 * PlatformInterface.CreateMessageObject adds beside this one. It also holds the PlatformInterface
 * given when it was created.
 */
using UnityEngine;

public class PlatformMessage : MonoBehaviour
{
    private PlatformInterface m_Interface;

    public void SetPlatformInterface(PlatformInterface pInterface)
    {
        m_Interface = pInterface;
    }

    public PlatformInterface GetPlatformInterface()
    {
        return m_Interface;
    }

    public void OnInitSDK(string sResult)
    {
        // SendMessage requires a receiver by default, so Unity logs an error if no component on
        // this object defines the target method.
        gameObject.SendMessage("PlatformOnInitSDK", sResult);
    }

    public void OnInitSDKError(string sResult)
    {
        gameObject.SendMessage("PlatformOnInitSDKError", sResult);
    }

    public void OnSendCode(string sResult)
    {
        gameObject.SendMessage("PlatformOnSendCode", sResult);
    }

    public void OnSendCodeError(string sResult)
    {
        gameObject.SendMessage("PlatformOnSendCodeError", sResult);
    }

    public void OnLogin(string sResult)
    {
        gameObject.SendMessage("PlatformOnLogin", sResult);
    }

    public void OnLoginError(string sResult)
    {
        gameObject.SendMessage("PlatformOnLoginError", sResult);
    }

    public void OnLogout(string sResult)
    {
        gameObject.SendMessage("PlatformOnLogout", sResult);
    }

    public void OnSwitchAccount(string sResult)
    {
        gameObject.SendMessage("PlatformOnSwitchAccount", sResult);
    }

    public void OnQuickReg(string sResult)
    {
        gameObject.SendMessage("PlatformOnQuickReg", sResult);
    }

    public void OnReg(string sResult)
    {
        gameObject.SendMessage("PlatformOnReg", sResult);
    }

    public void OnRegError(string sResult)
    {
        gameObject.SendMessage("PlatformOnRegError", sResult);
    }

    public void OnPay(string sResult)
    {
        gameObject.SendMessage("PlatformOnPay", sResult);
    }

    public void OnErrorCode(string sResult)
    {
        gameObject.SendMessage("PlatformOnErrorCode", sResult);
    }

    public void OnDebugCode(string sResult)
    {
        gameObject.SendMessage("PlatformOnDebugCode", sResult);
    }

    public void OnGotoMyPlatformCenter()
    {
        // Sent with no argument, so receivers take no parameter.
        gameObject.SendMessage("PlatformOnGotoMyPlatformCenter");
    }

    public void OnExit()
    {
        gameObject.SendMessage("PlatformOnExit");
    }

    public void OnQuit(string sResult)
    {
        // The result string is not forwarded; receivers get no argument.
        gameObject.SendMessage("PlatformOnQuit");
    }

    public void OnRecharge(string sResult)
    {
        gameObject.SendMessage("PlatformOnRecharge", sResult);
    }
}

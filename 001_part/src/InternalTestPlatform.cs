/*
 * Implements the platform interface with no native SDK. Login state is just the user id given to
 * SetUserId, the token is a fixed string, and InitSDK, Login and Logout each send their result
 * message with an empty payload to the message object.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class InternalTestPlatform : PlatformInterface
{
    public string m_UserId;
    public InternalTestPlatform()
    {
    }
    public override void SetUserId(string sUserId) { m_UserId = sUserId; }
    public override string GetUserId() { return m_UserId; }
    public override string GetUserName() { return GetUserId(); }
    public override string GetToken() { return "InternalTestToken"; }
    public override void InitSDK() 
    {
        PlatformMessage msg = GetMessageObject();
        msg.SendMessage( "OnInitSDK", string.Empty );
    }

    public override void Login() 
    {
        PlatformMessage msg = GetMessageObject();
        msg.SendMessage("OnLogin", string.Empty);
    }
    public override void Logout() 
    {
        PlatformMessage msg = GetMessageObject();
        msg.SendMessage("OnLogout", string.Empty);
    }
    public override bool IsLogined()
    {
        // The platform counts as logged in once a non-empty user id has been set, and Login itself
        // never sets one.
        return !string.IsNullOrEmpty(m_UserId); 
    }
    public override void PayJSON(JSONObject obj)
    {
        UnityEngine.Debug.Log(obj.ToString());
    }
}

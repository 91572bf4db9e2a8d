/*
 * Quits the application when OnQuit is called, ignoring its string argument.
 */
using UnityEngine;

public class GuoPanAndroidPlatformMessage : PlatformMessage
{
    public void OnQuit(string sResult)
    {
        Application.Quit();
    }
}

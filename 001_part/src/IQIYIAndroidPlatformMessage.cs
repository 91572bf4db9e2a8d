/*
 * Quits the application when OnExitGame is called, ignoring its string argument.
 */
using UnityEngine;

public class IQIYIAndroidPlatformMessage : PlatformMessage
{
    public void OnExitGame(string sResult)
    {
        Application.Quit();
    }
}

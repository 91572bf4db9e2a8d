using UnityEngine;

/// <summary>
/// Watches the log for the graphics device being lost (Direct3D on Windows reports "device lost"
/// when the screen is locked or the display mode changes). Connection asks every frame and drops
/// the link, because the game was frozen while the device was gone.
/// </summary>
public class DebugView : MonoBehaviour
{
    private static bool m_IsDeviceLost = false;

    static DebugView()
    {
        Application.RegisterLogCallback(HandleLog);
    }

    static void HandleLog(string sLog, string sStackTrace, LogType type)
    {
        if (sLog != null && sLog.IndexOf("device lost") >= 0)
        {
            m_IsDeviceLost = true;
        }
    }

    /// <summary>
    /// True once for each time the device was lost since the last call.
    /// </summary>
    public static bool PopDeviceLostMessage()
    {
        bool bIsLost = m_IsDeviceLost;
        m_IsDeviceLost = false;
        return bIsLost;
    }
}

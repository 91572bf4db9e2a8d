/*
 * Wraps queries to an Android Java helper class and to Unity's current activity, so device model,
 * OS version, memory, MAC, IDs, battery, brightness, notch inset and CPU data are reachable as
 * static calls. Identity and hardware values are cached in static fields after the first usable
 * answer. An empty string, "unknown" or -1 marks a value as not yet fetched. The helper class
 * handle and the activity handle are each created lazily on first use, then shared by every later
 * call. GetMac2 instead reads the MAC through .NET network interfaces and needs no Java side.
 */
using UnityEngine;
using System;
using System.Net.NetworkInformation;

public class DeviceInfo
{
    /// <summary>
    /// Both this and m_SystemVersion treat empty as not fetched. An empty or null reply from Java
    /// is not kept, so the next call asks again.
    /// </summary>
    private static string m_DeviceModel = string.Empty;

    private static string m_SystemVersion = string.Empty;

    private static string m_MacAddr = "unknown";

    /// <summary>
    /// -1 marks not fetched. Any negative reply is requested again on the next call, while zero or
    /// more is kept for good.
    /// </summary>
    private static long m_ValidateMemory = -1;

    /// <summary>
    /// Shared handle to the Java helper class, created by InitJavaObject and reused by every
    /// CallStatic below.
    /// </summary>
    private static AndroidJavaClass m_JavaClass;
    /// <summary>
    /// This and m_Freq use -1 as not fetched. Any non-negative reply, including 0, is cached
    /// permanently.
    /// </summary>
    private static int m_CoreNums = -1;
    private static int m_Freq = -1;

    /// <summary>
    /// Unity's current activity, fetched from UnityPlayer.currentActivity by whichever battery,
    /// brightness or inset call runs first.
    /// </summary>
    private static AndroidJavaObject m_CurrentActivity = null;


    /// <summary>
    /// Runs a MAC query, which creates the Java class handle. The returned address is not written
    /// to m_MacAddr, and any exception, such as running off Android, is swallowed.
    /// </summary>
    public static void Init()
    {
        try
        {
            InternalGetMAC();            
        }
        catch (Exception)
        {
        }
    }


    public static string GetDeviceModel() {
        if (string.IsNullOrEmpty(m_DeviceModel)) {
            m_DeviceModel = InternalGetDeviceModel();            
        }

        return m_DeviceModel;
    }


    public static string GetSystemVersion() {
        if (string.IsNullOrEmpty(m_SystemVersion)) {
            m_SystemVersion = InternalGetSystemVersion();
        }

        return m_SystemVersion;
    }

    public static long GetValidateMemory() {
        if (m_ValidateMemory < 0) {
            m_ValidateMemory = InternalGetValidateMemory();
        }

        return m_ValidateMemory;
    }


    /// <summary>
    /// Queries again while the cache still holds "unknown". Once Java returns another string, that
    /// string is kept. If the query throws, the previous value is returned, which is "unknown" at
    /// first.
    /// </summary>
    public static string GetMAC() {
        try
        {
            if (m_MacAddr.Equals("unknown"))
            {
                m_MacAddr = InternalGetMAC();
            }
        }
        catch (Exception)
        {   
        }
        return m_MacAddr;
    }

    /// <summary>
    /// 取得电池电量
    /// </summary>
    public static double GetBatteryLevel()
    {
        // Not cached and not wrapped in try: the activity call runs every time, and any Java
        // exception reaches the caller. The same holds for the charger, brightness and inset calls
        // below.
        return InternalGetBatteryLevel();
    }

    /// <summary>
    /// 获取安卓ID
    /// </summary>
    /// <returns></returns>
    public static string GetAndroidID()
    {
		// "unknown" is returned when the Java call throws. The ID is never cached, so each call
		// crosses to Java again; GetImei behaves the same way.
		string androidID = "unknown";
		try{
        	androidID = InternalGetAndroidID();
		}catch (Exception)
        {
        }
		return androidID;
    }

    public static string GetImei() {
        string imei = "unknown";
        try {
            imei = InternalGetImei();
        } catch (Exception) {
        }
        return imei;
    }

    /// <summary>
    /// 是否插着充电器
    /// </summary>
    /// <returns></returns>
    public static bool IsBatteryUnplugged()
    {
        return InternalIsBatteryUnplugged();
    }

    /// <summary>
    /// 设置手机亮度
    /// </summary>
    public static void SetBrightness(float val)
    {
        InternalSetBrightness(val);
    }

    /// <summary>
    /// 获取手机亮度
    /// </summary>
    public static float GetBrightness()
    {
        return InternalGetBrightness();
    }

    /// <summary>
    /// 获取刘海高度
    /// </summary>
    /// <returns></returns>
    public static int GetSafeInsetTop()
    {
        return InternalGetSafeInsetTop();
    }

    /// <summary>
    /// Only the first call creates the handle; later calls do nothing.
    /// </summary>
    private static void InitJavaObject()
    {
        if (m_JavaClass == null)
        {
            m_JavaClass = new AndroidJavaClass("com.griffin.android.gameplugins.helper.DeviceInfo");
        }
    }


    public static int GetNumCores()
    {
        // Once a non-negative count has arrived, the Java call is skipped for the rest of the run.
        if (m_CoreNums >= 0)
        {
            return m_CoreNums;
        }
        InitJavaObject();
        m_CoreNums = m_JavaClass.CallStatic<int>("InternalGetNumCores");
        return m_CoreNums;
    }

    public static int GetMaxCpuFreq()
    {
        if (m_Freq >= 0)
        {
            return m_Freq;
        }
        InitJavaObject();
        m_Freq = m_JavaClass.CallStatic<int>("InternalGetMaxCpuFreq");
        return m_Freq;
    }

    static string InternalGetAndroidID()
    {
        InitJavaObject();
        return m_JavaClass.CallStatic<string>("InternalGetAndroidID");
    }

    static string InternalGetDeviceModel()
    {
        InitJavaObject();
        return m_JavaClass.CallStatic<string>("InternalGetDeviceModel");
    }


    static string InternalGetSystemVersion() {
        InitJavaObject();
        return m_JavaClass.CallStatic<string>("InternalGetSystemVersion");
    }


    static long InternalGetValidateMemory() {
        InitJavaObject();
        return m_JavaClass.CallStatic<long>("InternalGetValidateMemory");
    }

    static string InternalGetMAC()
    {
        InitJavaObject();        
        return m_JavaClass.CallStatic<string>("InternalGetMAC");
    }

    static string InternalGetImei() {
        InitJavaObject();
        return m_JavaClass.CallStatic<string>("InternalGetImei");
    }

    static double InternalGetBatteryLevel() {
        // The activity lookup is repeated in each activity-based helper. Whichever runs first
        // fills m_CurrentActivity for the rest.
        if (m_CurrentActivity == null)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            m_CurrentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }
       

        
        return m_CurrentActivity.Call<double>("getBatteryLevel");               
    }

    static bool InternalIsBatteryUnplugged()
    {
        if (m_CurrentActivity == null)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            m_CurrentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }

        return m_CurrentActivity.Call<bool>("isBatteryUnplugged");
    }


    static void InternalSetBrightness(float val)
    {
        if (m_CurrentActivity == null)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            m_CurrentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }

        m_CurrentActivity.Call("setBrightness", val);
    }

    static float InternalGetBrightness()
    {
        if (m_CurrentActivity == null)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            m_CurrentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }

        return m_CurrentActivity.Call<float>("getBrightness");
    }

    static int InternalGetSafeInsetTop()
    {
        if (m_CurrentActivity == null)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            m_CurrentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }

        return m_CurrentActivity.Call<int>("getSafeInsetTop");
    }

    /// <summary>
    /// Walks the interfaces in order and stops at the first one that is described as "en0" or has a
    /// non-empty address. For example, with [lo (empty address), wlan0 (non-empty)], lo gives "" so
    /// the loop goes on, and wlan0's address is returned.
    /// </summary>
    public static string GetMac2() {
        string addr = string.Empty;

        try {
            NetworkInterface[] allNetworkInterfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            foreach (var item in allNetworkInterfaces) {
                // Logs one line per interface visited.
                UnityEngine.Debug.Log(item.Description);
                // An en0 interface ends the search even when its address is empty.
                if (item.Description == "en0") {
                    addr = item.GetPhysicalAddress().ToString();
                    break;
                }
                else {
                    addr = item.GetPhysicalAddress().ToString();
                    if (addr != string.Empty) {
                        break;
                    }
                }
                
            }
        }
        catch (Exception ex) {
            // The exception is logged, and whatever address was found so far is returned, possibly
            // empty.
            UnityEngine.Debug.LogException(ex);
        }
        
        return addr;
    }

}

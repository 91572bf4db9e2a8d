/*
 * Bridges Android permission checks and requests between the current Unity activity and Lua. The
 * static methods call Java methods of those names on the activity through JNI. RequestPermissions
 * first makes sure a GameObject named by GLOBAL_OBJECT with this component exists. OnGranted and
 * OnRejected take the request code as a string and pass it to OnLuaMessage, which parses it to an
 * int and calls the matching function in the Lua module libs.permission.
 */
using UnityEngine;

//与android自带权限系统交互
public class Permission : MonoBehaviour
{
    /// <summary>
    /// RequestPermissions finds or creates the callback object by this name, so the name also
    /// decides which object it reuses.
    /// </summary>
    public static string GLOBAL_OBJECT = "Permission";  //静态全局变量

    //监听android原生代码的回调
    void Awake()
    {
        // Keeps the callback object across scene loads so later permission results still find a
        // receiver.
        DontDestroyOnLoad(gameObject);
    }

    //请求的权限被同意
    public void OnGranted(string sRequestCode)
    {
        OnLuaMessage("OnGranted", sRequestCode);
    }

    //请求的权限被拒绝（不包括被系统拒绝的）
    public void OnRejected(string sRequestCode)
    {
        OnLuaMessage("OnRejected", sRequestCode);
    }

    public void OnLuaMessage(string sAct, string sRequestCode)
    {
        // Without a Lua proxy the result is dropped silently.
        if (!LuaProxy.HasInstance())
        {
            return;
        }

        // The code must be numeric: "7" becomes 7, while "" or "abc" throws FormatException before
        // Lua is touched.
        int iRequestCode = int.Parse(sRequestCode);
        LuaProxy lua = LuaProxy.GetInstance();
        lua.Require("libs.permission");
        // sAct picks the Lua function, e.g. "OnGranted" calls libs.permission.OnGranted(code);
        // Require runs first so the module is loaded.
        lua.CallFunction1("libs.permission." + sAct, iRequestCode);
    }


    //检测是否有某权限
    public static bool CheckSelfPermission(string sCheckPermission)
    {
        // The using blocks dispose both Java references once the result has been read.
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                bool bResult = obj_Activity.Call<bool>("CheckSelfPermission", sCheckPermission);
                return bResult;
            }
        }
    }

    //统一使用此接口来请求权限，兼容android6.0+
    public static void RequestPermissions(string aryRequestPermissions, int iRequestCode)
    {
        // Permissions arrive as one comma-separated string, e.g. "A,B" becomes two entries;
        // nothing is trimmed, so spaces around commas stay in the names.
        string[] ary = aryRequestPermissions.Split(',');
        GameObject gameObj = GameObject.Find(GLOBAL_OBJECT);
        
        // The receiver object is created before the request is sent, so it exists when a result
        // comes back.
        if(gameObj == null)
        {
            gameObj = new GameObject(GLOBAL_OBJECT);
            gameObj.AddComponent<Permission>();
        }

        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                obj_Activity.Call("RequestPermissions", ary, iRequestCode);
            }
        }
    }



    public static void ShowPermissionSettingPage(string sContent, string sCheckPermission)
    {
        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // Text and permission name go straight to the activity; nothing is returned and no
                // callback object is created here.
                obj_Activity.Call("ShowPermissionSettingPage", sContent, sCheckPermission);
            }
        }
    }
}

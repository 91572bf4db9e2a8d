/*
 * Connects share actions to native Android code and passes share results on to Lua.
 * CreateMessageObject keeps one GameObject named "ShareAPI" holding this component, and its
 * OnShare hands the result string to the Lua module "shareapi". The static methods look up Unity's
 * current Android activity and call Java methods on it by name.
 */
using UnityEngine;

public class ShareAPI : MonoBehaviour
{
    public void OnShare(string result)
    {
        // Without a Lua proxy the result is dropped, not queued.
        if( LuaProxy.HasInstance() )
        {
            LuaProxy lua = LuaProxy.GetInstance();
            // The module must be loaded before its OnShare function is called.
            lua.Require("shareapi");
            lua.CallFunction1("shareapi.OnShare", result);
        }
    }

    public static void CreateMessageObject()
    {
        GameObject go = GameObject.Find("ShareAPI");
        // Reuses an existing object of that name rather than creating a duplicate.
        if( go == null )
        {
            go = new GameObject("ShareAPI");
        }

        ShareAPI shareApi = go.GetComponent<ShareAPI>();

        // Adds the component only if it is missing, so repeated calls leave a single instance.
        if (shareApi == null)
        {
            go.AddComponent<ShareAPI>();
        } 
    }

    public static void ShareToWeChat(string title, string content, string uri, bool isSelectFreind, int idx)
    {
        AndroidJavaClass jCls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jObj = jCls.GetStatic<AndroidJavaObject>("currentActivity");
        jObj.Call("ShareToWeChat", title, content, uri, isSelectFreind, idx);
    }

    public static void ShareImageToWechat(string title, string content, byte[] bytes, int len, bool isSelectFreind, int idx)
    {
        AndroidJavaClass jCls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jObj = jCls.GetStatic<AndroidJavaObject>("currentActivity");
        jObj.Call("ShareImageToWechat", title, content, bytes, len, isSelectFreind, idx);
    }

    public static bool SaveImageToGallery(string sName, byte[] bs, int len)
    {
        AndroidJavaClass jCls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jObj = jCls.GetStatic<AndroidJavaObject>("currentActivity");
        // Passes back the Java method's boolean result unchanged.
        return jObj.Call<bool>("SaveImageToGallery", sName, bs, len);
    }
}

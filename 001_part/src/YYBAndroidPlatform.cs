/*
 * Implements the platform interface by calling Java methods on the current Unity Android activity.
 * The caller sets ePlatform, which is passed to login and prefixed to the user name. PayJSON
 * derives an item count, loads a goods picture as PNG bytes through a reflected resource loader
 * and sends both to Java pay. If the picture is missing it falls back to a default one, then to a
 * blank texture. InternalGetLoginJSON adds the login type, pay token and two pf values to the base
 * login JSON.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class YYBAndroidPlatform : PlatformInterface
{
    public string ePlatform { get; set; }
    private AndroidJavaClass m_JavaClass = null;
    
    public YYBAndroidPlatform()
    {
    }
    /// <summary>
    /// Caches the UnityPlayer class but reads currentActivity on every call.
    /// </summary>
    AndroidJavaObject GetInstance()
    {
        if (m_JavaClass == null)
        {
            m_JavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        }
        return m_JavaClass.GetStatic<AndroidJavaObject>("currentActivity");
    }
    public override string GetUserId()
    {
        return GetInstance().Call<string>("getUserId");
    }
    public override string GetUserName()
    {
        // ePlatform "a" and user id "123" give "a_123", and a null ePlatform gives "_123".
        return ePlatform + "_" + GetUserId();
    }
    public override string GetToken()
    {
        return GetInstance().Call<string>("getToken");
    }
    public override void InitSDK()
    {
    }
    public override void Login()
    {
        GetInstance().Call("login", ePlatform );
    }
    public override void Logout()
    {
        GetInstance().Call("logout");
    }
    public override bool IsLogined()
    {
        return GetInstance().Call<bool>("isLogined"); 
    }
	public override void GotoPlatformCenter()
    {
        m_Message.SendMessage("OnGotoMyPlatformCenter");
    }

    /// <summary>
    /// Finds a public static GetResource on ResourceManager in Assembly-CSharp by reflection,
    /// including inherited statics. It is invoked with the path and the message object's
    /// GameObject.
    /// </summary>
    public object GetResource(string sPath)
    {
        PlatformMessage obj = GetMessageObject();
        System.Type t = Types.GetType("ResourceManager", "Assembly-CSharp");
        System.Reflection.MethodInfo t_Method = t.GetMethod("GetResource", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy);
        return t_Method.Invoke(null, new object[] { sPath, obj.gameObject });
    }

    /// <summary>
    /// Any exception from encoding, such as a texture that is not readable, yields null so the
    /// caller moves to its next fallback.
    /// </summary>
    public byte[] GetTextureBytes(Texture2D tex)
    {
        try
        {
            return tex.EncodeToPNG();
        }
        catch (System.Exception)
        {

        }
        return null;
    }

    public override void PayJSON(JSONObject obj)
    {
        string p_server_id = obj["p_server_id"].Str;
        int charge_ratio = int.Parse(obj["charge_ratio"].Str);
        string pay_itemnum = ((int)((float.Parse(obj["money"].Str, System.Globalization.CultureInfo.InvariantCulture)) + 0.5) * charge_ratio).ToString();
        // When Str is null, the value's own ToString form is used as the picture name.
        string charge_type = obj["charge_type"].Str ?? obj["charge_type"].ToString();
        
        string goodPicPath = "Textures/goodpic/" + charge_type;

        byte[] bmp_data = null;

        Texture2D texture = GetResource(goodPicPath) as Texture2D;
        if (texture != null)
        {
            bmp_data = GetTextureBytes(texture);
        }
        if (bmp_data == null)
        {
            texture = GetResource("Textures/goodpic/default") as Texture2D;
            if (texture != null)
            {
                bmp_data = GetTextureBytes(texture);
            }
        }
        //兜底
        if (bmp_data == null)
        {
            // A blank 48x48 texture is the last resort, and if even that cannot be encoded, pay is
            // not called.
            texture = new Texture2D(48, 48);
            bmp_data = GetTextureBytes(texture);
        }
        if (bmp_data == null)
        {
            Debug.LogError("no goodpic");
            return;
        }
        texture = null;
        Debug.Log(bmp_data);
        GetInstance().Call("pay",
                           p_server_id, pay_itemnum,
                           bmp_data
                           );
    }
    public string GetPayToken() { return GetInstance().Call<string>("getPayToken"); }
    public override JSONObject InternalGetLoginJSON()
    {
        JSONObject obj = base.InternalGetLoginJSON();
        obj["eplat"] = ePlatform;
        obj["pay_token"] = GetPayToken();
        obj["pf"] = GetPF();
        obj["pfkey"] = GetPFKey();
        return obj;
    }
    public string GetPF() { return GetInstance().Call<string>("getPF"); }
    public string GetPFKey() { return GetInstance().Call<string>("getPFKey"); }
}

using UnityEngine;

/// <summary>
/// Application performance reports: posts one report as a form to the given url, without waiting for
/// the answer.
/// </summary>
public class APM
{
    public static void Submit(string url, int code, int serverid, string uid, string code_msg, string device_id, string device_type, string device_model, string app_ver, string os, string os_ver, string opr, string net_type, string ex, string exl)
    {
        WWWForm form = new WWWForm();
        form.AddField("code", code);
        form.AddField("server_id", serverid);
        form.AddField("uid", uid);
        form.AddField("code_msg", code_msg);
        form.AddField("device_id", device_id);
        form.AddField("device_type", device_type);
        form.AddField("device_model", device_model);
        form.AddField("app_ver", app_ver);
        form.AddField("os", os);
        form.AddField("os_ver", os_ver);
        form.AddField("opr", opr);
        form.AddField("net_type", net_type);
        form.AddField("ex", ex);
        form.AddField("exl", exl);
        new WWW(url, form);
    }
}

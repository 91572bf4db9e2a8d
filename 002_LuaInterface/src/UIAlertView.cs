/*
 * Keeps a single shared message box. ShowAlert instantiates the UIMSGTips prefab under "UI Root"
 * on first use and afterwards only rewrites its title and message. Either button dismisses it and
 * runs m_OnClickClose once, while Close dismisses it without running the callback.
 */
using UnityEngine;
using Boomlagoon.JSON;
using ICSharpCode.SharpZipLib.Zip;

public class UIAlertView : MonoBehaviour
{
    public delegate void OnClickClose();
    public static OnClickClose m_OnClickClose;

    /// <summary>
    /// Null whenever no box is shown, which tells ShowAlert whether to create one.
    /// </summary>
    public static GameObject thisGameObj;

    public static void ShowAlert(string sTitle, string sMessage)
    {
        if (thisGameObj == null)
        {
            thisGameObj = GameObject.Instantiate(Resources.Load("Prefabs/UI/UIMSGTips")) as GameObject;
            thisGameObj.transform.parent = GameObject.Find("UI Root").transform;
            thisGameObj.transform.localScale = new Vector3(1f, 1f, 1f);
            thisGameObj.transform.localPosition = Vector3.zero;
        }

        Transform title = thisGameObj.transform.Find("LabTitle");
        title.GetComponent<UILabel>().text = sTitle;
        Transform context = thisGameObj.transform.Find("DescLab");
        context.GetComponent<UILabel>().text = sMessage;
        InitClick();
    }

    public static void Close()
    {
        GameObject.Destroy(thisGameObj);
        thisGameObj = null;
        m_OnClickClose = null;
    }

    static void InitClick()
    {
        //点击关闭
        Transform btnClose = thisGameObj.transform.Find("BtnClose");
        // The handlers are assigned, not added, so repeated ShowAlert calls do not stack clicks.
        UIEventListener.Get(btnClose.gameObject).onClick = ClickClose;

        Transform btnLab = thisGameObj.transform.Find("BtnLab");
        UIEventListener.Get(btnLab.gameObject).onClick = ClickClose;
    }

    //关闭消息框
    static void ClickClose(GameObject button)
    {
        GameObject.Destroy(thisGameObj);
        thisGameObj = null;
        // The callback is cleared before it runs, so a callback that sets a new one or opens a new
        // alert keeps it.
        OnClickClose callback = m_OnClickClose;
        m_OnClickClose = null;
        if (callback != null)
        {
            callback();
        }
    }
}

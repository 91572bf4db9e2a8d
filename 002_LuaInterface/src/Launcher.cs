/*
 * Drives the launch screen. Awake keeps the screen on, optionally swaps in custom logo and
 * background textures, and initialises device info. The Start coroutine bumps a stored launch
 * counter, sends a launch event and shows the main object with a version checker. Half a second
 * later it hides the native Android splash and schedules its own destruction. The textures chosen
 * in ReplaceRes stay on m_BG, and RealGameStart only sets whether m_BG is visible.
 */
using UnityEngine;
using System.Collections;
using System;

public class Launcher : MonoBehaviour
{
    public GameObject m_VersionChecker;         // VersionChecker脚本
    public GameObject m_VersionChecker2;        // VersionChecker脚本
    public GameObject m_Main;                   // 主画面

    public GameObject m_BG;
    public GameObject m_BG2;
    Texture m_Tex1;
    Texture m_Tex2;
    public GameObject m_Eff1;
    public GameObject m_Eff2;

    void Awake()
    {
        // Keeps the screen awake during loading.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (Config.NEED_REPLACE_RES)
        {
            ReplaceRes();
        }

        DeviceInfo.Init();

        Debug.Log(DeviceInfo.GetSafeInsetTop());
    }

    void OnDestroy()
    {
        m_Tex1 = null;
        m_Tex2 = null;
    }

    /// <summary>
    /// Reads LaunchGame from collect_data, and a missing or unparsable value counts as 0. A stored
    /// "4" becomes 5 and is saved at once. Save failures are logged, and the new value is still
    /// returned.
    /// </summary>
    int AddLaunchTimes()
    {
        string launchTimeStr = ConfigIni.Get("collect_data", "LaunchGame");
        int launchTime = 0;
        if (!string.IsNullOrEmpty(launchTimeStr))
        {
            try
            {
                launchTime = int.Parse(launchTimeStr);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
        launchTime += 1;
        try
        {
            ConfigIni.Set("collect_data", "LaunchGame", string.Empty + launchTime);
            ConfigIni.SaveNow();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
        return launchTime;
    }

	IEnumerator Start()
    {
        AddLaunchTimes();
        
        GameDataCollect.SendEvent("101", "0", string.Empty);
        Config.m_IsXinShouFight = false;
        RealGameStart(false);

        // The splash is hidden only after this wait, so the launch UI activated above is already
        // in place behind it.
        yield return new WaitForSeconds(0.5f);
        
        HideSplash();

        Destroy(gameObject, 10);
    }

    
    public void ReplaceRes()
    {
        // Each file is looked up under the save path first, then in the bundled assets.
        string logoFileName = "loginImage/mr_logo_custom.png";
        string bg1FileName = "loginImage/mr_loading_bg_custom1.png";
        string bg2FileName = "loginImage/mr_loading_bg_custom2.png";

        ////1. 替换Logo
        UITexture uiTexture = null;
        Texture2D tempTex = null;

        Transform tran = m_BG.transform.Find("logo");
        uiTexture = tran.GetComponent<UITexture>();
        // The logo is replaced only when the widget has no texture yet. MakePixelPerfect sizes it
        // to whatever texture results.
        if (null == uiTexture.mainTexture)
        {
            // 优先读本地
            tempTex = ResourceLoader.LoadTextureFromSavePath(logoFileName);
            Debug.Log(tempTex);
            if (null == tempTex)
            {
                tempTex = ResourceLoader.LoadTextureFromAssets(logoFileName);
            }

            if (null != tempTex)
            {
                uiTexture.mainTexture = tempTex;
            }

            uiTexture.MakePixelPerfect();
        }

        //// 2. 替换背景
        uiTexture = m_BG.GetComponent<UITexture>();

        // Both day and night textures are loaded and cached, and fields that are already set are
        // not reloaded.
        if (null == m_Tex1)
        {
            m_Tex1 = ResourceLoader.LoadTextureFromSavePath(bg1FileName);
            if (null == m_Tex1)
            {
                m_Tex1 = ResourceLoader.LoadTextureFromAssets(bg1FileName);
            }
        }
        if (null == m_Tex2)
        {
            m_Tex2 = ResourceLoader.LoadTextureFromSavePath(bg2FileName);
            if (null == m_Tex2)
            {
                m_Tex2 = ResourceLoader.LoadTextureFromAssets(bg2FileName);
            }
        }
        // Local hours 6 through 17 count as day. At 17:59 the hour is 17, so tex1 and m_Eff1 are
        // used. At 18:00 tex2 and m_Eff2 are used. A texture found in neither place is assigned as
        // null.
        int hour = DateTime.Now.Hour;

        if (hour >= 6 && hour < 18)
        {
            // 用tex1
            uiTexture.mainTexture = m_Tex1;

            if (null != m_Eff1)
            {
                m_Eff1.SetActive(true);
            }
            if (null != m_Eff2)
            {
                m_Eff2.SetActive(false);
            }
        }
        else
        {
            // 用tex2
            uiTexture.mainTexture = m_Tex2;

            if (null != m_Eff1)
            {
                m_Eff1.SetActive(false);
            }
            if (null != m_Eff2)
            {
                m_Eff2.SetActive(true);
            }
        }
        uiTexture.MakePixelPerfect();
    }

    /// <summary>
    /// bXinShou selects the second checker and m_BG2. Config.m_DontCheck is cleared here, so it
    /// skips the check for this one launch only. When it skips, no checker is activated and m_BG is
    /// shown.
    /// </summary>
    void RealGameStart(bool bXinShou)
    {
        m_Main.SetActive(true);

        bool bSkipVersionCheck = Config.m_DontCheck;
        Config.m_DontCheck = false;

        if (!bSkipVersionCheck)
        {
            if (bXinShou)
            {                
                m_VersionChecker2.SetActive(true);
                if (null != m_BG2)
                {
                    m_BG2.SetActive(true);
                }
                if (null != m_BG)
                {
                    m_BG.SetActive(false);
                }
            }
            else
            {               
                m_VersionChecker.SetActive(true);
                if (null != m_BG)
                {
                    m_BG.SetActive(true);
                }
                if (null != m_BG2)
                {
                    m_BG2.SetActive(false);
                }
            }
        }
        else
        {
            if (null != m_BG)
            {
                m_BG.SetActive(true);
            }
            if (null != m_BG2)
            {
                m_BG2.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Calls HideSplash on the current Android activity. The using blocks dispose both Java handles
    /// after the call.
    /// </summary>
    public static void HideSplash()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
        {
           jo.Call("HideSplash");
        }
    }
}

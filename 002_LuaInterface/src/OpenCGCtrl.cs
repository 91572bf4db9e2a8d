/*
 * Controls the opening cutscene. Awake reads the config key opencg/run. Below 1, it hides the main
 * panel and turns off the main camera and listener; Start then waits 0.5 s, shows the cutscene and
 * wires the skip button. Otherwise Start skips at once. SkipCG saves the flag, destroys the
 * cutscene and the fade tween, restores the main view and destroys this controller. The static
 * m_Instance lets other code query or end the cutscene.
 */
using UnityEngine;
using System.Collections;

public class OpenCGCtrl : MonoBehaviour {
	public GameObject m_CGObject;
	public GameObject m_SkipButton;
	public Camera m_MainCamera;
	public AudioListener m_MainListener;
	public UIPanel m_MainPanel;
	public TweenAlpha m_MainPanelAlpha;	
	public static OpenCGCtrl m_Instance;
	private int m_Run;
	
    void Awake () {
		m_Instance = this;
		string run = ConfigIni.Get("opencg", "run");
		// A missing or unparsable value leaves m_Run at 0, so the cutscene plays.
		try { m_Run = int.Parse(run); } catch (System.Exception) {}
		if (m_Run < 1) {
			m_MainPanel.alpha = 0f;				
			m_MainCamera.enabled = false;
			m_MainListener.enabled = false;
		}		
	}

    void OnDestroy() {
		m_Instance = null;
		m_MainCamera.enabled = true;
		m_MainListener.enabled = true;
	}
	
	// Use this for initialization
	IEnumerator Start () {	
		if (m_Run < 1) {
			yield return new WaitForSeconds(0.5f);
			m_CGObject.SetActive(true);
		    UIEventListener.Get(m_SkipButton).onClick = OnClickSkipButton;		
		} else {
			SkipCG();
		}	
	}	
	
	void OnClickSkipButton (GameObject go) {
		SkipCG();
	}	
	
	public static void SetSkipFlag() {		
		ConfigIni.Set("opencg", "run", "1");
		ConfigIni.SaveNow();
	}
	
	public static void SkipCG() {
		SetSkipFlag();
		if (m_Instance != null) {
			if (m_Instance.m_CGObject != null)
			    Destroy(m_Instance.m_CGObject);		
			m_Instance.m_MainPanel.alpha = 1f;				
            Destroy(m_Instance.m_MainPanelAlpha); 
		    m_Instance.m_MainCamera.enabled = true;
			m_Instance.m_MainListener.enabled = true;	
			
			Destroy(m_Instance);
			m_Instance = null;
		}
	}	
	
	public static bool IsRunningCG() {
		return m_Instance != null;
	}
	
	/// <summary>
	/// Marks the cutscene as seen and hides the skip button but leaves it running.
	/// </summary>
	public static void PreCGFinish() {
		SetSkipFlag();	
		if (m_Instance != null) m_Instance.m_SkipButton.SetActive(false);
	}
	
	public static void SmoothDisplay() {
		if (m_Instance != null) {
		    m_Instance.m_MainCamera.enabled = true;
		    // Enabling the alpha tween fades the main panel in, unlike SkipCG's instant alpha of
		    // 1.
		    m_Instance.m_MainPanelAlpha.enabled = true;
		}
	}
}

/*
 * Each time the object is enabled, a timer restarts that deactivates it after delayTime seconds.
 */
using UnityEngine;

public class DelayDisable : MonoBehaviour {
	public float delayTime = 1.0f;
	
	public void DelayFunc()
	{
		gameObject.SetActive(false);
	}
	
	public void OnEnable(){
        CancelInvoke("DelayFunc");
		Invoke("DelayFunc",delayTime);
	}
}

/*
 * Stops the legacy Animation on start, then after delayTime seconds plays the clip named iName at
 * speed iSpeed, or the default clip when iName is empty.
 */
using System.Collections;

using UnityEngine;

public class DelayPlayAni : MonoBehaviour {
	
	public float delayTime;
	
	public string iName;
	
	public float iSpeed = 1.0f;
	// Use this for initialization
	void Start () {
		animation.Stop();
		 
		StartCoroutine(PlayAnimation(delayTime));
		
	}
	
	IEnumerator PlayAnimation(float iTime)
	{
		yield return new WaitForSeconds(iTime);
		
		if(iName!= string.Empty) animation[iName].speed = iSpeed;
		
		if(iName!= string.Empty) animation.Play(iName); else animation.Play();
	}
}

/*
 * Replays the legacy Animation on this object once it has stayed stopped for more than delayTime
 * seconds; the idle timer is reset to zero on every step in which it is still playing.
 */
using UnityEngine;

public class PlayLoopAni : MonoBehaviour {
    public float delayTime = 0;
    private float iTime = 0;
	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate () {
        iTime += Time.deltaTime;
        if(animation.isPlaying)
        {
            iTime = 0;
        }
        if(iTime > delayTime)
        {
            animation.Play();
        }
	}
}

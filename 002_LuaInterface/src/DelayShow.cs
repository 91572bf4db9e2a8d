/*
 * Hides the object on start and shows it after m_DelayTime seconds. SetDalayTime only matters if
 * it is called before Start.
 */
using UnityEngine;

public class DelayShow : MonoBehaviour {
    public float m_DelayTime = 1.0f;

    public void SetDalayTime(float delayTime){
        m_DelayTime = delayTime;
    }

	// Use this for initialization
	void Start () {
        gameObject.SetActive(false);
        Invoke("DelayFunc", m_DelayTime);
	}
	
	void DelayFunc()
	{
		gameObject.SetActive(true);
	}
}

/*
 * Calls toload once, when Unity first runs Start, then removes itself.
 */
using UnityEngine;

public class ActiveToLoad : MonoBehaviour {
	
	public delegate void WaitActiveToLoad();
	public WaitActiveToLoad toload;
	void Start()
	{
		Destroy(this);
		if(toload != null)
		{
			toload();
		}	
	}
}

/*
 * Makes the attached TweenAlpha pulse forever by flipping direction on each finish: 1→0 over 2 s
 * after a 1 s delay, then 0→1 over 1 s with no delay.
 */
using UnityEngine;
public class TwHearBeat : MonoBehaviour {

	TweenAlpha mAlp		= null;
	bool mState				= true;
	// Use this for initialization
	void Start () 
	{
		mAlp	= GetComponent<TweenAlpha>();
		if(mAlp == null)
			return;
		Ctrl();
		EventDelegate.Add(mAlp.onFinished,Ctrl);

	}
	
	void Ctrl()
	{
		EventDelegate.Add(mAlp.onFinished,Ctrl);
		if(mState)
		{
			mAlp.from = 1;
			mAlp.to	  = 0;
			mAlp.duration = 2.0f;
			mAlp.delay  = 1;
			mState=false;
		}
		else
		{
			mAlp.from = 0;
			mAlp.to	  = 1;
			mAlp.duration = 1.0f;
			mAlp.delay  = 0;
			mState=true;
		}
		mAlp.ResetToBeginning();
		mAlp.PlayForward();
	}
}

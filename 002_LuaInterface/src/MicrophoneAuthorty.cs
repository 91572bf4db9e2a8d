/*
 * Receives a microphone permission answer as text and treats any casing of "true" as granted. It
 * then destroys its own GameObject and passes the result to every registered callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class MicrophoneAuthorty : MonoBehaviour {
	public List<OnOnMicrophoneAuthortyDelegate> m_Callback = new List<OnOnMicrophoneAuthortyDelegate>();
	public delegate void OnOnMicrophoneAuthortyDelegate(bool bHasAuthorization);
	public void OnMicrophoneAuthorty(string sResult)
	{
		bool bAuthorty = false;
		if (sResult.ToLower() == "true")
		{
			bAuthorty = true;
		}
		Destroy(gameObject);
		for (int i = 0; i < this.m_Callback.Count; ++i)
		{
			// Logging instead of rethrowing lets the later callbacks still run when one throws.
			try
			{
				this.m_Callback[i](bAuthorty);
			}
			catch (System.Exception ex)
			{
				Debug.LogException(ex);
			}
		}
		
	}
}

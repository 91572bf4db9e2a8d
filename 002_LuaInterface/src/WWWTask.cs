/*
 * Runs one download per URL for any number of waiting Lua indexes, each request on its own
 * GameObject that Start drives and then destroys. StartWWWTask either joins a request already
 * under way or spawns a new one. m_Url2IdxList maps a URL to its waiting indexes, and
 * m_UrlRedirect2 maps a redirect target back to the URL whose list it serves. When a request ends,
 * each waiting index gets libs.resmgr.OnWWWTask with the WWW, or with null on failure. An error
 * carrying a location header instead starts a request to that target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class WWWTask : MonoBehaviour
{
	public static string WWWTASK_GLOBAL_OBJECT = "WWWTask";
	public string m_Url;
	public WWWForm m_WWWForm;
	public static Dictionary<string, List<int>> m_Url2IdxList = new Dictionary<string, List<int>>();
	public static Dictionary<string, string> m_UrlRedirect2 = new Dictionary<string, string>();
	/// <summary>
	/// Seconds between polls of a running request.
	/// </summary>
	public static float m_WaitTime = 0.8f;
	public static void StartWWWTask(string sUrl, int idx, WWWForm wwform)
	{
		// A URL that an earlier request is being redirected to joins that request's list.
		if (WWWTask.m_UrlRedirect2.ContainsKey(sUrl))
		{
			sUrl = WWWTask.m_UrlRedirect2[sUrl];
		}
		// Only the first caller for a URL creates a task, so its form is the one sent and forms
		// from later callers are dropped.
		if (WWWTask.m_Url2IdxList.ContainsKey(sUrl))
		{
			WWWTask.m_Url2IdxList[sUrl].Add(idx);
		}
		else
		{
			List<int> lst = new List<int>();
			lst.Add(idx);
			WWWTask.m_Url2IdxList[sUrl] = lst;
			GameObject go = new GameObject(WWWTask.WWWTASK_GLOBAL_OBJECT);
			WWWTask taskHandle = go.AddComponent<WWWTask>();
			taskHandle.m_Url = sUrl;
			taskHandle.m_WWWForm = wwform;
			UnityEngine.Object.DontDestroyOnLoad(go);
		}
	}
	/// <summary>
	/// Drops all pending lists and destroys tasks found by object name. Because protect is
	/// decremented from 100 before each check, at most 99 objects are destroyed.
	/// </summary>
	public static void ClearAllHandle()
	{
		WWWTask.m_Url2IdxList.Clear();
		WWWTask.m_UrlRedirect2.Clear();
		GameObject go = GameObject.Find(WWWTask.WWWTASK_GLOBAL_OBJECT);
		int protect = 100;
		while (go != null && --protect > 0)
		{
			UnityEngine.Object.DestroyImmediate(go);
			go = GameObject.Find(WWWTask.WWWTASK_GLOBAL_OBJECT);
		}
	}
	private IEnumerator Start()
	{
		WWW www;
		// With a form the request is a POST, otherwise a GET.
		if (this.m_WWWForm == null)
		{
			www = new WWW(this.m_Url);
		}
		else
		{
			www = new WWW(this.m_Url, this.m_WWWForm);
		}
		// Polls until the request finishes or reports an error.
		while (www != null && !www.isDone && string.IsNullOrEmpty(www.error))
		{
			yield return new WaitForSeconds(WWWTask.m_WaitTime);
		}
		try
		{
			List<int> lstIdx = null;
			string sKey = this.m_Url;
			// A redirected task's own URL is not a key, so its list is found under the URL it was
			// redirected from.
			if (!WWWTask.m_Url2IdxList.ContainsKey(sKey))
			{
				sKey = WWWTask.m_UrlRedirect2[this.m_Url];
			}
			lstIdx = WWWTask.m_Url2IdxList[sKey];
			// Both keys leave both maps before any callback runs, so a later StartWWWTask for the
			// same URL starts a fresh request.
			WWWTask.m_Url2IdxList.Remove(this.m_Url);
			WWWTask.m_UrlRedirect2.Remove(this.m_Url);
			WWWTask.m_Url2IdxList.Remove(sKey);
			WWWTask.m_UrlRedirect2.Remove(sKey);
			if (!string.IsNullOrEmpty(www.error))
			{
				string sLocation = string.Empty;
				// Four spellings of the location header are tried in this order.
				if (www.responseHeaders.ContainsKey("Loc"))
				{
					sLocation = www.responseHeaders["Loc"];
				}
				else if (www.responseHeaders.ContainsKey("LOC"))
				{
					sLocation = www.responseHeaders["LOC"];
				}
				else if (www.responseHeaders.ContainsKey("Location"))
				{
					sLocation = www.responseHeaders["Location"];
				}
				else if (www.responseHeaders.ContainsKey("LOCATION"))
				{
					sLocation = www.responseHeaders["LOCATION"];
				}
				if (!string.IsNullOrEmpty(sLocation))
				{
					// A relative target is taken from the URL that was asked for.
					sLocation = new Uri(new Uri(this.m_Url), sLocation).AbsoluteUri;
				}
				// With no redirect target, every waiting index gets null and the response headers
				// are logged. The loop stops early once the Lua instance is gone.
				if (string.IsNullOrEmpty(sLocation))
				{
					foreach (int idx in lstIdx)
					{
						if (!LuaProxy.HasInstance())
						{
							break;
						}
						LuaProxy proxy = LuaProxy.GetInstance();
						try
						{
							proxy.CallFunction2("libs.resmgr.OnWWWTask", idx, null);
						}
						catch (Exception e)
						{
							Debug.LogException(e);
						}
					}
					string sHeaders = "responseHeaders:\n";
					foreach (KeyValuePair<string, string> pair in www.responseHeaders)
					{
						sHeaders = sHeaders + pair.Key + ":" + pair.Value + "\n";
					}
					sHeaders += "responseHeaders end";
					Debug.LogError(www.error + "\n" + sHeaders + "\n" + www.url);
				}
				else if (WWWTask.m_Url2IdxList.ContainsKey(sLocation) || WWWTask.m_UrlRedirect2.ContainsKey(sLocation))
				{
					// The target is already being requested, so the waiting indexes join its list.
					foreach (int idx in lstIdx)
					{
						WWWTask.StartWWWTask(sLocation, idx, null);
					}
				}
				else
				{
					// The new task follows the redirect without the form. The list goes back under
					// this task's URL and the target maps to it, so the new task's lookup finds
					// it.
					GameObject go = new GameObject(WWWTask.WWWTASK_GLOBAL_OBJECT);
					WWWTask taskHandle = go.AddComponent<WWWTask>();
					taskHandle.m_Url = sLocation;
					WWWTask.m_Url2IdxList[this.m_Url] = lstIdx;
					WWWTask.m_UrlRedirect2[sLocation] = this.m_Url;
					taskHandle.m_WWWForm = null;
				}
			}
			else
			{
				// Each index gets the WWW only for the length of its callback, since finally
				// disposes it right after.
				foreach (int idx in lstIdx)
				{
					if (!LuaProxy.HasInstance())
					{
						break;
					}
					LuaProxy proxy = LuaProxy.GetInstance();
					try
					{
						proxy.CallFunction2("libs.resmgr.OnWWWTask", idx, www);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
		finally
		{
			if (www != null)
			{
				www.Dispose();
			}
			// The object is destroyed whatever the outcome, which ends this task.
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}

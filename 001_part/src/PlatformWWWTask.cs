/*
 * Runs HTTP requests through Unity WWW, with one temporary GameObject per request, and merges
 * requests made at the same time for the same URL. StartWWWTask adds callbacks to a static list
 * keyed by URL and creates a task only when no list exists yet. When the request finishes, the
 * task's Start coroutine takes the list, removes the entries and calls every finish or error
 * callback, or follows a redirect header instead. m_UrlRedirect2 maps a redirect target back to
 * the original URL, so new requests for the target join the same list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlatformWWWTask : MonoBehaviour
{
    public delegate void OnWWWFinish(WWW www);
    public delegate void OnWWWError(string sError);

    public class PlatformWWWTaskCallback
    {
        public OnWWWFinish m_OnFinish;
        public OnWWWError  m_OnError;
        public PlatformWWWTaskCallback()
        {
            
        }

        public PlatformWWWTaskCallback(OnWWWFinish onfinish, OnWWWError onerror)
        {
            m_OnError = onerror;
            m_OnFinish = onfinish;
        }
    }

    public static string PLATFORMWWWTASK_GLOBAL_OBJECT = "PlatformWWWTask";
    /// <summary>
    /// Original request URL mapped to the callbacks waiting on it. An entry exists only while a
    /// request for it is running, and IsInTask relies on this.
    /// </summary>
    public static Dictionary<string, List<PlatformWWWTaskCallback>> m_Url2CallbackList = new Dictionary<string, List<PlatformWWWTaskCallback>>();
    /// <summary>
    /// Redirect target mapped to the original URL whose list the target's request will answer.
    /// </summary>
    public static Dictionary<string, string> m_UrlRedirect2 = new Dictionary<string, string>();

    public string m_Url;
    /// <summary>
    /// Null sends a GET; otherwise the form is POSTed. It is set right after AddComponent, before
    /// Start runs.
    /// </summary>
    public WWWForm m_WWWForm;

    public static bool IsInTask(string sUrl)
    {
        return m_Url2CallbackList.ContainsKey(sUrl);
    }

    /// <summary>
    /// Runs once per task. The finally block always disposes the WWW and destroys this GameObject,
    /// even if a callback threw.
    /// </summary>
    IEnumerator Start()
    {
        WWW www = null;        
         // in Web-Server, use Get mechan
        if (m_WWWForm == null)
        {
            www = new WWW(m_Url);
        }
        else
        {
            www = new WWW(m_Url, m_WWWForm);
        }
            
        yield return www;

        if (UnityEngine.Application.isEditor)
        {
            Debug.Log(m_Url);
        }        

        try
        {
            List<PlatformWWWTaskCallback> callbacks = null;

            // A redirected task's own URL is not a key; its list sits under the original URL. For
            // example, if A redirects to B, the list is under A, B maps to A, and B's task finds
            // A.
            string requrl = m_Url;
            if (!m_Url2CallbackList.ContainsKey(requrl))
            {
                requrl = m_UrlRedirect2[m_Url];
            }

            callbacks = m_Url2CallbackList[requrl];
            
            // Entries for both the task's URL and the original are removed before callbacks run,
            // so a callback that requests the same URL starts a fresh request.
            m_Url2CallbackList.Remove(m_Url);
            m_UrlRedirect2.Remove(m_Url);
            
            m_Url2CallbackList.Remove(requrl);
            m_UrlRedirect2.Remove(requrl);
            
            if (!string.IsNullOrEmpty(www.error))
            {                
                string sLocation = string.Empty;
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
                    sLocation = new System.Uri(new System.Uri(m_Url), sLocation).AbsoluteUri;
                }
                if (string.IsNullOrEmpty(sLocation))
                {
                    string sError = www.error;
                    Debug.LogError(sError);
                    foreach (PlatformWWWTaskCallback c in callbacks)
                    {
                        try
                        {
                            if (c.m_OnError != null)
                            {
                                c.m_OnError(sError); //这里作为error返回http返回的错误信息，如http returned 400
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Debug.LogException(ex);
                        }
                    }
                }
                else if (m_Url2CallbackList.ContainsKey(sLocation) || m_UrlRedirect2.ContainsKey(sLocation))
                {
                    // The target is already being requested, so the waiting callbacks join its list.
                    foreach (PlatformWWWTaskCallback c in callbacks)
                    {
                        // Each callback is re-queued on the target with no form, so the original
                        // POST form is not resent.
                        StartWWWTask(sLocation, null, c.m_OnFinish, c.m_OnError);
                    }
                }
                else
                {
                    // Starts a GET for the target and puts the callbacks back under the original
                    // URL, which was just removed. It then maps the target to the original so the
                    // new task can find the list.
                    GameObject go = new GameObject(PLATFORMWWWTASK_GLOBAL_OBJECT);
                    DontDestroyOnLoad(go);

                    PlatformWWWTask task = go.AddComponent<PlatformWWWTask>();
                    task.m_Url = sLocation;
                    m_Url2CallbackList[m_Url] = callbacks;
                    m_UrlRedirect2[sLocation] = m_Url;
                    
                    task.m_WWWForm = null;
                }
            }
            else
            {
                foreach (PlatformWWWTaskCallback c in callbacks)
                {
                    try
                    {
                        if (c.m_OnFinish != null)
                        {
                            c.m_OnFinish(www);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
            }
           
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
        finally
        {            
            if (www != null)
            {
                www.Dispose();
            }

            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Returns at once, and callbacks run when the request finishes.
    /// </summary>
    public static void StartWWWTask(string sUrl, WWWForm wwform, OnWWWFinish onfinish, OnWWWError onerror)
    {
        List<PlatformWWWTaskCallback> callbacks = null;

        // A URL that an earlier request is being redirected to joins that request's list.
        if (m_UrlRedirect2.ContainsKey(sUrl))
        {
            sUrl = m_UrlRedirect2[sUrl];
        }
        // A caller that joins an existing list has its form ignored; only the first caller's form
        // is sent.
        if (m_Url2CallbackList.ContainsKey(sUrl))
        {
            callbacks = m_Url2CallbackList[sUrl];
            callbacks.Add(new PlatformWWWTaskCallback(onfinish, onerror));
            return;
        }

        callbacks = new List<PlatformWWWTaskCallback>();
        callbacks.Add(new PlatformWWWTaskCallback(onfinish, onerror));
        m_Url2CallbackList[sUrl] = callbacks;

        GameObject go = new GameObject(PLATFORMWWWTASK_GLOBAL_OBJECT);
        DontDestroyOnLoad(go);

        PlatformWWWTask task = go.AddComponent<PlatformWWWTask>();
        task.m_Url = sUrl;
        task.m_WWWForm = wwform;
    }
}

/*
 * Keeps a count of how many times each resource is referenced by this object. Release hands the
 * counts back to ResourceManager.SubRef once. The static list tracks every component that still
 * holds counts.
 */
using UnityEngine;
using System.Collections.Generic;

//负责管理对资源 引用 计数
public class ResRef : MonoBehaviour
{
	static public List<ResRef> m_ResRefList=new List<ResRef>();
	public Dictionary<string, int> m_ResCnt=new Dictionary<string, int>();
    public bool m_bReleased=false;

    public void OnDestroy()
    {
        Release();
    }

	/// <summary>
	/// Counts build up per key. Adding 2 and then 3 for one key stores 5.
	/// </summary>
	public void AddRef(string sRef, int iCnt)
	{
		if (!m_ResCnt.ContainsKey(sRef) )
		{
			m_ResCnt[sRef]=iCnt;
		}
		else
		{
			m_ResCnt[sRef]+=iCnt;
		}
		if(!m_ResRefList.Contains(this))
			m_ResRefList.Add(this);
	}
	public void Release()
	{
        // The flag makes Release run only once, even if OnDestroy calls it again.
        if (m_bReleased) return;

		m_ResRefList.Remove(this);
        m_bReleased = true;
		foreach (KeyValuePair<string, int> kvp in m_ResCnt)
		{
			ResourceManager.SubRef(kvp.Key, kvp.Value);
		}
		m_ResCnt.Clear();
	}
		
	static public int CheckResRefValidate()
	{
		int iCnt=0;
		// The loop runs over a copy so that entries can be removed from the static list while it
		// goes.
		List<ResRef> cpylist=new List<ResRef>(m_ResRefList);
		foreach(ResRef rr in cpylist)
		{
			if(rr.m_bReleased)
			{
				m_ResRefList.Remove(rr);
				continue;
			}
			else if(CLib.IsDestroyObject(rr))
			{
				rr.Release();
				m_ResRefList.Remove(rr);
				// The return value is the number of components that CLib.IsDestroyObject reported
				// and that were released here.
				++iCnt;
			}
		}
		return iCnt;
	}
}

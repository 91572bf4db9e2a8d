/*
 * Maps animation names to paths from two parallel inspector lists. The map is built in Awake, and
 * GetAniPath returns an empty string for unknown names.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelAniPath : MonoBehaviour
{
	public List<string> m_AniName=new List<string>();
	public List<string> m_AniPath=new List<string>();
	public Dictionary<string,string> m_Name2Path=new Dictionary<string, string>();

	public void Awake()
	{
		for(int i=0; i<m_AniName.Count; i++)
		{
			// For a repeated name, the last path in the list wins.
			m_Name2Path[m_AniName[i]]=m_AniPath[i];
		}
	}

	public string GetAniPath(string sAniName)
	{
		if(m_Name2Path.ContainsKey(sAniName))
			return m_Name2Path[sAniName];
		return string.Empty;
	}
}

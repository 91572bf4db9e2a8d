/*
 * Records material objects, each with its texture names joined into one string.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelMaterialPath : MonoBehaviour
{
	public List<GameObject> m_MatList;
	public List<string> m_MatTexStrList;
	
	public bool AddMaterial(GameObject mat, List<string> name)
	{
		if (m_MatList == null)
		{
			m_MatList = new List<GameObject>();
            m_MatTexStrList = new List<string>();
		}
		m_MatList.Add(mat);
		// For example, ["a","b"] is stored as "a;b". Duplicates are kept.
		m_MatTexStrList.Add(string.Join(";", name.ToArray()));
		return true;
	}
}

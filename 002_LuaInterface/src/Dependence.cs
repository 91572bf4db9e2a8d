/*
 * Keeps records of the NGUI labels, textures, atlases and popup lists on this object, each with a
 * string stored alongside it. It also keeps resource loader entries keyed by path. When the object
 * is destroyed, every recorded path and loader index is passed to ResourceLoader.SetLoaderState
 * with false.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dependence : MonoBehaviour
{
	public List<UILabel> m_LabelList;
	public List<string> m_LabelStrList;
	
	public List<UITexture> m_TextureList;
	public List<string> m_TextureStrList;
	/// <summary>
	/// Maps a resource path to its loader index. There is one index per path.
	/// </summary>
	public Dictionary<string, string> m_Path2LoaderIndexList=new Dictionary<string, string>();

	public void OnDestroy()
	{
		foreach(KeyValuePair<string,string> kvp in m_Path2LoaderIndexList)
		{
			ResourceLoader.SetLoaderState(kvp.Key, kvp.Value, false);
		}
	}

	public void AddLoaderIndex(string sPath, string sIndex)
	{
		// A second call for the same path replaces the earlier index.
		m_Path2LoaderIndexList[sPath]=sIndex;
	}

	public List<UIAtlas> m_AtlasList;
	public List<string> m_AtlasStrList;
	
	public List<UIPopupList> m_PopupList;
	public List<string> m_PopupStrList;
	
	
	/// <summary>
	/// Each Add method keeps its two lists parallel. The string at an index belongs to the object
	/// at the same index. A duplicate object is ignored, along with its new name, and the method
	/// returns true in every case.
	/// </summary>
	public bool AddUILabel(UILabel label, string name)
	{
		// Only the object list is checked for null. Both lists are created together, so they
		// appear at the same time.
		if (m_LabelList == null)
		{
			m_LabelList = new List<UILabel>();
			m_LabelStrList = new List<string>();
		}
		if ( !m_LabelList.Contains(label) )
		{
			m_LabelList.Add(label);
            m_LabelStrList.Add(name);
		}
		return true;
	}
	
	public bool AddUITexture(UITexture texture, string name)
	{
		if (m_TextureList == null)
		{
			m_TextureList = new List<UITexture>();
			m_TextureStrList = new List<string>();
		}
		if ( !m_TextureList.Contains(texture) )
		{
			m_TextureList.Add(texture);
            m_TextureStrList.Add(name);
		}
		return true;
	}

	public bool AddUIAtlas(UIAtlas atlas, string name)
	{
		if (m_AtlasList == null)
		{
			m_AtlasList = new List<UIAtlas>();
			m_AtlasStrList = new List<string>();
		}
		if ( !m_AtlasList.Contains(atlas) )
		{
			m_AtlasList.Add(atlas);
            m_AtlasStrList.Add(name);
		}
		return true;
	}

	public bool AddUIPopupList(UIPopupList poplist, string name)
	{
		if (m_PopupList == null)
		{
			m_PopupList = new List<UIPopupList>();
			m_PopupStrList = new List<string>();
		}
		if ( !m_PopupList.Contains(poplist) )
		{
			m_PopupList.Add(poplist);
            m_PopupStrList.Add(name);
		}
		return true;
	}
}

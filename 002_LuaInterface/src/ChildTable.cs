using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Table of every child under this object, for Lua to look children up without searching the
/// hierarchy each time (see ChildTableWrapper). Index i of the three lists is the same child: its
/// name, its path below this object ("a/b/c", as Transform.Find takes it) and its Transform.
/// </summary>
public class ChildTable : MonoBehaviour
{
    public List<string> nameList;
    public List<string> fullNameList;
    public List<Transform> tsList;

    /// <summary>
    /// Fills the lists once, depth first in hierarchy order; this object itself is not listed.
    /// Lists already filled, for example saved with a prefab, are kept.
    /// </summary>
    public void CreateTsData()
    {
        if (tsList != null && tsList.Count > 0)
        {
            return;
        }
        nameList = new List<string>();
        fullNameList = new List<string>();
        tsList = new List<Transform>();
        AddChildren(transform, string.Empty);
    }

    private void AddChildren(Transform parent, string sParentPath)
    {
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform ts = parent.GetChild(i);
            string sFullName = string.IsNullOrEmpty(sParentPath) ? ts.name : sParentPath + "/" + ts.name;
            nameList.Add(ts.name);
            fullNameList.Add(sFullName);
            tsList.Add(ts);
            AddChildren(ts, sFullName);
        }
    }
}

/*
 * Component with no behaviour that stores a list of names and a list of Transforms.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("CodeEdit/ChildName2Ts")]
public class ChildName2Ts : MonoBehaviour {
    public List<string> m_NameList;
    public List<Transform> m_TsList;
}

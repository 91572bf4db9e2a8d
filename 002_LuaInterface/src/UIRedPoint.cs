/*
 * Component with no behaviour that stores a name string and one GameObject reference.
 */
using UnityEngine;
[AddComponentMenu("CodeEdit/UIRedPoint")]
public class UIRedPoint : MonoBehaviour {
    public string m_RedName;
    public GameObject m_ClickGo;
}

/*
 * Component with no behaviour that only stores one GameObject reference.
 */
using UnityEngine;

[AddComponentMenu("CodeEdit/BtnBindImg")]
public class BtnBindImg : MonoBehaviour {
    public GameObject m_ImgGo;
}

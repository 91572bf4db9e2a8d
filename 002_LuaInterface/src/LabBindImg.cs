/*
 * Component with no behaviour that only stores one GameObject reference.
 */
using UnityEngine;

[AddComponentMenu("CodeEdit/LabBindImg")]
public class LabBindImg : MonoBehaviour {
    public GameObject m_ImgGo;
}

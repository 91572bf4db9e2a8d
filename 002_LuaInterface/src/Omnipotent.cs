/*
 * Component with no behaviour that stores an integer, two strings and three GameObject references.
 */
using UnityEngine;

[AddComponentMenu("CodeEdit/Omnipotent")]
public class Omnipotent : MonoBehaviour {
    public int m_Type;
    public string m_StrName;
    public string m_StrType;
    public GameObject m_Go1;
    public GameObject m_Go2;
    public GameObject m_Go3;
}

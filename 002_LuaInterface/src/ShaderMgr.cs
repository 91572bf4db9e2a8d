/*
 * Component with no behaviour that holds a list of Shader references.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("CodeEdit/ShaderMgr")]
public class ShaderMgr : MonoBehaviour
{
    public List<Shader> m_ShaderList = new List<Shader>();
}

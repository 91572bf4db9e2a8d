/*
 * Holds the three names that CBDestory passes to cbmgr.RemoveCB.
 */
using Boomlagoon.JSON;
using UnityEngine;
public class CBDestoryData
{
	public string m_MgrName = string.Empty;
	public string m_CBName = string.Empty;
	public string m_KeyName = string.Empty;
}

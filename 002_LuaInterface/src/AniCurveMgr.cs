/*
 * Finds a named AnimationCurve through two parallel lists set in the inspector. The curve at a
 * name's index belongs to that name.
 */
using UnityEngine;
using System.Collections.Generic;


//在unity中调整一下曲线给名字，方便代码中用名字去获取

public class AniCurveMgr : MonoBehaviour
{
	static public AniCurveMgr s_Main = null;
	void Awake()
	{
		s_Main=this;
	}

	public List<string> m_NameList=new List<string>();
	public List<AnimationCurve> m_CurveList=new List<AnimationCurve>();

	/// <summary>
	/// This needs Awake to have run first to set s_Main. It returns null for an unknown name.
	/// </summary>
	static public AnimationCurve GetCurve(string name)
	{
		int idx=s_Main.m_NameList.IndexOf(name);
		if (idx < 0) return null;
		return s_Main.m_CurveList[idx];
	}
}

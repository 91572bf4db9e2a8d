using UnityEngine;

/// <summary>
/// 环境光源遮蔽脚本
/// </summary>
public class CamElide:MonoBehaviour {
	/// <summary>
	/// 需要遮蔽雾化特效
	/// </summary>
	public bool m_ElideFog = true;
	/// <summary>
	/// 需要遮蔽环境光
	/// </summary>
	public bool m_ElideAmbient = true;

	private bool m_FogSetting;

	private Color m_AmbientLight;

	/// <summary>
	/// 渲染前调节参数
	/// </summary>
	private void OnPreRender()
	{
		// Both values are saved before they are overridden, so OnPostRender restores them even
		// when a flag is off.
		m_FogSetting = RenderSettings.fog;
		m_AmbientLight = RenderSettings.ambientLight;
		if (m_ElideFog)
		{
			RenderSettings.fog = false;
		}
		if (m_ElideAmbient)
		{
			RenderSettings.ambientLight = Color.white;
		}
	}
	/// <summary>
	/// 渲染后复原参数
	/// </summary>
	private void OnPostRender()
	{
		RenderSettings.fog = m_FogSetting;
		RenderSettings.ambientLight = m_AmbientLight;
	}


}

/*
 * When the mouse is clicked and the UI did not handle it, casts a ray from the main camera against
 * the "War UI" layer. It sends the hit object and the point it hit to the Lua ClickMap function.
 */
using UnityEngine;

public class TouchMask:MonoBehaviour
{
	private Vector3 m_Pos;//点击位置
	private GameObject m_PickObj = null;//点击的对象
	
	/// <summary>
	/// Resolved in Awake, as the engine allows no layer lookup while the component is constructed.
	/// </summary>
	private int m_MapLayer;//云浮岛层

    private LuaProxy m_LuaProxy
    {
        get 
        {
            if (!LuaProxy.HasInstance())
                return null;
            return LuaProxy.GetInstance();
        }
    }

	void Awake()
	{
		m_MapLayer = LayerMask.NameToLayer ("War UI");
	}

	void LateUpdate()
	{
        //过滤UI消息
        if (UICamera.mHasNotifyThisFrame) return;

		if (Input.GetMouseButtonDown (0))
        {
			Vector3 vPos = Input.mousePosition;				
			if (Camera.main == null) return;

			Ray ray = Camera.main.ScreenPointToRay (vPos);
			RaycastHit hit;
			// The layer mask limits hits to m_MapLayer, up to 10000 units away.
			if (Physics.Raycast (ray, out hit, 10000f, 1 << m_MapLayer)) {
			    m_PickObj = hit.transform.gameObject;
                if (m_PickObj.layer == m_MapLayer)
                {
				   m_Pos = hit.point;
                   PickPos();
                }               
			}
		}			
	}

	public void PickPos()
	{
        // Loads the Lua module before each call, then passes the picked object and point.
        m_LuaProxy.Require("ui.uitouchmask");
        m_LuaProxy.CallFunction("ui.uitouchmask.ClickMap", m_PickObj, m_Pos);
	}
}

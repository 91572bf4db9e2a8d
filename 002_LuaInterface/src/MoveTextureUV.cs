/*
 * Scrolls the UITexture material's "_Mask" offset left by m_ScrollSpeed per second of game time,
 * then calls CallOnEnable.
 */
using UnityEngine;

public class MoveTextureUV : MonoBehaviour {
    public UITexture m_Text;
    public float m_ScrollSpeed;
	
	void Start () {
	
	}
	
	void Update () 
    {
        if (!NGUITools.GetActive(this))
        {
            return;
        }
        float offset = Time.time * m_ScrollSpeed;        
        m_Text.material.SetTextureOffset("_Mask", new Vector2(-offset, 0.0f));
        m_Text.CallOnEnable();
    }
}

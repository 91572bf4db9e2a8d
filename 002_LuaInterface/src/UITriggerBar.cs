using UnityEngine;

/// <summary>
/// A bar that opens and closes on each click, like the header of a folding list. NGUI's OnClick
/// flips the state, and onTrigger gets the new state and this bar.
/// </summary>
public class UITriggerBar : MonoBehaviour
{
    public delegate void OnTrigger(bool isOpen, GameObject go);

    public OnTrigger onTrigger;

    private bool m_IsOpen = false;

    void OnClick()
    {
        m_IsOpen = !m_IsOpen;
        if (onTrigger != null)
        {
            onTrigger(m_IsOpen, gameObject);
        }
    }
}

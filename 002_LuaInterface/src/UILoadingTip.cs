/*
 * Animates a loading spinner. Every m_UpdateFrame-th Update, Rotate advances the start index and
 * shows three consecutive sprites with rising alpha while hiding all the others; SetText and
 * SetEnable change the label and visibility.
 */
using UnityEngine;

public class UILoadingTip : MonoBehaviour
{
    public UISprite[] m_FrameList;
    public int m_CurFrame = 0;
    public UILabel m_LblTip;
    private int m_RendererFrame = 0;
    public int m_UpdateFrame = 10;

    void Update()
    {
        // m_UpdateFrame must be nonzero, because it is used as a modulo divisor; at 10 the spinner
        // moves on every tenth frame.
        if ((++m_RendererFrame) % m_UpdateFrame == 0)
        {
            Rotate();
        }
    }

    public void Rotate()
    {
        m_CurFrame++;
        int len = m_FrameList.Length;
        if (m_CurFrame >= len)
        {
            m_CurFrame = 0;
        }
        for (int i = 0; i < len; i++)
        {
            // With 8 sprites and m_CurFrame wrapping from 7 to 0, indices 0, 1 and 2 are shown
            // with 2 the brightest; the next call shows 1, 2 and 3.
            int idx = (m_CurFrame + i) % len;
            UISprite sprite = m_FrameList[idx];
            if (i < 3)
            {
                if (i == 2)
                {
                    sprite.alpha = 1f;
                }
                else if (i == 1)
                {
                    sprite.alpha = 0.60784316f;
                }
                else if (i == 0)
                {
                    sprite.alpha = 0.21568628f;
                }
                sprite.gameObject.SetActive(true);
            }
            else
            {
                sprite.gameObject.SetActive(false);
            }
        }
    }

    public void SetText(string sText)
    {
        m_LblTip.text = sText;
    }

    public void SetEnable(bool bEnable)
    {
        this.gameObject.SetActive(bEnable);
    }
}

/*
 * Turns on the objects in m_GoList gradually from a coroutine, spreading the work across frames.
 * The shared static settings pick how many objects get turned on: m_Type chooses a budget, and
 * m_DisableOpt or a "zhanshi" name can override it. Objects past the budget stay as they are.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActiveEffect : MonoBehaviour
{
    static public bool m_DisableOpt = false;
    static public bool m_MustShowZhanshi = false;


    /// <summary>
    /// parameter
    /// </summary>
    static public int m_NormalAmount = 15;
    static public int m_LowMemoryAmount = 6;
    static public int m_LowEffectAmount = 10;
    static public int m_ActivePer = 5;
    static public int m_Type = 4;

	public List<GameObject> m_GoList = new List<GameObject>();
    public void Awake()
    {
    }

    System.Collections.IEnumerator Start()
    {
        // Any m_Type other than 1 to 3 keeps the full list count, as type 4 does explicitly.
        int iTolAmount = m_GoList.Count;
        int iAmount = iTolAmount;
        if (m_Type == 1)
            iAmount = m_LowMemoryAmount;
        else if (m_Type == 2)
            iAmount = m_LowEffectAmount;
        else if (m_Type == 3)
            iAmount = m_NormalAmount;
        else if (m_Type == 4)
            iAmount = iTolAmount;

        // The name match ignores case, so a name containing "ZhanShi" also gets the full list.
        if (m_DisableOpt || (m_MustShowZhanshi && gameObject.name.ToLower().IndexOf("zhanshi")>=0))
            iAmount = iTolAmount;

        bool bMiss = false;
        // The loop is capped by the list length as well, so a budget larger than the list is safe.
        // Null entries are skipped.
        for (int i = 0; i < iAmount && i < iTolAmount; ++i)
        {
            GameObject go=m_GoList[i];
            if (go == null) bMiss = true;
            else
            {
                go.SetActive(true);
                // The coroutine pauses only after an object is activated. With m_ActivePer 5, it
                // waits one frame after indices 5, 10 and 15.
                if (i>0 && i % m_ActivePer == 0)
                    yield return null;
            };
        };
    }
}

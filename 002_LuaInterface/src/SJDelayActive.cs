/*
 * Activates go, or this object if go is unset, after delayTime seconds, or during Start when the
 * delay is under 1e-5.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 延时激活
/// </summary>
public class SJDelayActive : MonoBehaviour
{
    /// <summary>
    /// 需要激活的物体
    /// </summary>
    public GameObject go;
    /// <summary>
    /// 延时时间
    /// </summary>
    public float delayTime = 1f;

    void Start()
    {
        if (delayTime < 10E-06f)
        {
            SJDelayActiveFunc();
        }
        else
        {
            Invoke("SJDelayActiveFunc", delayTime);
        }
    }

    private void SJDelayActiveFunc()
    {
        (go != null ? go : this.gameObject).SetActive(true);
    }
}

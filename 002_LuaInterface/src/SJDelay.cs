/*
 * Hides this object and its children at Start. After delayTime it instantiates copyObject, or an
 * object loaded by ResourceManager from copyObjectPath. It then passes the copy to
 * CLib.SetObjLayerEx with this object's layer name, parents it here with an identity local
 * transform, and shows the hierarchy again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// delay display of skill or anything 
/// </summary>
public class SJDelay : MonoBehaviour
{
    public GameObject copyObject = null;
    public float delayTime = 1f;
    public string copyObjectPath = string.Empty;

    void Start()
    {
        this.gameObject.SetActiveRecursively(false);
        // A delay under 1e-5 seconds runs DelayFunc inside Start instead of through Invoke.
        if (delayTime < 10E-06f)
        {
            DelayFunc();
        }
        else
        {
            Invoke("DelayFunc", delayTime);
        }
    }

    private void DelayFunc()
    {
        GameObject temp = null;

        // The path is read only while copyObject is unset; the loaded object is then kept in
        // copyObject.
        if (copyObject == null && !string.IsNullOrEmpty(copyObjectPath))
        {
            copyObject = ResourceManager.GetResource(copyObjectPath, this.gameObject) as GameObject;
        }
        if (copyObject != null)
        {
            temp = Object.Instantiate(copyObject) as GameObject;
            CLib.SetObjLayerEx(temp, LayerMask.LayerToName(this.gameObject.layer), "Contort");
        }

        if (temp != null)
        {
            Transform trans = temp.transform;
            trans.parent = this.transform;
            trans.localPosition = Vector3.zero;
            trans.localEulerAngles = Vector3.zero;
            trans.localScale = Vector3.one;
        }

        this.gameObject.SetActiveRecursively(true);
    }
}

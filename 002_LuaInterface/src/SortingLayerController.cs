/*
 * Copies a sorting layer name and order onto the attached renderer on Awake, on enable and on
 * inspector edits, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortingLayerController : MonoBehaviour {

	public  int sortingOrder;
	public  int enableAddOrder;
	public string sortingLayerName = "Default";

	void Awake()
	{
        if (renderer != null)
        {
            renderer.sortingLayerName = sortingLayerName;
        
            renderer.sortingOrder = sortingOrder;
        }
	}

    void OnEnable()
    {
        if (renderer != null)
        {
            // Adds to the stored field each time, so the order builds up. From 10 with
            // enableAddOrder 2, two enables give 14.
            sortingOrder += enableAddOrder;
            renderer.sortingLayerName = sortingLayerName;

            renderer.sortingOrder = sortingOrder;
        }
    }

    /// <summary>
    /// Runs on inspector changes, so edits show at once in the editor.
    /// </summary>
    void OnValidate()
    {
        if (renderer != null)
        {
            renderer.sortingLayerName = sortingLayerName;

            renderer.sortingOrder = sortingOrder;
        }
    }
}

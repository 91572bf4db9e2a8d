using UnityEngine;

/// <summary>
/// This component changes the material of the object when hovered over.
/// </summary>
public class TBHoverChangeMaterial : MonoBehaviour
{
    /// <summary>
    /// The material to display while hovered.
    /// </summary>
    public Material hoverMaterial;
    private Material normalMaterial;

    private void Start()
    {
        // Captured once here; any hover phase other than Enter restores it, undoing a material
        // assigned elsewhere after Start.
        normalMaterial = renderer.sharedMaterial;
    }

    private void OnFingerHover(FingerHoverEvent e)
    {
        if (e.Phase == FingerHoverPhase.Enter)
        {
            renderer.sharedMaterial = hoverMaterial;
        }
        else
        {
            renderer.sharedMaterial = normalMaterial;
        }
    }
}

using UnityEngine;

public class TBHoverChangeScale : MonoBehaviour
{
    /// <summary>
    /// The scaling factor to use when hover is over this tile.
    /// </summary>
    public float hoverScaleFactor = 1.5f;

    /// <summary>
    /// The original scale of this tile.
    /// </summary>
    private Vector3 originalScale = Vector3.one;

    private void Start()
    {
        originalScale = transform.localScale;
    }

    private void OnFingerHover(FingerHoverEvent e)
    {
        if (e.Phase == FingerHoverPhase.Enter)
        {
            // Scales from the scale stored at Start, so repeated Enter events don't compound:
            // (2,2,2) with 1.5 stays (3,3,3).
            transform.localScale = hoverScaleFactor * originalScale;
        }
        else
        {
            transform.localScale = originalScale;
        }
    }
}

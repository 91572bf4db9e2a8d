/*
 * Swings this object back and forth around the enabled local axes in LateUpdate. It turns at Speed
 * degrees per second and adds the angle turned to NowAngle, reverses once NowAngle passes that
 * axis's limit, then turns back until NowAngle reaches the negative limit. All enabled axes share
 * one TurnBack flag and one NowAngle.
 */
using UnityEngine;

public class RTAround : MonoBehaviour
{
    public float Speed;
    public float XAngle;
    public float YAngle;
    public float ZAngle;
    public bool X;
    public bool Y;
    public bool Z;
    bool TurnBack;
    /// <summary>
    /// Signed degrees travelled from the start; with two axes enabled it grows by two steps per
    /// frame.
    /// </summary>
    float NowAngle;

    // Use this for initialization
    void Start()
    {

    }

    void LateUpdate()
    {
        if (X)
        {
            if (!TurnBack)
            {
                gameObject.transform.Rotate(Vector3.right, Speed * Time.deltaTime);
                // Mathf.Abs keeps NowAngle rising even for a negative Speed, where the rotation
                // itself runs the other way; e.g. Speed 30 at 0.02 s adds 0.6 degrees.
                NowAngle += Mathf.Abs(Speed) * Time.deltaTime;
                // Strictly greater, so a swing can pass the limit by up to one step; from 0 it
                // first reaches +XAngle and then -XAngle, so later swings span twice XAngle.
                if (NowAngle > XAngle)
                {
                    TurnBack = true;
                }
            }
            else
            {
                // Opposite direction while NowAngle counts down to -XAngle.
                gameObject.transform.Rotate(Vector3.right, -Speed * Time.deltaTime);
                NowAngle -= Mathf.Abs(Speed) * Time.deltaTime;
                if (NowAngle <= -XAngle)
                {
                    TurnBack = false;
                }
            }
        }

        if (Y)
        {
            if (!TurnBack)
            {
                gameObject.transform.Rotate(Vector3.up, Speed * Time.deltaTime);
                NowAngle += Mathf.Abs(Speed) * Time.deltaTime;
                // Same rule as X with YAngle; because TurnBack is shared, a reversal set in the X
                // block also reverses Y in the same frame.
                if (NowAngle > YAngle)
                {
                    TurnBack = true;
                }
            }
            else
            {
                gameObject.transform.Rotate(Vector3.up, -Speed * Time.deltaTime);
                NowAngle -= Mathf.Abs(Speed) * Time.deltaTime;
                if (NowAngle <= -YAngle)
                {
                    TurnBack = false;
                }
            }
        }

        if (Z)
        {
            if (!TurnBack)
            {
                gameObject.transform.Rotate(Vector3.forward, Speed * Time.deltaTime);
                NowAngle += Mathf.Abs(Speed) * Time.deltaTime;
                // Same rule with ZAngle; the limit reached first among enabled axes flips the
                // shared flag.
                if (NowAngle > ZAngle)
                {
                    TurnBack = true;
                }
            }
            else
            {
                gameObject.transform.Rotate(Vector3.forward, -Speed * Time.deltaTime);
                NowAngle -= Mathf.Abs(Speed) * Time.deltaTime;
                if (NowAngle <= -ZAngle)
                {
                    TurnBack = false;
                }
            }
        }
    }
}

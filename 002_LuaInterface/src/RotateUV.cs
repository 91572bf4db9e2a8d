/*
 * Each frame builds a matrix that turns coordinates about mRotationCenter by the negative of mTS's
 * local z angle and gives it to the shared material as _Rotation.
 */
using UnityEngine;

public class RotateUV : MonoBehaviour
{
    public Transform mTS;
    public Vector2 mRotationCenter = new Vector2(0.42f, .44f);

    void Update()
    {
        Quaternion rotation = Quaternion.Euler(0, 0,-1*mTS.localEulerAngles.z);
        Matrix4x4 rotationMatrix = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
        Matrix4x4 translationMatrix1 = Matrix4x4.TRS(-mRotationCenter, Quaternion.identity, Vector3.one);
        Matrix4x4 translationMatrix2 = Matrix4x4.TRS(mRotationCenter, Quaternion.identity, Vector3.one);
        // Read right to left: move the center to the origin, rotate, move it back; sharedMaterial
        // means every renderer using it gets the matrix.
        renderer.sharedMaterial.SetMatrix("_Rotation", translationMatrix2 * rotationMatrix * translationMatrix1);
    }
}

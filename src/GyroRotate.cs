// The game's turn of the Card Hunter AR view with the phone: the object it sits on turns as the
// phone turns, and once the card is captured it turns back to face the card straight on.
using UnityEngine;

/// <summary>
/// ARViewController sets MovetoCenter when the card is captured; from then on the object eases
/// back to its straight-on rotation (identity) and stays there. Following the phone needs the
/// device's gyroscope, which this build's engine has none of, so until the capture the object keeps
/// the rotation it has.
/// </summary>
public class GyroRotate : MonoBehaviour
{
    public bool MovetoCenter;
    /// <summary>How fast the turn back eases in (the share of the remaining angle covered a second).</summary>
    public float centerSpeed = 3f;

    void Update()
    {
        if (!MovetoCenter)
        {
            return;
        }
        transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.identity, centerSpeed * Time.deltaTime);
        Vector3 angles = transform.localEulerAngles;
        if (Mathf.Abs(Mathf.DeltaAngle(angles.x, 0)) + Mathf.Abs(Mathf.DeltaAngle(angles.y, 0)) + Mathf.Abs(Mathf.DeltaAngle(angles.z, 0)) < 0.1f)
        {
            transform.localRotation = Quaternion.identity;
        }
    }
}

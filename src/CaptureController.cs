// The game's capture frame of the Card Hunter AR view: the card to capture, and how far it is
// from the frame's centre.
using UnityEngine;

/// <summary>
/// rotateCard is the card shown in the AR view; ARViewController reads its turn (its local y angle)
/// to tell whether the card faces the player closely enough to be captured. distance is kept each
/// frame as the card's distance from this frame's centre in canvas units; ARViewController takes no
/// screenshot while it is over 400, with the card out of the frame.
/// </summary>
public class CaptureController : MonoBehaviour
{
    public GameObject rotateCard;
    public float distance;

    void Update()
    {
        if (rotateCard == null)
        {
            return;
        }
        Vector3 offset = rotateCard.transform.position - transform.position;
        distance = new Vector2(offset.x, offset.y).magnitude;
    }
}

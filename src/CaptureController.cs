// The game's capture frame of the Card Hunter AR view: the card to capture, how far it is from the
// frame's centre, and the capture button.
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

    /// <summary>
    /// The capture button. With no cover of the card's kind left, the view says so and offers the
    /// covers store. Otherwise a cover is spent: thrown while the card faces the player (the view's
    /// circle green) it captures the card, which the server is told of, and the card's details show;
    /// thrown otherwise it is lost.
    /// </summary>
    public void OnCaptureAction()
    {
        ARViewController view = ARViewController.Instance;
        CardHunterController controller = CardHunterController.Instance;
        if (!view.CoversAvilable())
        {
            view.NotEnoughCovers(controller.coverType);
            controller.uimanger.CreateCoversPopupalert(null, controller.coverType);
            return;
        }
        if (view.capturetime >= view.greenTime)
        {
            view.FailedToCaptureCard(controller.coverType);
            return;
        }
        view.UpdateactionButtons(false);
        view.ShowCover();
        controller.ReduceCover(controller.coverType);
        GameManager.getInstance().apiHandler.CaptureCard(controller.currentSelctedPoint.id, controller.currentSelected.data.CardId, isSuccess =>
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (view == null)
                {
                    return;
                }
                if (isSuccess)
                {
                    view.CaptureComplete();
                    view.ShowCardDetails();
                }
                else
                {
                    view.UpdateactionButtons(true);
                }
            }));
    }
}

/*
 * One page of the big-card viewer. SetData stores the card, shows an overlay for unowned cards,
 * and loads art: the cached thumbnail first, then the full image for owned cards. Drags go to the
 * ScrollRect two levels up and the BigCardBG three levels up, so the cell must sit at that depth.
 * While dragging, the cell follows a downward pull, and a release more than 60 screen units below
 * its start destroys the viewer. Flipping works for owned cards only and fetches their back
 * details.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BigCardCell : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public Animator animatorComponent;
    public Image playerIcon;
    public GameObject overlay;
    public CardBackView cardBackView;

    /// <summary>
    /// Tracks which face is showing so FlipAction can toggle between the two animations.
    /// </summary>
    bool isFlipped;
    private GameManager gameManager;
    private Card _item;
    private float startPointY;
    private float endPointY;
    private Vector3 startPosition;
    private Vector3 deltaMovement;
    private RectTransform rootTransform;
    RectTransform rectTransform;

    void Awake()
    {
        gameManager = GameManager.getInstance();
    }

    public void SetData(Card item)
    {
        _item = item;
        // OnStartMoveDown later replaces this with the cell's own transform before OnMoveDown uses
        // it.
        rootTransform = (RectTransform)transform.root.GetComponent<RectTransform>();
        rectTransform = (RectTransform)transform.GetComponent<RectTransform>();
        if (!item.haveIt)
        {
            overlay.SetActive(true);
        }
        else
        {
            overlay.SetActive(false);
        }
        DownloadImage();
    }

    void ShowCardBack()
    {
        // Looks up the back details by cmId and applies them to cardBackView on the main thread,
        // skipping the update if this cell has been destroyed.
        gameManager.apiHandler.GetCardBackDetail(true, _item.cmId.ToString(), (isSuccess, detail) =>
        {
            if (isSuccess)
            {
                if(this != null)
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        cardBackView.SetView(detail, _item);
                    });
                }  
            }          
        });
    }

    private void DownloadImage()
    {
        // The shine runs while art loads; each path that sets a sprite triggers Stop_Shining.
        animatorComponent.SetTrigger("Shining");
        string path = Application.temporaryCachePath + "/Cards";
        // Only an already-cached thumbnail is shown; this method does not download thumbnails.
        if (Utils.FileExist(path, System.IO.Path.GetFileName(_item.thmb_img)))
        {
            if (playerIcon != null)
            {
                animatorComponent.SetTrigger("Stop_Shining");
                playerIcon.sprite = GameManager.getInstance().CreateSprite(path, System.IO.Path.GetFileName(_item.thmb_img));
            }
        }

        // The full image is fetched at high priority into the BigCards cache, for owned cards with
        // an image URL only, and replaces the thumbnail when it arrives.
        if (!string.IsNullOrEmpty(_item.img) && _item.haveIt)
        {
            gameManager.DownloadFile(_item.img, Application.temporaryCachePath + "/BigCards", System.IO.Path.GetFileName(_item.img), QueuePriority.High, null, (Sprite sprite) =>
            {
                if (playerIcon != null)
                {
                    animatorComponent.SetTrigger("Stop_Shining");
                    playerIcon.sprite = sprite;
                }
            });
        }
    }

    /// <summary>
    /// Only owned cards flip. The back details are requested when the FlipBack animation is
    /// played.
    /// </summary>
    public void FlipAction()
    {
        if (_item.haveIt)
        {
            if (isFlipped)
            {
                animatorComponent.Play("AlbumCard_FlipFront_anim");
                isFlipped = false;
            }
            else
            {
                // The animator is enabled before the back animation so Play takes effect.
                animatorComponent.enabled = true;
                animatorComponent.Play("AlbumCard_FlipBack_anim");
                ShowCardBack();
                isFlipped = true;
            }
        }
    }

    public void CloseAction()
    {
        // Destroys the great-grandparent, the same BigCardBG-level object the drag handlers reach,
        // which closes the whole viewer.
        Destroy(transform.parent.parent.parent.gameObject);
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.parent.parent.GetComponent<ScrollRect>().OnDrag(eventData);
        transform.parent.parent.parent.GetComponent<BigCardBG>().OnDrag(eventData);

        OnMoveDown(eventData.pressEventCamera);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        transform.parent.parent.GetComponent<ScrollRect>().OnBeginDrag(eventData);
        transform.parent.parent.parent.GetComponent<BigCardBG>().OnBeginDrag(eventData);
        startPointY = eventData.position.y;
        OnStartMoveDown(eventData.pressEventCamera);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        transform.parent.parent.GetComponent<ScrollRect>().OnEndDrag(eventData);
        transform.parent.parent.parent.GetComponent<BigCardBG>().OnEndDrag(eventData);
        gameManager.soundManager.PlaySound(ESoundEffect.swipe_cards_album);

        endPointY = eventData.position.y;
        // A negative difference means the pointer moved down. A start of 800 and end of 700 gives
        // -100 and closes the viewer; an end of 760 gives -40 and snaps back.
        if ((endPointY - startPointY) < -60.0f)
        {
            CloseAction();
        }
        else
        {
            OnEndMoveDown();
        }
    }

    private void OnStartMoveDown(Camera camera)
    {
        startPosition = gameObject.transform.position;

        rootTransform = gameObject.transform as RectTransform;

        // Stores the world point under the pointer at drag start; OnMoveDown subtracts it as the
        // offset.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rootTransform, Input.mousePosition, camera, out deltaMovement);
    }

    private void OnMoveDown(Camera camera)
    {
        Vector3 globalMousePos = Vector3.zero;

        RectTransformUtility.ScreenPointToWorldPointInRectangle(rootTransform, Input.mousePosition, camera, out globalMousePos);

        Vector3 temp = gameObject.transform.position;
        // Moved y is the pointer's world y minus its start y minus the cell's start y.
        temp.y = globalMousePos.y - deltaMovement.y - startPosition.y;
        // Only downward offsets move the card, with x and z reset to 0; anything else pins it at
        // the world origin.
        if (temp.y < 0.0f)
        {
            gameObject.transform.position = new Vector3(0, temp.y, 0);
        }
        else
        {
            gameObject.transform.position = Vector3.zero;
        }

        // Clears anchored z so the world-position writes do not shift the card in depth.
        var tempVect = rectTransform.anchoredPosition3D;
        tempVect.z = 0f;
        rectTransform.anchoredPosition3D = tempVect;
    }

    private void OnEndMoveDown()
    {
        // The world origin is the resting position for this cell.
        gameObject.transform.position = Vector3.zero;
    }
}

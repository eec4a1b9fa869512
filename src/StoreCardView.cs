/*
 * Shows one card from an opened pack. A card with typ 0 uses the normal front, back, shine object
 * and animator triggers; any other typ uses the special set. SetData downloads the front image,
 * fetches the back details and plays the matching start animation. CardFlipAction then toggles
 * between the flip and flip-back triggers, and SlideDown plays the end animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class StoreCardView : MonoBehaviour
{
    public Image frontImage;
    public CardBackView cardBack;
    public Image frontSpecialImage;
    public CardBackView cardSpecialBack;
    public Animator cardAnimator;
    public int card_index;
    public GameObject shineObject;
    public GameObject shineObject_Special;
    private Card _item;
    /// <summary>
    /// Tracks which face is showing, so the next tap picks flip or flip-back.
    /// </summary>
    private bool isFlipped = false;

    /// <summary>
    /// Plays the start animation again if SetData already ran before Start.
    /// </summary>
    void Start()
    {
        if (_item != null)
        {
            if (_item.typ == 0)
            {
                cardAnimator.SetTrigger("NormalStart");
            }
            else
            {
                cardAnimator.SetTrigger("SpecialStart");
            }
        }
    }

    /// <summary>
    /// Loads the front sprite into temporaryCachePath/PackCards, keyed by the file name from the
    /// URL. The shine placeholder hides only once a sprite has arrived.
    /// </summary>
    public void SetData(Card item, int index)
    {
        _item = item;
        card_index = index;
        if (_item.typ == 0)
        {
            GameManager.getInstance().DownloadFile(item.img, Application.temporaryCachePath + "/PackCards", Path.GetFileName(item.img), QueuePriority.VeryHigh, null, (Sprite sprite) =>
            {
                if (frontImage != null && sprite != null)
                {
                    frontImage.sprite = sprite;
                    shineObject.SetActive(false);
                }
            });
            GameManager.getInstance().apiHandler.GetCardBackDetail(true, item.cmId.ToString(), (isSuccess, detail) =>
            {
                // Unity reports a destroyed component as equal to null, so this skips cards that
                // were destroyed before the back details arrived. The view update itself is queued
                // onto the main thread.
                if (this != null)
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        cardBack.SetView(detail, _item);
                    });
                }
            });
            cardAnimator.SetTrigger("NormalStart");
        }
        else
        {
            // Special cards also play their own sound as they are dealt.
            GameManager.getInstance().soundManager.PlaySound(ESoundEffect.special_Card);
            GameManager.getInstance().DownloadFile(item.img, Application.temporaryCachePath + "/PackCards", Path.GetFileName(item.img), QueuePriority.VeryHigh, null, (Sprite sprite) =>
            {
                if (frontSpecialImage != null && sprite != null)
                {
                    frontSpecialImage.sprite = sprite;
                    shineObject_Special.SetActive(false);
                }
            });
            GameManager.getInstance().apiHandler.GetCardBackDetail(true, item.cmId.ToString(), (isSuccess, detail) =>
            {
                if (this != null)
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        cardSpecialBack.SetView(detail, _item);
                    });
                }
            });
            cardAnimator.SetTrigger("SpecialStart");
        }
    }

    /// <summary>
    /// Plays the flip sound on every tap. The trigger set is chosen by typ and by the current face.
    /// </summary>
    public void CardFlipAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.store_card_flip);
        if (!isFlipped)
        {
            isFlipped = true;
            if (_item.typ == 0)
            {
                cardAnimator.SetTrigger("NormalFlip");
            }
            else
            {
                cardAnimator.SetTrigger("SpecialFlip");
            }
            
        }
        else
        {
            isFlipped = false;
            if (_item.typ == 0)
            {
                cardAnimator.SetTrigger("NormalFlipBack");
            }
            else
            {
                cardAnimator.SetTrigger("SpecialFlipBack");
            }
        }
    }

    /// <summary>
    /// Plays the end animation that matches the card's typ.
    /// </summary>
    public void SlideDown()
    {
        if (_item.typ == 0)
        {
            cardAnimator.SetTrigger("NormalEnd");
        }
        else
        {
            cardAnimator.SetTrigger("SpecialEnd");
        }
    }
}

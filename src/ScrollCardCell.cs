/*
 * Drives one live-event card cell. Load picks an image URL, either from a base card chosen by
 * index or from an insert card, and downloads it. The coroutines then run the card's effects: a
 * shine, a glow with a highlight sound, a shrink-away, and a move out of the table to a target,
 * after which the cell destroys itself. Load must run before any coroutine, because it caches the
 * Animator they enable and play.
 */
using System.Collections;
using DG.Tweening;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ScrollCardCell : TableViewCell
{
    public GameObject glow;
    public Color insertCardColor;
    public Image playerImage;
    public Image blitzLayer;
    public Transform dummyCard;
    private string playerImageUrl;
    private int teamId;
    private Animator anim;
    public UserLiveBaseCard baseCard;
    public UserLiveInsertCard insertCard;
    public int index = -1;

    /// <summary>
    /// Scale and glow are reset first so a reused cell starts clean. A non-empty base card list
    /// takes precedence over an insert card for the URL, and _index must be within base_cards.
    /// </summary>
    public void Load(int _index, UserLiveInsertCard _insertCard = null, UserLiveBaseCard _baseCard = null)
    {
        transform.localScale = Vector3.one;
        glow.SetActive(false);

        index = _index;
        baseCard = _baseCard;

        insertCard = _insertCard;

        if (baseCard != null && baseCard.base_cards.Count > 0)
        {
            baseCard = _baseCard;
            playerImageUrl = baseCard.base_cards[_index].img;
            glow.GetComponent<Image>().color = Color.white;
        }
        else if (insertCard != null)
        {
            insertCard = _insertCard;
            playerImageUrl = insertCard.card.img;
        }

        anim = GetComponent<Animator>();
        // The Animator stays disabled until a coroutine plays a state, so the cell rests in its
        // reset pose.
        anim.enabled = false;

        // Only insert cards, or cells among the first three siblings, download an image. The blitz
        // layer appears only once a sprite arrives while the Image still exists.
        if (insertCard != null || transform.GetSiblingIndex() < 3)
        {
            GameManager.getInstance().DownloadFile(playerImageUrl, Application.temporaryCachePath,
                Path.GetFileName(playerImageUrl), QueuePriority.High, null, (sprite) =>
                {
                    if (playerImage != null && sprite != null)
                    {
                        playerImage.sprite = sprite;
                        blitzLayer.gameObject.SetActive(true);
                    }
                });
        }
    }

    public IEnumerator WaitForBaseCardAnimation()
    {
        anim.enabled = true;
        anim.Play("LiveCardCell_Shine");
        yield return new WaitForSeconds(1);
    }

    public IEnumerator WaitForInsertCardAnimation()
    {
        anim.enabled = true;
        anim.Play("UserCell_Glow");
        // The shrink to zero runs over 0.5s while the glow plays. After 1s the animator stops and
        // the glow hides, then 0.5s more passes, so the whole coroutine takes 1.5s.
        transform.GetComponent<RectTransform>().DOScale(0, 0.5f);
        yield return new WaitForSeconds(1);
        anim.enabled = false;
        glow.SetActive(false);
        yield return new WaitForSeconds(0.5f);
    }

    public IEnumerator WaitForCardGlow()
    {
        yield return new WaitForSeconds(0.1f);

        // If Load set both a base card and an insert card, both highlight sounds play.
        if (baseCard != null)
        {
            GameManager.getInstance().soundManager.PlaySound(ESoundEffect.baseCard_highlight);
        }

        if (insertCard != null)
        {
            GameManager.getInstance().soundManager.PlaySound(ESoundEffect.insertCard_highlight);
        }

        glow.SetActive(true);
        blitzLayer.gameObject.SetActive(false);
        anim.enabled = true;
        anim.Play("LiveCardCell_Shine");
        yield return new WaitForSeconds(0.5f);
        anim.enabled = false;
    }

    public IEnumerator WaitForDisappear(Transform target)
    {
        // The ancestor three levels up must carry a LiveEventController. Its cardsGenerated is
        // decremented before the cell reparents onto it. Timeline: 0.2s pause, 0.3s slide to (0,
        // -160), a 5.5s hold, then a 0.3s move to target, after which the object is destroyed.
        transform.parent.parent.parent.GetComponent<LiveEventController>().cardsGenerated--;
        transform.SetParent(transform.parent.parent.parent.transform);
        yield return new WaitForSeconds(0.2f);
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.card_movement);

        var pos = new Vector2(0, -160f);
        GetComponent<RectTransform>().DOAnchorPos(pos, 0.3f, true);
        yield return new WaitForSeconds(5.5f);

        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.card_add_to_player);
        transform.DOMove(target.position, 0.3f, true);
        yield return new WaitForSeconds(0.3f);
        Destroy(gameObject);
    }

      /// <summary>
      /// Tweens only the x anchor, snapping to whole pixels, and returns without waiting.
      /// </summary>
      public void MoveBaseCard(float x, float duration = 0.5f)
    {
        GetComponent<RectTransform>().DOAnchorPosX(x, duration, true);
    }

    /// <summary>
    /// Timeline: after a 0.5s pause the card slides to x over 0.3s. It is then reparented three
    /// levels up. The sibling index is read after SetParent, so transform.parent.parent is the new
    /// parent's parent, and its index plus 4 is used. A final 0.3s drop to y -160 brings the total
    /// to 1.4s.
    /// </summary>
    public IEnumerator DistributeBaseCard(float x)
    {
        yield return new WaitForSeconds(0.5f);
        GetComponent<RectTransform>().DOAnchorPosX(x, 0.3f, true);
        yield return new WaitForSeconds(0.3f);

        transform.SetParent(transform.parent.parent.parent.transform);
        transform.SetSiblingIndex(transform.parent.parent.GetSiblingIndex() + 4);
        GetComponent<RectTransform>().DOAnchorPosY(-160, 0.3f, true);
        yield return new WaitForSeconds(0.3f);
    }
}

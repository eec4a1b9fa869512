/*
 * Sets the icon and glow in the centre of the trade screen to match the trade state.
 * SetCentralIcons reads the left and right card tables of the TradeCreateViewController. In the
 * arena scene it shows a green check mark once exactly three left cards are selected, and a
 * white-glow blitz icon otherwise. In other scenes, ResetIcons runs first and then one icon is
 * chosen from an ordered chain of conditions.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenTradeCentralAnimationHandler : MonoBehaviour
{
    public Animator centralAnimator;
    public Image glowImage;
    public GameObject blitzIcon;
    public GameObject leftArrowIcon;
    public GameObject rightArrowIcon;
    public GameObject checkMarkIcon;
    public TradeCreateViewController tradeViewCntrll;

    /// <summary>
    /// Both glow colours use alpha 200 of 255.
    /// </summary>
    private Color32 blueColor = new Color32(86, 227, 255, 200), greenColor = new Color32(86, 255, 101, 200);
    public TradeResponse offerTrade { get; set; }

    public void SetOfferTrade(TradeResponse offerTrade)
    {
        this.offerTrade = offerTrade;
    }

    public void SetToTrigger()
    {
        centralAnimator.SetTrigger("Flip");
    }

    public void SetCentralIcons()
    {
        // The glow is switched on first; the two blitz branches outside the arena hide it again.
        glowImage.gameObject.SetActive(true);

        if (GameManager.getInstance().sceneController.CurrentScene.Equals(SceneType.ArenaScene))
        {
            if (tradeViewCntrll.bottomCardsTableViewLeft.SelectedCards.Count == 3)
            {
                ResetIcons();
                checkMarkIcon.SetActive(true);
                glowImage.color = greenColor;
            }
            else
            {
                ResetIcons();
                blitzIcon.SetActive(true);
                glowImage.color = Color.white;
            }
        }
        else
        {
            ResetIcons();
            // The first matching branch wins. For example, with the left panel active and no
            // selected cards, the blitz icon is shown even when offerTrade is null. The left panel
            // is also treated as pending whenever it holds temporary cards.
            if (tradeViewCntrll.isLeftPanelSelected & (tradeViewCntrll.bottomCardsTableViewLeft.SelectedCards.Count <= 0 ||
            tradeViewCntrll.bottomCardsTableViewLeft.TemporaryCards.Count > 0))
            {
                blitzIcon.SetActive(true);
                glowImage.gameObject.SetActive(false);
            }
            else if (offerTrade == null && tradeViewCntrll.isLeftPanelSelected)
            {
                // Reached with the left panel active, cards selected, no temporary cards and no
                // offer; the arrow points to the right.
                rightArrowIcon.SetActive(true); glowImage.color = blueColor;
            }
            else if (!tradeViewCntrll.isLeftPanelSelected && tradeViewCntrll.bottomCardsTableViewLeft.SelectedCards.Count <= 0)
            {
                // With the right panel active but no left cards selected, the arrow points back to
                // the left.
                leftArrowIcon.SetActive(true); glowImage.color = blueColor;
            }
            else if (!tradeViewCntrll.isLeftPanelSelected && tradeViewCntrll.bottomCardsTableViewRight.TemporaryCards.Count > 0)
            {
                blitzIcon.SetActive(true);
                glowImage.gameObject.SetActive(false);
            }
            else
            {
                // Every other case counts as ready and shows a green check mark.
                checkMarkIcon.SetActive(true); glowImage.color = greenColor;
            }
        }



    }

    void ResetIcons()
    {
        blitzIcon.SetActive(false);
        rightArrowIcon.SetActive(false);
        leftArrowIcon.SetActive(false);
        checkMarkIcon.SetActive(false);
    }
}

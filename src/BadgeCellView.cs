/*
 * Renders one achievement tier cell. SetView stores the tier data, its position and the running
 * count, then FillProgressBar fills the bar, shows the first reward and picks in-progress or
 * completed styling. The returned flag says whether this tier is completed, in the form this
 * method takes as isPrevAcievementCompleted, so it can carry the completed state from one tier to
 * the next. Disabling the cell destroys its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class BadgeCellView : MonoBehaviour
{
    public GameObject activeObject;
    public GameObject tickObject;
    public Text totalCountText;
    public Text rewardText;
    public Image rewardImage;
    public Image progressBar;
    public Sprite coinsSprite;
    public Sprite xpSprite;
    public Sprite packSprite;
    public bool isInProgress;

    private AchievementSubCellData badgeData;
    private int currentCount;
    private int index;
    /// <summary>
    /// Holds the previous tier's completed state on entry to SetView; FillProgressBar then
    /// overwrites it with this tier's own state.
    /// </summary>
    private bool isPrevAcievementCompleted;

    bool canClaim;
    Color32 progressColor = new Color32(203, 150, 6, 255);
    Color32 completedColor = new Color32(0, 255, 0, 255);

    public bool SetView(AchievementSubCellData badgeData, int index, int currentCount, bool isPrevAcievementCompleted)
    {
        this.badgeData = badgeData;
        this.currentCount = currentCount;
        this.isPrevAcievementCompleted = isPrevAcievementCompleted;
        this.index = index;
        totalCountText.text = badgeData.count.ToString();
        FillProgressBar();
        // Traced case by case, this ends up true exactly when badgeData.can_claim or
        // badgeData.achieved is set: an unfinished tier that enters the in-progress branch clears
        // it, and otherwise it stays false.
        return this.isPrevAcievementCompleted;
    }

    void FillProgressBar()
    {
        // Float ratio of the running count to the tier target, e.g. 3 of 10 gives 0.3; a target of
        // 0 gives Infinity or NaN rather than an exception.
        progressBar.fillAmount = (float)currentCount / (float)badgeData.count;

        // Only the first reward is shown, so the reward list must hold at least one entry.
        EnableAchievementScore(badgeData.reward[0]);

        // The first tier always gets in-progress styling; a later tier gets it only if it is
        // neither achieved nor claimable and the tier before it was completed.
        if (index == 0 || ((!badgeData.achieved && !badgeData.can_claim) && isPrevAcievementCompleted))
        {
            isInProgress = true;
            activeObject.SetActive(true);
            totalCountText.color = Color.white;
            isPrevAcievementCompleted = false;
        }

        // Completed styling runs after the in-progress block and overrides it, so a finished first
        // tier ends green with a tick and isInProgress cleared.
        if (badgeData.can_claim || badgeData.achieved)
        {
            isPrevAcievementCompleted = true;
            progressBar.color = completedColor;
            activeObject.SetActive(true);
            totalCountText.color = Color.white;
            tickObject.SetActive(true);
            isInProgress = false;

            if (badgeData.can_claim && !badgeData.achieved)
            {
                isPrevAcievementCompleted = true;
            }
        }
        else if (isInProgress)
        {
            // Gold is used only while the tier is marked in progress; other unfinished tiers keep
            // the bar's existing color.
            progressBar.color = progressColor;
        }
    }

    void EnableAchievementScore(Reward reward)
    {
        // A reward value of zero or less, or an unlisted type, leaves the sprite and text as they
        // were in the prefab.
        if (reward.value > 0)
        {
            switch (reward.RewardType)
            {
                case ScoreType.Coins:
                    rewardImage.sprite = coinsSprite;
                    rewardText.text = reward.value.ToString();
                    break;
                case ScoreType.Packs:
                    rewardImage.sprite = packSprite;
                    rewardText.text = reward.value.ToString();
                    break;
                case ScoreType.Xp:
                    rewardImage.sprite = xpSprite;
                    rewardText.text = reward.value.ToString();
                    break;
                default:
                    break;
            }
        }
    }

    void OnDisable()
    {
        // The whole cell object is destroyed on disable, so a hidden cell cannot be shown again
        // and must be recreated.
        Destroy(gameObject);
    }
}

/*
 * Renders one achievement as a table cell with an upper-cased title on a resized backdrop, a
 * thumbnail from Resources, one badge view per tier and a claim button. OnLoad stores the data and
 * rebuilds everything. SetBadgesView collects the unachieved tiers in badgeInfo and records the
 * first claimable rule in tempIndex. A claim tap sends a request for the first claimable entry of
 * badgeInfo; on success ClaimAPIAction credits that tier locally, marks the rule achieved, and
 * moves index and tempIndex on when the next tier can also be claimed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementCell : TableViewCell
{
    [Header("Hand Ref")]
    public Image thumbnail;
    public Text title;
    public RectTransform xpAnimationPosition;
    public Button claimButton;
    public Animator animator;
    public GameObject badgeObject;
    public RectTransform content;
    public RectTransform titleBG;

    public GameObject coinsObject;
    public GameObject xpObject;
    public GameObject packObject;
    public Text coinsCountText;
    public Text xpCountText;
    public Text packsCountText;

    public AchievementCellData dataModel;
    public BadgeScrollView horizontalScroll;
    public GameObject loadingAnimator;

    private int index;
    private int tempIndex;
    private List<AchievementSubCellData> badgeInfo;
    private bool isReadyToClaim;

    /// <summary>
    /// The data is stored first because SetView reads dataModel; the vertical scroll passed in is
    /// handed to the badge row.
    /// </summary>
    public void OnLoad(AchievementCellData item, ScrollRect scroll)
    {
        dataModel = item;
        SetView();
        horizontalScroll.verticalScroll = scroll;
    }

    void SetView()
    {
        // Created once and cleared on each load, together with the badges of the previous load.
        if (badgeInfo == null)
        {
            badgeInfo = new List<AchievementSubCellData>();
        }
        badgeInfo.Clear();
        foreach (Transform child in content.transform)
        {
            Destroy(child.gameObject);
        }
        isReadyToClaim = false;
        tempIndex = 0;
        index = 0;

        title.text = dataModel.name.ToUpper();

        Vector2 sizeDetla = titleBG.sizeDelta;
        // The width is half the title's preferred width plus 120, and the height is kept; a title
        // 300 wide gives 300 - 150 + 120 = 270.
        titleBG.sizeDelta = new Vector2(title.preferredWidth - (title.preferredWidth/2) + 120, sizeDetla.y);

        // With an empty key the thumbnail keeps whatever sprite it already had.
        if (!string.IsNullOrEmpty(dataModel.activity_key))
        {
            thumbnail.sprite = Resources.Load<Sprite>(string.Format("Images/Achievements/{0}", dataModel.activity_key)) as Sprite;
        }

        SetBadgesView();
    }

    private void SetBadgesView()
    {
        claimButton.interactable = false;
        int count = dataModel.rules.Count;
        bool isVibrated = false;
        for (int i = 0; i < count; i++)
        {
            BadgeCellView badgeObj = Instantiate(badgeObject, content.transform, false).GetComponent<BadgeCellView>();
            // Each badge's return value is fed into the next badge's SetView, so the flag is
            // carried along the row in rule order.
            isVibrated = badgeObj.SetView(dataModel.rules[i], i, dataModel.current_count, isVibrated);
            if (dataModel.rules[i].can_claim)
            {
                if (!isReadyToClaim)
                {
                    // Only the first claimable rule is recorded, as an index into dataModel.rules
                    // rather than into badgeInfo.
                    tempIndex = i;
                    isReadyToClaim = true;
                }
                claimButton.interactable = true;
            }

            // badgeInfo keeps rule order but skips achieved tiers, so its position 0 is the first
            // unachieved rule.
            if (!dataModel.rules[i].achieved)
            {
                badgeInfo.Add(dataModel.rules[i]);
            }
        }
    }

    void SetAchievementRewards(List<Reward> rewardsList)
    {
        ResetRewardInfo();
        for (int i = 0; i < rewardsList.Count; i++)
        {
            EnableAchievementScore(rewardsList[i]);
        }
    }

    void EnableAchievementScore(Reward reward)
    {
        // Only positive values are shown; any type outside the three cases leaves the objects as
        // ResetRewardInfo set them.
        if (reward.value > 0)
        {
            switch (reward.RewardType)
            {
                case ScoreType.Coins:
                    coinsObject.SetActive(true);
                    coinsCountText.text = reward.value.ToString();
                    break;
                case ScoreType.Packs:
                    packObject.SetActive(true);
                    packsCountText.text = reward.value.ToString();
                    break;
                case ScoreType.Xp:
                    xpObject.SetActive(true);
                    xpCountText.text = reward.value.ToString();
                    break;
            }
        }
    }

    void ResetRewardInfo()
    {
        coinsObject.SetActive(false);
        xpObject.SetActive(false);
        packObject.SetActive(false);
    }

    public void OnClaimAction()
    {
        GameManager gm = GameManager.getInstance();
        gm.soundManager.PlaySound(ESoundEffect.achievementClaim);
        // Sends only the first claimable tier per tap; the spinner is hidden on any reply.
        for (int i = 0; i < badgeInfo.Count; i++)
        {
            if (badgeInfo[i].can_claim)
            {
                loadingAnimator.SetActive(true);
                // i still holds the chosen position when the reply arrives, because the loop
                // breaks right after the request. The this != null check uses Unity's object
                // comparison, so a cell destroyed before the reply does nothing.
                gm.apiHandler.UpdateAchivementClaimDetails(true, badgeInfo[i].count, dataModel.activity_key, (bool status) =>
                {
                    if (this != null)
                    {
                        if (status)
                            ClaimAPIAction(i);
                        loadingAnimator.SetActive(false);
                    }
                });
                break;
            }
        }
    }


    void ClaimAPIAction(int i)
    {
        GameManager gm = GameManager.getInstance();
        Dictionary<string, object> achivementParam = new Dictionary<string, object>();
        achivementParam.Add("achivementType", dataModel.name);
        AnalyticsManager.FireAnalyticsEvent("Claim", achivementParam);
        // Any ScoreUpdateHandler already in the scene is destroyed before the HUD animation starts
        // from the anchored position of xpAnimationPosition.
        if (FindObjectOfType<ScoreUpdateHandler>() != null)
        {
            Destroy(FindObjectOfType<ScoreUpdateHandler>().gameObject);
        }
        gm.dataHandler.StartHudAnimation(xpAnimationPosition.anchoredPosition.x, xpAnimationPosition.anchoredPosition.y);
        // Every reward of the tier is credited locally, plus one Achievements point.
        foreach (Reward reward in badgeInfo[i].reward)
        {
            gm.dataHandler.AddLocalUserScore(reward.RewardType, reward.value, true);
        }
        gm.dataHandler.AddLocalUserScore(ScoreType.Achievements, 1, true);
        // Example: if A is achieved, B and C can be claimed and D cannot, then badgeInfo is [B, C,
        // D] and tempIndex is 1. Claiming B removes it and marks rules[1] achieved.
        badgeInfo.Remove(badgeInfo[i]);
        dataModel.rules[tempIndex].can_claim = false;
        dataModel.rules[tempIndex].achieved = true;
        if (gm.achievementController.cellTapAction != null)
        {
            gm.achievementController.cellTapAction(dataModel.activity_key, index);
        }

        // In that example C is now first and claimable, so index becomes 1 and tempIndex 2 for the
        // next tap. Once C is claimed, D is first and cannot be claimed, so the button is
        // disabled.
        if (badgeInfo.Count > 0)
        {
            if (!badgeInfo[0].can_claim)
                claimButton.interactable = false;
            else
            {
                index++;
                tempIndex++;
            }
        }

        if (badgeInfo.Count == 0)
            claimButton.interactable = false;
    }
}

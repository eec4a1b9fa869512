/*
 * Fills one user's entry in a case-break summary from summary, which, like isUser and coins, must
 * be set before Start runs. It fires analytics, adds a team logo per team by cloning the teamIcons
 * template, sets the name, the compensation line and the profile image, and highlights the entry
 * for the current user. Insert and base cards are then merged so each distinct card appears once
 * with its count, handed to the two BaseCardSlotView instances, and the empty placeholders are
 * shown for lists left empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class OwnedCard : MonoBehaviour
{
    public UserSummary summary;
    public BaseCardSlotView insertCardView;
    public BaseCardSlotView baseCardView;
    public GameObject noInsertData;
    public GameObject  noBaseData;
    public Text UserName;
    public GameObject currentUserBg;
    public bool isUser;
    public Image teamIcons;
    public string profileUrl;
    public Image Profile;
    public int coins;
    public Text compensationText;
    void Start()
    {
        GameManager gm = GameManager.getInstance();

        AnalyticsManager.FireActivity("CaseBreakerDetailedSummary");
        AnalyticsManager.FirePage("CaseBreakerDetailedSummary");

        for (int i = 0; i < summary.teams.Count; i++)
        {
            GameManager.getInstance().GetTeamLogo(summary.teams[i].ToString(), sprite =>
            {
                // The checks cover a logo arriving after the template is gone or with no sprite;
                // each clone is placed beside the template under its parent.
                if (teamIcons != null && sprite != null)
                {
                    Image icons = Instantiate(teamIcons, teamIcons.transform.parent);
                    icons.gameObject.SetActive(true);
                    icons.transform.GetChild(0).GetComponent<Image>().sprite = sprite;
                    icons.transform.GetChild(0).gameObject.SetActive(true);
                }
            });
        }

        profileUrl = summary.user_image_url;
        UserName.text = summary.user_name.ToUpper();

        // The compensation line is shown only to the current user and only when coins is positive.
        if (isUser && coins > 0)
            compensationText.text = LocalizationManager.Instance.GetText("YouhaveGot") + " " + coins + " " + LocalizationManager.Instance.GetText("CoinsasGuaranteeRewards");
        else
            compensationText.text = string.Empty;

        gm.DownloadFile(profileUrl, Application.temporaryCachePath, Path.GetFileName(profileUrl), QueuePriority.High, null, sprite =>
        {
            if (Profile != null && sprite != null)
            {
                Profile.sprite = sprite;
            }
        });

        currentUserBg.SetActive(isUser);

        #region Insert cards
        List<Card> userCards = summary.insert_cards;
        for (int j = 0; j < userCards.Count; j++)
        {
            // Each card gets card_count set to the number of cards sharing its cmId, so cmIds A,
            // A, B give 2, 2, 1; these Card objects come from summary, so the counts are written
            // there too, before Distinct with DistinctItemComparer reduces the list.
            List<Card> cards = userCards.FindAll(obj => obj.cmId == userCards[j].cmId);
            userCards[j].card_count = cards.Count;
        }
        userCards = userCards.Distinct(new DistinctItemComparer()).ToList();
        #endregion

        #region Base cards
        List<Card> userBaseCards = summary.base_cards;
        for (int j = 0; j < userBaseCards.Count; j++)
        {
            // Same merge for the base cards.
            List<Card> cards = userBaseCards.FindAll(obj => obj.cmId == userBaseCards[j].cmId);
            userBaseCards[j].card_count = cards.Count;
        }
        userBaseCards = userBaseCards.Distinct(new DistinctItemComparer()).ToList();
        #endregion

        insertCardView.isUser = isUser;
        insertCardView.items = userCards;
        if (userCards.Count > 0)
        {
            noInsertData.SetActive(false);
        }
        else
        {
            noInsertData.SetActive(true);
        }

        baseCardView.isUser = isUser;
        baseCardView.items = userBaseCards;

        if (userBaseCards.Count > 0)
        {
            noBaseData.SetActive(false);
        }
        else
        {
            noBaseData.SetActive(true);
        }

        insertCardView.gameObject.SetActive(true);
        baseCardView.gameObject.SetActive(true);
    }
}

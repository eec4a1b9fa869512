/*
 * Shows one team within a group as a cell with a progress bar, a switching count or percent text,
 * and a team icon. Load computes u_tm_c / cnt, fills the bar and requests the icon. Toggel then
 * alternates the text on each GroupToggleAction broadcast while the cell is enabled. TapAction
 * chains two requests: first the team's cards, then the user's cards. It merges cards that share a
 * cmId and passes both lists to a CardViewPanel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CollectionTeamCell : TableViewCell
{
    #region Public Variables 

    public GameObject shineObject;
    public Text totalPercentageText;
    public Image iconImage;
    public List<Image> frameImages;
    public Image progressBarBgLeft;
    public Image progressBarBgRight;
    public Image progressBarBgLeft_vip;
    public Image progressBarBgRight_vip;
    public Image loadingImage;
    public GameObject loadingBarObject;
    public Text collectionNameText;
    public Sprite vipSprite;
    public Sprite regSprite;
    #endregion

    /// <summary>
    /// Null until Load; Toggel skips updates while it is null.
    /// </summary>
    private CollectionTeam item;
    private bool isVIPEnabled;
    private SceneHandler _sceneHandler;

    public int index
    {
        get;
        private set;
    }

    public CollectionTeam Item
    {
        get
        {
            return item;
        }

        private set
        {
            item = value;
        }
    }

    private void Start()
    {
        if (GameManager.getInstance().vipManager.isUserVIPEnabled)
        {
            progressBarBgLeft.enabled = false;
            progressBarBgRight.enabled = false;

            progressBarBgLeft_vip.enabled = true;
            progressBarBgRight_vip.enabled = true;

            for (int i = 0; i < frameImages.Count; i++)
            {
                frameImages[i].sprite = vipSprite;
            }


        }
        else
        {
            progressBarBgLeft.enabled = true;
            progressBarBgRight.enabled = true;

            progressBarBgLeft_vip.enabled = false;
            progressBarBgRight_vip.enabled = false;

            for (int i = 0; i < frameImages.Count; i++)
            {
                frameImages[i].sprite = regSprite;
            }


        }
    }

    private void OnEnable()
    {
        GameManager.getInstance().GroupToggleAction += Toggel;
    }

    private void OnDisable()
    {
        GameManager.getInstance().GroupToggleAction -= Toggel;
    }

    /// <summary>
    /// A true value shows "u_tm_c/cnt", for example "3/8", and false shows a percent. cnt is at
    /// least 1 once Load has run.
    /// </summary>
    void Toggel(bool value)
    {
        if (item == null)
            return;

        if (value)
        {
            totalPercentageText.text = string.Empty + item.u_tm_c + "/" + item.cnt;
        }
        else
        {
            // For 3 of 8, 0.375 * 100 truncates to 37, giving "37%". Any nonzero count that rounds
            // to 0 is shown as 1.
            float percent = (float) item.u_tm_c / (float) item.cnt;
            int val = (int)((percent) * 100);
            if (val == 0 && item.u_tm_c != 0)
            {
                val = 1;
            }
            totalPercentageText.text = Mathf.Clamp(val,0,100).ToString() + "%";
        }
    }

    public void Load(CollectionTeam item, int index, SceneHandler handler)
    {
        _sceneHandler = handler;
        this.item = item;
        this.index = index;

        // Calculate the percentage progression
        if (item.cnt == 0)
        {
            // Writes 1 into the shared CollectionTeam object, so the count text later reads "0/1"
            // for such a team.
            item.cnt = 1;
        }

        float percent = (float) item.u_tm_c / (float) item.cnt;
        // The bar fill uses the raw fraction, while the text uses the truncated whole percent.
        loadingImage.fillAmount = percent;
        int val = (int)((percent) * 100);
        if (val == 0 && item.u_tm_c != 0)
        {
            val = 1;
        }
        totalPercentageText.text = val.ToString() + "%";

        // The icon is requested by tmId as a string. A null sprite leaves the current icon
        // unchanged.
        GameManager.getInstance().GetTeamIcon(item.tmId.ToString(), (Sprite sprite) =>
        {
            if ( sprite != null)
            {
                iconImage.sprite = sprite;
            }
        });

    }

    /// <summary>
    /// Needs collId and grpId, which CollectionGroupCell.TapAction stamped onto the item, and
    /// _sceneHandler from Load.
    /// </summary>
    public void TapAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        GameManager.getInstance().startLoadingSpinner(_sceneHandler.topCanvas.transform);
        GameObject cardsViewPanel = UIManager.Instance.CreateSubScreen("Prefabs/Album/CardsViewPanel");
        GameManager.getInstance().apiHandler.GetCardForCollectionIdAndGroupId(true, item.collId, item.grpId, item.tmId, (cardSuccess, cardsList) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (this != null)
                {
                    if (cardSuccess)
                    {
                        // The filter narrows the second request to this collection, group and
                        // team.
                        FilterBody filterBody = new FilterBody();
                        filterBody.attributes.collections = item.collId;
                        filterBody.attributes.groups.Add(item.grpId);
                        filterBody.attributes.teams.Add(item.tmId.ToString());
                        filterBody.attributes.is_L_N = false;
                        // Nested inside the first callback so that cardsList and userCardsList are
                        // both available when the panel is filled.
                        GameManager.getInstance().apiHandler.GetUserCards(filterBody, true, item.collId, item.grpId, item.tmId.ToString(), "0", "150", (userCardSuccess, userCardsList) =>
                        {
                            UnityMainThreadDispatcher.Instance().Enqueue(() =>
                            {
                                if (this != null)
                                {
                                    if (userCardSuccess)
                                    {
                                        // A null card list becomes empty, so the loop and the
                                        // panel still run.
                                        if (cardsList == null)
                                        {
                                            cardsList = new List<Card>();
                                        }
                                        // For each card, every card with the same cmId is counted.
                                        // With three cards sharing a cmId, each gets card_count 3
                                        // and receives the group through SetSameCardInfo. The cost
                                        // grows with the square of the list size.
                                        for (int i = 0; i < cardsList.Count; i++)
                                        {
                                            List<Card> group = cardsList.FindAll(obj => obj.cmId == cardsList[i].cmId);
                                            cardsList[i].card_count = group.Count;
                                            if (group.Count > 1)
                                            {
                                                cardsList[i].SetSameCardInfo(group);
                                            }
                                        }
                                        // Collapses entries that DistinctItemComparer treats as
                                        // equal, after the counts above have been set.
                                        cardsList = cardsList.Distinct(new DistinctItemComparer()).ToList();
                                        cardsViewPanel.GetComponent<CardViewPanel>().SetData(cardsList, userCardsList, true, _sceneHandler, item.collId, item.grpId, item.tmId.ToString(), string.Empty);
                                    }
                                }
                            });
                        });
                    }
                }
            });
        });
    }
}

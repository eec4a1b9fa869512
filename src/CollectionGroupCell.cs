/*
 * Shows one group of a collection as a cell with a progress bar and a text that switches between a
 * count and a percent. Load computes the fraction user_group_count / user_group_total_count for
 * the bar fill and the first percent text. While the cell is enabled it listens to
 * GameManager.GroupToggleAction, which the list views fire every five seconds. TapAction fetches
 * the group's teams, stamps each team with its ids and name, and hands them to CollectionTeamView.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectionGroupCell : TableViewCell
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
    /// Null until Load runs; Toggel returns early while it is null.
    /// </summary>
    private CollectionGroup item;
    private bool isVIPEnabled;
    private SceneHandler _sceneHandler;

    public int index
    {
        get;
        private set;
    }

    public CollectionGroup Item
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

    /// <summary>
    /// Enables either the VIP or the regular pair of progress backgrounds, never both, and sets the
    /// matching frame sprite.
    /// </summary>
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

    /// <summary>
    /// Subscribed here and removed in OnDisable, so only enabled cells react to the broadcast.
    /// </summary>
    private void OnEnable()
    {
        GameManager.getInstance().GroupToggleAction += Toggel;
    }

    private void OnDisable()
    {
        GameManager.getInstance().GroupToggleAction -= Toggel;
    }

    /// <summary>
    /// A true value shows a count such as "7/20"; false shows a percent. For 1 of 300, 0.0033 * 100
    /// truncates to 0 and is raised to 1, giving "1%", so any progress shows as nonzero.
    /// </summary>
    void Toggel(bool value)
    {
        if (item == null)
            return;

        if (value)
        {
            totalPercentageText.text = string.Empty + item.user_group_count + "/" + item.user_group_total_count;
        }
        else
        {
            // A total of zero yields 0 instead of dividing by zero.
            float percent = item.user_group_total_count == 0 ? 0f : (float) item.user_group_count / (float) item.user_group_total_count; 
            int val = (int)((percent) * 100);
            if (val == 0 && item.user_group_count != 0)
            {
                val = 1;
            }
          
            // The clamp keeps the shown text within 0 to 100 even if count exceeds total.
            totalPercentageText.text = Mathf.Clamp(val, 0, 100).ToString() + "%";
        }
    }

    public void Load(CollectionGroup item, int index, SceneHandler handler)
    {
        _sceneHandler = handler;
        this.item = item;
        this.index = index;
        // Calculate the percentage progression
        if (item.cards_cnt == 0)
        {
            item.cards_cnt = 1;
        }

        // For 7 of 20, the fraction is 0.35. The bar fills to 0.35 and the text reads "35%" until
        // the first toggle.
        float percent = item.user_group_total_count == 0 ? 0f : (float) item.user_group_count / (float) item.user_group_total_count;
        loadingImage.fillAmount = percent;
        int val = (int)((percent) * 100);
        if (val == 0 && item.user_group_count != 0)
        {
            val = 1;
        }

        totalPercentageText.text = val.ToString() + "%";
    }

    /// <summary>
    /// Reads item.coll_id and item._id, so Load must have run. The spinner is stopped by
    /// CollectionTeamView.SetData.
    /// </summary>
    public void TapAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        GameManager.getInstance().startLoadingSpinner(_sceneHandler.topCanvas.transform);
        GameObject cardsViewPanel = UIManager.Instance.CreateSubScreen("Prefabs/Album/CollectionTeamTableView");

        GameManager.getInstance().apiHandler.GetTeamsForCollectionIdAndGroupId(true, item.coll_id, item._id,

            (cardSuccess, data) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (this != null)
                    {
                        if (cardSuccess)
                        {
                            // Each team is given the response's coll_id and _id plus a name from
                            // GetTeamName. CollectionTeamCell.TapAction uses those ids, and
                            // CollectionTeamView searches on that name.
                            var count = data.teams.Count;
                            if (count > 0)
                            {
                                for (int k = 0; k < count; k++)
                                {
                                    data.teams[k].collId = data.coll_id;
                                    data.teams[k].grpId = data._id;
                                    data.teams[k].tmNm = GameManager.getInstance().GetTeamName(data.teams[k].tmId);
                                }
                            }

                            cardsViewPanel.GetComponent<CollectionTeamView>().SetData(data.teams, _sceneHandler);
                        }
                    }
                });
            });
    }

}

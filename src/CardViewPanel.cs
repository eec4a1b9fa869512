/*
 * Splits a collection's catalogue into all, owned and missing cards and hands each list to its own
 * tab view. When no catalogue is given, it shows a single BookmarkView for the user's list
 * instead. SetData fetches the wishlist first, builds the lists in the response callback, then
 * turns the owned tab on. Tab changes from TabBarAnimationHandler reach SelectTab, which activates
 * the matching view, reports analytics and slides the selection marker. While enabled, the panel
 * also receives VIP state updates from VIPManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;

public class CardViewPanel : EldalixBase
{

    //TableView
    public GameObject allCardsTableView;
    public GameObject haveCardsTableView;
    public GameObject needCardsTableView;
    public RectTransform tabSelectionTrans;

    //Toggles
    public Toggle[] allTabs;       //0 -> AllCards, 1 -> HaveCards, 2 -> NeedCards

    //Collection Bookmark TableView
    public GameObject tabPanel;
    public GameObject bookmarkPanel;
    public SmallCardView needCardTableViewPanel;
    public SmallCardView allCardsTableViewPanel;
    public SmallHaveCardView haveCardsTableViewPanel;
    public BookmarkView bookmarkTableViewPanel;
    public TabBarAnimationHandler tabBarAnimationHandler;

    VIPManager vipManager;
    protected override void Start()
    {
        base.Start();
        tabBarAnimationHandler.tabAction += SelectTab;
    }

    /// <summary>
    /// Assignment replaces any earlier VIP callback; OnDisable clears it again.
    /// </summary>
    private void OnEnable()
    {
        vipManager = GameManager.getInstance().vipManager;
        vipManager.buttonVIPUpdate = buttonVIPUpdate;
    }

    /// <summary>
    /// Removes the tab subscription made in Start.
    /// </summary>
    protected override void OnDestroy()
    {
        tabBarAnimationHandler.tabAction -= SelectTab;
    }

    private void OnDisable()
    {
        if (vipManager != null)
        {
            vipManager.buttonVIPUpdate = null;
        }
        // Hides the shared top panel search field that BookmarkView.SetData shows.
        GameManager.getInstance().sceneHandler.topPanel.searchInputField.gameObject.SetActive(false);
    }

    /// <summary>
    /// Passes the current VIP flag to ConvertToVIP whenever VIPManager reports a change.
    /// </summary>
    void buttonVIPUpdate()
    {
        ConvertToVIP(vipManager.isUserVIPEnabled, true);
    }

    SceneHandler _sceneHandler;
    /// <summary>
    /// groupName comes from the first catalogue card and prefixes the analytics page names in
    /// SelectTab.
    /// </summary>
    string _collectionName, groupName = string.Empty;
    /// <summary>
    /// Results of the last SetData: the catalogue, cards not owned, owned cards one per cmId, and
    /// the bookmark-mode list.
    /// </summary>
    public List<Card> allCardsListNew;
    public List<Card> needCardsListNew;
    public List<Card> haveCardsListNew;
    public List<Card> bookMarkList;

    //Collection data initialization
    string _collectionId = string.Empty;
    string _groupId = string.Empty;
    string _teamId = string.Empty;
    /// <summary>
    /// A non-null allCardsList selects catalogue mode. The lists are built only after the wishlist
    /// request returns, so the tab views stay empty until then. With a null allCardsList the
    /// bookmark panel is shown instead, using userCardList as its list and collectionName to choose
    /// bookmark or wishlist behaviour.
    /// </summary>
    public void SetData(List<Card> allCardsList, List<Card> userCardList, bool canShowSort, SceneHandler sceneHandler, string collectionId = "", string groupId = "", string teamId = "",string collectionName = "")
    {
        if (allCardsList != null && allCardsList.Count > 0)
        {
            groupName = allCardsList[0].grpNm;
        }
        _sceneHandler = sceneHandler;
        _collectionId = collectionId;
        _collectionName = collectionName;
        _groupId = groupId;
        _teamId = teamId;
        if (allCardsList != null)
        {
           
            // Fetches up to 100 wishlist cards. A failed or null response is treated as an empty
            // wishlist, so the owned and missing lists are still built.
            GameManager.getInstance().apiHandler.GetAllWishlistCard(true, string.Empty, "100", (bool isSuccess, List<Card> wishCardsList) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    // Skips all work if the panel was destroyed before the response arrived.
                    if (this != null)
                    {
                        if (!isSuccess || wishCardsList == null)
                        {
                            wishCardsList = new List<Card>();
                        }
                        //-----Wishlist -------
                        for (int i = 0; i < wishCardsList.Count; i++)
                        {
                            var result = allCardsList.Find(obj => obj.cmId == wishCardsList[i].cmId);
                            if (result != null)
                            {
                                result.wishIt = true;
                            }
                        }

                        //-----HaveCards-------------
                        if (userCardList == null)
                        {
                            userCardList = new List<Card>();
                        }
                        for (int i = 0; i < userCardList.Count; i++)
                        {

                            Card temp = userCardList[i];
                            temp.haveIt = true;
                        }


                        // Counts copies per cmId and keeps one card per cmId, as
                        // BookmarkView.GetDuplicateCards does. An owned card held twice ends as
                        // one entry with card_count 2.
                        for (int i = 0; i < userCardList.Count; i++)
                        {
                            var resultList = userCardList.FindAll(obj => obj.cmId == userCardList[i].cmId);
                            userCardList[i].card_count = resultList.Count;
                            if (resultList.Count > 1)
                            {
                                userCardList[i].SetSameCardInfo(resultList);
                            }
                        }

                        userCardList = userCardList.Distinct(new DistinctItemComparer()).ToList();
                        List<Card> needList = new List<Card>();

                        // Each catalogue card the user owns takes the owned card's id, count,
                        // stats, lock state, bookmark flag and grouped copies; the rest form the
                        // missing list. Example: catalogue A, B, C with owned A, A, C gives
                        // missing [B] and owned [A (count 2), C].
                        for (int i = 0; i < allCardsList.Count; i++)
                        {
                            var items = userCardList.Find(obj => obj.cmId == allCardsList[i].cmId);
                            if (items != null)
                            {
                                allCardsList[i].haveIt = true;
                                allCardsList[i].c_id = items.c_id;
                                allCardsList[i].card_count = items.card_count;
                                allCardsList[i].powRank = items.powRank;
                                allCardsList[i].pow = items.pow;
                                allCardsList[i].skl = items.skl;
                                allCardsList[i].hnds = items.hnds;
                                allCardsList[i].strn = items.strn;
                                allCardsList[i].speed = items.speed;
                                allCardsList[i].lock_undr = items.lock_undr;
                                allCardsList[i].lock_status = items.lock_status;
                                allCardsList[i].bookmarked = items.bookmarked;
                                allCardsList[i].cDt = items.cDt;
                                allCardsList[i].sameCards = items.sameCards;
                            }
                            else
                            {

                                needList.Add(allCardsList[i]);

                            }
                        }
                        allCardsListNew = allCardsList;
                        needCardsListNew = needList;
                        haveCardsListNew = userCardList;
                        allCardsTableViewPanel.SetData(allCardsList, false, false, -1680, _sceneHandler);
                        needCardTableViewPanel.SetData(needList, false, false, -1680, _sceneHandler);
                        haveCardsTableViewPanel.SetData(userCardList, false, _collectionId, _groupId, _teamId, _sceneHandler);
                        tabPanel.SetActive(true);
                        bookmarkPanel.SetActive(false);
                        // Turns the owned tab on once all three views have data, then stops the
                        // loading spinner.
                        allTabs[1].isOn = true;
                        GameManager.getInstance().stopLoadingSpinner();
                    }
                });
            });
        }
        else
        {
            
            tabPanel.SetActive(false);
            bookmarkPanel.SetActive(true);
            if (userCardList == null)
            {
                userCardList = new List<Card>();
            }
            bookMarkList = userCardList;
            // The BookmarkView is found by child path, so the prefab must keep
            // AllCardTableView/Panel.
            bookmarkPanel.transform.Find("AllCardTableView/Panel").GetComponent<BookmarkView>().SetData(userCardList, canShowSort, -1792, _sceneHandler, _collectionName);

            bookmarkPanel.transform.Find("AllCardTableView").gameObject.SetActive(true);
            GameManager.getInstance().stopLoadingSpinner();
        }
    }

    #region TAB ANIMATION

    /// <summary>
    /// Called with a tab index from TabBarAnimationHandler and ignored unless that tab's toggle is
    /// on. It activates that tab's view and fires analytics only when groupName is set; for group
    /// "G1", tab 1 gives page "G1_HAVE". It then tweens the selection marker to the tab's x
    /// position over 0.2 seconds.
    /// </summary>
    public void SelectTab(int type)
    {
        if (allTabs[type].isOn)
        {
            bool containsGroupName = false;
            string firePageTitle = string.Empty;
            if (!string.IsNullOrEmpty(groupName))
            {
                firePageTitle = groupName.ToString();
                containsGroupName = true;
            }
            switch (type)
            {
                case 0:
                    allCardsTableViewPanel.gameObject.SetActive(true);
                    if (containsGroupName)
                    {
                        firePageTitle = firePageTitle + "_ALL";
                        AnalyticsManager.FirePage(firePageTitle);
                        AnalyticsManager.FireActivity("CardsAll");
                    }
                    break;
                case 1:
                    haveCardsTableViewPanel.gameObject.SetActive(true);

                    if (containsGroupName)
                    {
                        firePageTitle = firePageTitle + "_HAVE";
                        AnalyticsManager.FirePage(firePageTitle);
                        AnalyticsManager.FireActivity("CardsHave");
                    }
                    break;
                case 2:
                    needCardTableViewPanel.gameObject.SetActive(true);
                    if (containsGroupName)
                    {
                        firePageTitle = firePageTitle + "_NEED";
                        AnalyticsManager.FirePage(firePageTitle);
                        AnalyticsManager.FireActivity("CardsNeed");
                    }
                    break;
                default:
                    break;
            }

            float pos = allTabs[type].transform.localPosition.x;
            DOTween.Init();
            tabSelectionTrans.DOAnchorPosX(pos, 0.2f);
        }
    }

    #endregion //TAB ANIMATION
}

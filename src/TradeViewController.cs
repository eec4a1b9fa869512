/*
 * Hosts the trade screen's tabs and the trade being composed. Start puts the toggles in one group,
 * reads an optional loadTab, trade and card lists from the scene controller's data, and selects
 * the starting tab. It then puts the top panel in search mode and shows onboarding when
 * on_boarding is 0. Turning a toggle on calls MoveSelection, which swaps tab views directly, or,
 * while subviews are open, dismisses them, asking for confirmation first when leaving tab 2.
 * tradeDetails holds the offered and preferred cards, which tab switches can clear.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

public class TradeViewController : PaniniBase
{
	#region Public Properties

	/// <summary>
	/// tabs and tabViews are parallel lists: the toggle at index i shows the view at index i, and
	/// MoveSelection depends on that.
	/// </summary>
	public List<Toggle> tabs;
    public List<GameObject> tabViews;

    public RectTransform tabSelectionTrans;
	public GameObject myTradesObject;
	/// <summary>
	/// Index into tabs. Start can take it from loadTab, and a cancelled confirmation in
	/// MoveSelection sets it back to the previous index.
	/// </summary>
	public int currentTab;

    #endregion


    #region Private Properties

    /// <summary>
    /// The tab view currently shown. OnToggleAction hides it before recording the next one, and
    /// OnRemoveLastSubView shows it again.
    /// </summary>
    private GameObject previousSelectedTabView;
    private GameManager gameManager;

    #endregion


    #region Unity LifeCycle Methods

    protected override void Start()
	{
		base.Start ();

        // As the prefab wires them: the tabs are one group, and each tab's toggle reports itself.
        ToggleGroup tabGroup = gameObject.AddComponent<ToggleGroup>();
        // A listener fires on both on and off changes. MoveSelection does nothing further for a
        // toggle turning off or one whose view is already active.
        foreach (Toggle tab in tabs) { tab.group = tabGroup; tab.onValueChanged.AddListener(isOn => MoveSelection(tab)); }

        var data = GameManager.getInstance().sceneController.Data;
        if (data != null && data.data != null)
        {
            if(data.data.ContainsKey("loadTab"))
            {
                // This is a direct cast, so loadTab must be stored as a boxed int.
                currentTab = (int)data.data["loadTab"];
            }
        }
        
        TradeResponse tradeData;
        List<Card> preferedCards;
        List<Card> proposedCards;
        if (data != null && data.data != null) 
        {
            tradeData = data.data["Data"] as TradeResponse;
            preferedCards = data.data["preferredCards"] as List<Card>;
            proposedCards = data.data["proposedCards"] as List<Card>;

            switch (currentTab)
            {
                case 2:

                    // The trade is set before tab 2 is selected, so the passed cards survive,
                    // because MoveSelection clears the lists only when the new tab is not 2.
                    SetTradeDetails(tradeData, preferedCards, proposedCards);
                    SelectTab(currentTab);

                    break;

                case 3:

                    SelectTab(currentTab);

                    if (tradeData != null)
                    {
                        // The trade's status picks the TradesList subtab: successful shows Got,
                        // rejected shows Need, and pending, waiting or any other status shows All.
                        switch (tradeData.status)
                        {
                            case "pending":
                            case "waiting":

                                myTradesObject.GetComponent<TradesList>().selectedSubTabType = TradeCell.ETradeSubTabType.All;
                                break;

                            case "successful":

                                myTradesObject.GetComponent<TradesList>().selectedSubTabType = TradeCell.ETradeSubTabType.Got;
                                break;

                            case "rejected":

                                myTradesObject.GetComponent<TradesList>().selectedSubTabType = TradeCell.ETradeSubTabType.Need;
                                break;

                            default:

                                myTradesObject.GetComponent<TradesList>().selectedSubTabType = TradeCell.ETradeSubTabType.All;
                                break;
                        }

                        // After the list subtab is chosen, the trade details panel is created and
                        // initialized with the passed trade.
                        var trade = GameManager.getInstance().CreateSubView("Prefabs/Views/TradeDetailsPanel", 0, null, true);
                        var tradedetailsPanel = trade.GetComponent<TradeDetailsViewController>();
                        tradedetailsPanel.Initialize(tradeData, false);
                    }

                    break;

                default:

                    SelectTab(currentTab);
                    break;
            }
        }
        else
            SelectTab(currentTab);

        // The net result of these lines is a hidden title, a visible search field, a hidden text
        // scroll and a localized search hint.
        UINavigationController.topPanel.titleText.gameObject.SetActive (true);
		UINavigationController.topPanel.searchInputField.gameObject.SetActive (false);
		UINavigationController.topPanel.titleText.gameObject.SetActive (false);
		UINavigationController.topPanel.searchInputField.gameObject.SetActive (true);
		UINavigationController.topPanel.go_TextScroll.SetActive (false);
        UINavigationController.topPanel.str_SearchString = LocalizationManager.Instance.GetText("PlayerOrNickName").ToUpper();

        if (GameManager.getInstance().dataHandler.GetLatestUserDetails().on_boarding.Equals(0))
        {
            ShowOnboardingView();
        }

        SceneHandler.OnSceneLoaded();

        Dictionary<string, object> mapParameters = new Dictionary<string, object>();
        mapParameters.Add("ScreenName", "Trade");
        AnalyticsManager.FireAnalyticsEvent("ScreenEvent", mapParameters);
	}

    private void ShowOnboardingView()
    {
        // The main canvas and top panel stop taking input, so only the overlay on the top canvas
        // responds.
        SceneHandler.mainCanvas.GetComponent<CanvasGroup>().interactable = false;
        SceneHandler.topPanel.GetComponent<CanvasGroup>().interactable = false;

        UserDetailsResponseModel data = GameManager.getInstance().dataHandler.GetLatestUserDetails();

        // The existing-overlay check prevents a second onboarding view from being created.
        if (data.on_boarding.Equals(0) && FindObjectOfType<OnBoardingView>() == null)
        {
            GameObject onboardingView = Instantiate(Resources.Load("Prefabs/Views/OnBoardingView"), SceneHandler.topCanvas.transform) as GameObject;
            OnBoardingView onboarding = onboardingView.GetComponent<OnBoardingView>();

            // A step count of 0 starts at the trade details screen and a positive count resumes
            // with the trade button action. A negative count creates the overlay without calling
            // either.
            if (data.on_boarding_step_count.Equals(0))
            {
                onboarding.ShowTradeDetailsScreen(true);
            }
            else if (data.on_boarding_step_count > 0)
            {
                onboarding.TradeButtonActionOnDetailsView(false);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    #endregion


    #region Private Methods

    private void SelectTab(int index)
    {
        // An index at or past the tab count is ignored.
        if (index >= tabs.Count)
        {
            return;
        }
        // Turning the toggle on raises onValueChanged, which runs MoveSelection. A tab that is
        // already on is left alone, so nothing runs.
        if (!tabs[index].isOn)
        {
            tabs[index].isOn = true;
        }
    }

    #endregion

    #region Public Methods

    public void Initialize(int index)
    {
        currentTab = index;
        SelectTab(currentTab);
    }

    public void Initialize(int index, string friend_id, List<Card> proposedCards = null, List<Card> preferedCards = null)
    {
        currentTab = index;

        // This reuses the current tradeDetails, or a new TradeResponse if it is null, and swaps in
        // the given card lists or empty ones.
        SetTradeDetails(tradeDetails, preferedCards, proposedCards);

        SelectTab(currentTab);
    }

    /// <summary>
    /// Hides the stored view, records obj, then sets the top panel: search mode for tabs 0 and 1,
    /// title mode for any other tab. It does not activate obj, so callers do that.
    /// </summary>
    private void OnToggleAction(GameObject obj)
    {
        if (previousSelectedTabView != null)
        {
            previousSelectedTabView.SetActive(false);
        }
        previousSelectedTabView = obj;

        UINavigationController.topPanel.titleText.gameObject.SetActive(true);
        UINavigationController.topPanel.searchInputField.gameObject.SetActive(false);

        // This reads currentTab, so callers set currentTab before calling.
        switch (currentTab)
        {
            case 0:
                UINavigationController.topPanel.titleText.gameObject.SetActive(false);
                UINavigationController.topPanel.searchInputField.gameObject.SetActive(true);
                UINavigationController.topPanel.str_SearchString = LocalizationManager.Instance.GetText("PlayerOrNickName").ToUpper();
                break;

            case 1:
                UINavigationController.topPanel.titleText.gameObject.SetActive(false);
                UINavigationController.topPanel.searchInputField.gameObject.SetActive(true);
                UINavigationController.topPanel.str_SearchString = LocalizationManager.Instance.GetText("PlayerOrNickName").ToUpper();
                break;
        }
    }

    public void MoveSelection(Toggle obj)
    {
        GameObject tabView = tabViews[tabs.IndexOf(obj)];

        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.generic_tab_2);

        int indexValue = 0;
        if (obj.isOn && !tabView.activeSelf)
        {
            currentTab = tabs.IndexOf(obj);

            // With subviews open, indexValue is the previous view's index, or 0 if none was
            // recorded. Only the subviews are dismissed here; the new view is shown when
            // MoveSelection runs again with no subviews, which OnDismissedSubviews does when given
            // null data.
            if (UIManager.Instance.GetSubViewCount() > 0)
            {
                if (previousSelectedTabView != null)
                {
                    indexValue = tabViews.IndexOf(previousSelectedTabView);
                }

                if (currentTab != indexValue)
                {
                    if (indexValue == 2)
                    {
                        UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("Confirm")
                                                            , LocalizationManager.Instance.GetText("QuitTheTrade"),
                                                            AlertType.Confirmation, new List<string>
                                                            {
                                                            LocalizationManager.Instance.GetText("Cancel").ToUpper(),
                                                            LocalizationManager.Instance.GetText("Ok").ToUpper()
                                                            }, (bool isOkButtonPressed) =>
                        {
                            // OK discards the composed cards, dismisses the subviews and shows the
                            // new view with the selection bar slide. Cancel only sets currentTab
                            // back to the previous index.
                            if (isOkButtonPressed)
                            {
                                tradeDetails.offered_cards.Clear();
                                tradeDetails.preferred_cards.Clear();

                                UIManager.Instance.DismissAllSubviews();
                                OnToggleAction(tabView);
                                tabView.gameObject.SetActive(true);

                                DOTween.Init();
                                // The selection bar slides to the toggle's x position over 0.2
                                // seconds.
                                tabSelectionTrans.DOAnchorPosX(obj.transform.localPosition.x, 0.2f);
                            }
                            else
                            {
                                currentTab = indexValue;
                            }
                        });
                    }
                    else
                    {
                        UIManager.Instance.DismissAllSubviews();
                    }
                }
            }
            else
            {
                // Without subviews, the card lists are cleared unless the new tab is 2. For
                // example, switching from 2 to 0 drops both offered and preferred cards.
                if (currentTab != 2)
                {
                    tradeDetails.offered_cards.Clear();
                    tradeDetails.preferred_cards.Clear();
                }

                OnToggleAction(tabView);
                tabView.gameObject.SetActive(true);

                DOTween.Init();
                tabSelectionTrans.DOAnchorPosX(obj.transform.localPosition.x, 0.2f);
            }

            // Analytics fire for the new currentTab here, even while a confirmation alert is still
            // waiting for an answer.
            setEvents();
        }
    }

    public void ViewDidLoad(object data)
    {
    }

    public void ViewDidReload(object data)
    {
    }

    #endregion


    #region Protected Methods
    public override void OnViewDidReload(System.Collections.Hashtable table)
    {
        base.OnViewDidReload(table);
    }

    public override void OnDismissedSubviews(object data)
    {
        base.OnDismissedSubviews(data);
        // Non-null data selects tab 0. Null data reruns MoveSelection for the current tab, which
        // shows its view if it is not already active.
        if (data != null)
        {
            SelectTab(0);
        }
        else
        {
            MoveSelection(tabs[currentTab]);
        }
    }

    public override void OnAddSubView()
    {
        base.OnAddSubView();

        // Passing the stored view hides it, because OnToggleAction deactivates the stored view
        // first, and keeps it recorded. The panel is then forced into title mode while the subview
        // is on top.
        OnToggleAction(previousSelectedTabView);

        UINavigationController.topPanel.titleText.gameObject.SetActive(true);
        UINavigationController.topPanel.searchInputField.gameObject.SetActive(false);
    }

    public override void OnRemoveLastSubView()
    {
        base.OnRemoveLastSubView();

        if (previousSelectedTabView != null)
        {
            // Shows the view again that OnAddSubView hid.
            previousSelectedTabView.SetActive(true);
        }

        // Tabs 0 and 1 go back to search mode; tabs 2 and 3 keep the title.
        if (currentTab != 2 && currentTab != 3)
        {
            UINavigationController.topPanel.titleText.gameObject.SetActive(false);
            UINavigationController.topPanel.searchInputField.gameObject.SetActive(true);
        }
    }

    #endregion

    #region AnalyticsManager
    public void setEvents()
    {
        switch (currentTab)
        {
            case 0: //All trades

                AnalyticsManager.FirePage("TRADE_ALL");
                AnalyticsManager.FireActivity("tradeAll");
                break;

            case 1: //CreateTrade

                AnalyticsManager.FirePage("TRADE_CREATE");
                AnalyticsManager.FireActivity("tradeCreate");

                Dictionary<string, object> mapParameters = new Dictionary<string, object>();
                mapParameters.Add("ScreenName", "CreateTrade");
                AnalyticsManager.FireAnalyticsEvent("ScreenEvent", mapParameters);

                break;

            case 2: //MyTrades

                AnalyticsManager.FirePage("MY_TRADES");
                AnalyticsManager.FireActivity("myTrades");
                break;

            case 3: //Wishlist

                AnalyticsManager.FirePage("TRADE_WISHLIST");
                AnalyticsManager.FireActivity("tradeWishlist");
                break;
        }
    }

    #endregion

    #region Trade Detail Methods

    private void GetAllWishlists(Action<List<Card>> callback)
    {
        // Asks for up to "100" wishlist cards and flags each returned card with wishIt. The
        // callback always receives a list, which is empty on failure or a null reply.
        GameManager.getInstance().apiHandler.GetAllWishlistCard(true, string.Empty, "100", (isSuccess, wishListCards) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (isSuccess)
                {
                    if (wishListCards == null)
                    {
                        wishListCards = new List<Card>();
                    }
                    for (int i = 0; i < wishListCards.Count; i++)
                    {
                        wishListCards[i].wishIt = true;
                    }

                    callback(wishListCards);
                }
                else
                {
                    callback(new List<Card>());
                }
            });
        });
    }

    private void SetTradeDetails(TradeResponse tradeData, List<Card> preferedCards, List<Card> proposedCards)
    {
        // A null trade is replaced by a new TradeResponse, so tradeDetails is not null after this
        // call.
        if (tradeData == null)
        {
            tradeData = new TradeResponse();
        }

        tradeDetails = tradeData;
        // Both lists start empty and are replaced by the given lists when those are not null.
        // Assignment shares the caller's list objects, so a later Clear also empties the caller's
        // lists.
        tradeDetails.preferred_cards = new List<Card>();
        tradeDetails.offered_cards = new List<Card>();

        if (preferedCards != null)
        {
            tradeDetails.preferred_cards = preferedCards;
        }

        if (proposedCards != null)
        {
            tradeDetails.offered_cards = proposedCards;
        }
    }

    public void UpdateTradeResponse(TradeResponse tradeDetails)
    {
        // Forwards to the subscriber, if any, without changing the tradeDetails field.
        if (OnUpdateTradeResponse != null)
        {
            OnUpdateTradeResponse(tradeDetails);
        }
    }

    /// <summary>
    /// The trade being composed. MoveSelection clears its card lists on some switches, so both
    /// lists must be set by then, which SetTradeDetails does.
    /// </summary>
    public TradeResponse tradeDetails;
    public System.Action<TradeResponse> OnUpdateTradeResponse;

    public SmallCardView wishlist;
    #endregion

}

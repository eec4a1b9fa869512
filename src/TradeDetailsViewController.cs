/*
 * Shows one trade's details screen: the trade's header cell, its offered or wanted cards, the bids
 * made on it, and the accept, reject and withdraw actions on a chosen bid. Initialize first draws
 * the header from the summary it is given, then asks the API for full details and hands the reply
 * to InitializeView, which stores it and calls SetView to lay out the panels for the trade's
 * state. The card, offer and trade cells call back through OnSelectCell, and the chosen bid is
 * kept in offeredUser for the confirm dialogs to act on. API replies are moved to the main thread
 * before any UI is touched, and every action that changes the trade pushes the result to the trade
 * home controller when it is the current view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TradeDetailsViewController : EldalixBase, ISelectCell
{
    [Header("Hand Refs")]
    public GameObject tradeCellCache = null;
    public GameObject cardCellCache = null;
    public GameObject tradeRunningPanel = null;
    public RectTransform tradeCellPosition = null;
    public RectTransform panelTrans = null;
    public GameObject acceptPanel = null;

    public Text offeredCardsBadge = null;
    public Text newCardsText = null;
    public Text proposedCardBadge = null;
    public Toggle proposedCardButton = null;
    public Text offeredCardsButtonTitle = null;
    public Text proposedCardsButtonTitle = null;
    public GameObject middleAnimSet = null;
    public GameObject noCardsObject = null;
    public Animator animator = null;
    public RectTransform loadingImageTrans = null;
    public RectTransform newCardContent = null;
    public Animator loadingAnimator = null;



    [Space]
    public RectTransform tradeCellsScrollRef = null;
    public RectTransform tradeCellsContent = null;
    public RectTransform tradeCellsWithOffer = null;
    public RectTransform tradeCellsWithoutOffer = null;
    public RectTransform tradecCellWithMsg = null;
    public RectTransform tradeCellWithoutMsg = null;
    public RectTransform tradeCellsWithOfferWithMsg = null;


    [Space]
    public GameObject offerCellCache = null;
    public RectTransform offersScrollRef = null;
    public RectTransform offersScrollContent = null;
    public ToggleGroup toggleGroup = null;

    [Space]
    public RectTransform offerCardsScrollRef = null;
    public RectTransform offerCardsScrollContent = null;

    [Space]
    [Header("Input")]
    public TradeResponse tradeData = null;
    public TradeResponse tradeDetails = null;

    [Header("Local")]
    public TradeCell tradeCell;
    /// <summary>
    /// Pool of grid cells shared by SetOfferedCards and SetPreferedCards, so switching tabs reuses
    /// the same cells rather than making new ones.
    /// </summary>
    List<CardCell> selectedCardCells;
    /// <summary>
    /// Fixed number of grid slots; cards past this count are not drawn, though the badge still
    /// shows the full count.
    /// </summary>
    int noOfSelectionCards = 16;
    bool isMyTrade = false;
    /// <summary>
    /// Recomputed from tradeDetails before layout; it picks the with-message or without-message
    /// reference rects throughout.
    /// </summary>
    bool isTradeMsgAvailble = false;
    /// <summary>
    /// The bid currently selected in the offer list, or null; accept, reject and withdraw all act
    /// on it.
    /// </summary>
    BidUserDetails offeredUser = null;
    GameManager gameManager;
    UserDetailsResponseModel userDetails;

    //UI Awake
    protected override void Awake()
    {
        // User details are read here and read again in SetView, so the later read sees any update
        // made in between.
        base.Awake();
        userDetails = GameManager.getInstance().dataHandler.GetLatestUserDetails();
        AnalyticsManager.FirePage("TRADE_DETAILS");
        gameManager = GameManager.getInstance();
        gameManager.stopLoadingSpinner();
        // Instantiated before Initialize runs, because Initialize loads data into tradeCell at
        // once.
        GameObject tradeCellObject = Instantiate(tradeCellCache);
        tradeCell = tradeCellObject.GetComponent<TradeCell>();
        // worldPositionStays false keeps the prefab's local layout under this view; the world
        // position is then taken from the reference rect.
        tradeCell.transform.SetParent(this.transform, false);
        tradeCell.transform.position = tradeCellPosition.position;
        // Created here because both grid fill methods index into and append to this list.
        selectedCardCells = new List<CardCell>();

    }

    void OnEnable()
    {
        // Runs each time the view is shown, so the shared top panel is set again even after
        // another screen has changed it.
        UIManager.Instance.UINatigationController.topPanel.searchInputField.gameObject.SetActive(false);
        UIManager.Instance.CurrentView.SceneHandler.topPanel.titleText.text = LocalizationManager.Instance.GetText("TradeCentre").ToUpper();
        newCardsText.text = LocalizationManager.Instance.GetText("new").ToUpper() + " " + LocalizationManager.Instance.GetText("Cards").ToUpper();
    }

    //When new trading is created
    public void Initialize(TradeResponse data, bool isOnBoardingTrade = false)
    {
        // Both fields get the summary, so the header and the loading bar can be drawn before the
        // full details arrive.
        tradeData = data;
        tradeDetails = tradeData;
        isTradeMsgAvailble = tradeDetails.IsTradeMsgAvailble();
        tradeCell.Load(tradeData, 0, this, TradeCell.ETradeCellType.Details);
        // Uses isTradeMsgAvailble from the summary, one line up, to place the loading bar where
        // the header will end up.
        SetLoadingBarPositionAndSize();
        loadingAnimator.gameObject.SetActive(true);
        // The third argument is the negation of isOnBoardingTrade; the callback gets the status,
        // the details model and a call timestamp, and only the model is used.
        gameManager.apiHandler.GetTradeDetails(data._id, data.TradeState, !isOnBoardingTrade, (status, tradeDetailsModel, apiCalledTimestamp) =>
       {
           //set the response to throughout the trade details screen
           if (this == null)
           {
               return;
           }
           // For an onboarding trade the reply is handled in the callback itself; other replies
           // are queued to the main thread, since Unity UI may only be touched there.
           if (isOnBoardingTrade)
           {
               InitializeView(tradeDetailsModel);
               loadingAnimator.gameObject.SetActive(false);
           }
           else
           {
               UnityMainThreadDispatcher.Instance().Enqueue(() =>
               {
                   loadingAnimator.gameObject.SetActive(false);
                   InitializeView(tradeDetailsModel);
               });
           }

       });
    }

    /// <summary>
    /// Applies the full details reply; a null reply sends the user back to the previous screen, and
    /// the spinner is stopped on both paths.
    /// </summary>
    void InitializeView(TradeResponse tradeDetailsModel)
    {
        if (tradeDetailsModel == null)
        {
            UIManager.Instance.BackToPreviousScreen();
        }
        else
        {
            tradeDetails = tradeDetailsModel;
            isTradeMsgAvailble = tradeDetails.IsTradeMsgAvailble();
            // When the summary already carries a user with a nickname, its user, thumbnail and
            // timestamp overwrite the ones in the reply before the header is reloaded.
            if (tradeData.user_info != null && !string.IsNullOrEmpty(tradeData.user_info.nick_name))
            {
                tradeDetails.user_info = tradeData.TradeUser;
                tradeDetails.thumb_image_url = tradeData.thumb_image_url;
                tradeDetails.timestamp = tradeData.timestamp;
            }

            // The count is taken from the list when one is present; with a null list the count
            // from the reply stays as it was.
            if (tradeDetails.offered_cards != null)
                tradeDetails.offered_cards_count = tradeDetails.offered_cards.Count;

            tradeCell.Load(tradeDetails, 0, this, TradeCell.ETradeCellType.Details);
            // SetView must follow the assignment to tradeDetails above, because it reads every
            // panel's data from that field.
            SetView();

            //set the response for update/refresh the trade home view
            TradeViewController tradeController = UIManager.Instance.CurrentView.GetComponent<TradeViewController>();
            if (tradeController != null)
            {
                tradeController.UpdateTradeResponse(tradeDetails);
            }
        }

        gameManager.stopLoadingSpinner();
    }

    /// <summary>
    /// Lays out the screen for the trade's effective state. A completed trade shows the cards the
    /// user received, while any other state shows the grid, the accept panel and the list of bids.
    /// </summary>
    void SetView()
    {
        if (this == null)
        {
            return;
        }
        isTradeMsgAvailble = tradeDetails.IsTradeMsgAvailble();
        SetPanelSizeAndPosition();
        // Only the Y is tweened, over 0.5 seconds, to the Y of the reference rect; the current X
        // is kept.
        Vector2 rectPosition = panelTrans.anchoredPosition;
        if (isTradeMsgAvailble)
        {
            panelTrans.DOAnchorPos(new Vector2(rectPosition.x, tradecCellWithMsg.anchoredPosition.y), 0.5f);
        }
        else
        {
            panelTrans.DOAnchorPos(new Vector2(rectPosition.x, tradeCellWithoutMsg.anchoredPosition.y), 0.5f);
        }
        userDetails = gameManager.dataHandler.GetLatestUserDetails();
        isMyTrade = tradeDetails.IsMyTrade(userDetails.user_id);
        ETradeState tradeState = tradeDetails.TradeState;
        // When the user has a bid on this trade, that bid's state at the remaining time takes the
        // place of the trade's own state, so a bidder sees their own outcome.
        BidUserDetails myBid = tradeDetails.MyBidDetails(userDetails.user_id);
        if (myBid != null)
            tradeState = myBid.TradeState(tradeDetails.RemainingTime);
        if (tradeState == ETradeState.successful)
        {
            tradeRunningPanel.gameObject.SetActive(false);
            animator.SetTrigger("SideSlide");
            FadeOutTradeMessage();
            if (isMyTrade)
            {
                // The trade owner receives the cards proposed by the accepted bid, found by
                // matching its user id; a bidder receives the trade's offered cards.
                BidUserDetails acceptedBid = tradeDetails.Bids.Find((obj) =>
                {
                    return obj.user_info.user_id == tradeDetails.accepted_bid_user_id;
                });
                NewCardsUpdate(acceptedBid.proposed_cards);
            }
            else
            {
                NewCardsUpdate(tradeDetails.offered_cards);
            }
        }
        else
        {
            // The running panel may have been hidden by an earlier successful layout, so it is
            // turned back on here.
            if (!tradeRunningPanel.gameObject.activeSelf)
            {
                tradeRunningPanel.gameObject.SetActive(true);
            }
            SetAcceptPanel();
            SetOfferedCards();
            // The wanted-cards badge is set here even though that grid is not filled, because
            // SetButtonTitles below is called with the right button disabled.
            proposedCardBadge.text = tradeDetails.preferred_cards.Count.ToString();
            SetButtonTitles(LocalizationManager.Instance.GetText("OfferedCards").ToUpper(), LocalizationManager.Instance.GetText("CardsIWant").ToUpper(), false);
            SetOfferCells();


        }

    }

    /// <summary>
    /// Fills the grid with the trade's offered cards. Slot i gets card i, and slots past the last
    /// card are hidden. For example, 3 cards load slots 0 to 2 and hide slots 3 to 15.
    /// </summary>
    void SetOfferedCards()
    {
        if (tradeDetails.offered_cards != null)
        {
            CardCell cardCell = null;
            Card cardData = null;
            var offerCards = tradeDetails.offered_cards;
            var cardCount = offerCards.Count;


            // The loop always runs noOfSelectionCards times, so every pooled slot is either filled
            // or hidden and no card from the other tab is left showing.
            for (int i = 0; i < noOfSelectionCards; i++)
            {
                if (i < cardCount)
                {
                    cardData = offerCards[i];
                }
                //Need to check if initialized else instantiate
                if (i >= selectedCardCells.Count || selectedCardCells[i] == null)
                {
                    cardCell = (Instantiate(cardCellCache)).GetComponent<CardCell>();
                    cardCell.transform.SetParent(tradeCellsContent, false);
                    selectedCardCells.Add(cardCell);
                }
                else
                {
                    cardCell = selectedCardCells[i];
                }
                cardCell.Load(cardData, i, this, CardCell.ECardCellType.InfoCell);
                if (cardData == null)
                    cardCell.gameObject.SetActive(false);
                else
                    cardCell.gameObject.SetActive(true);

                // Cleared so the next slot past the last card loads null and is hidden, instead of
                // repeating the previous card.
                cardData = null;
            }
            offeredCardsBadge.text = cardCount.ToString();
        }
    }

    /// <summary>
    /// Fills the same pooled grid with the cards the trade owner wants, using the same slot rules
    /// as SetOfferedCards, and shows the empty marker when there are none.
    /// </summary>
    void SetPreferedCards()
    {
        if (tradeDetails.preferred_cards != null)
        {
            CardCell cardCell = null;
            Card cardData = null;
            var offerCards = tradeDetails.preferred_cards;
            var cardCount = offerCards.Count;


            for (int i = 0; i < noOfSelectionCards; i++)
            {
                if (i < cardCount)
                {
                    cardData = offerCards[i];
                }
                //Need to check if initialized else instantiate
                if (i >= selectedCardCells.Count || selectedCardCells[i] == null)
                {
                    cardCell = (Instantiate(cardCellCache)).GetComponent<CardCell>();
                    cardCell.transform.SetParent(tradeCellsContent, false);
                    selectedCardCells.Add(cardCell);
                }
                else
                {
                    cardCell = selectedCardCells[i];
                }
                cardCell.Load(cardData, i, this, CardCell.ECardCellType.InfoCell);
                if (cardData == null)
                    cardCell.gameObject.SetActive(false);
                else
                    cardCell.gameObject.SetActive(true);

                cardData = null;
            }
            // The empty marker is only turned on here; OnLeftPanelClickAction turns it off when
            // the user goes back to the offered tab.
            if (offerCards.Count <= 0)
                noCardsObject.SetActive(true);
            proposedCardBadge.text = cardCount.ToString();
        }
    }

    void SetAcceptPanel()
    {
        // The accept panel shows only for a direct trade with time left that the user owns and
        // that is not successful, closed or pending.
        if ((tradeDetails.TradeType == ETradeType.Direct && tradeDetails.RemainingTime > 0 && isMyTrade
            && tradeDetails.TradeState != ETradeState.successful && tradeDetails.TradeState != ETradeState.Closed)
            && (tradeDetails.TradeState != ETradeState.pending))
        {
            animator.SetTrigger("ShowAccept");
        }
    }

    /// <summary>
    /// Rebuilds the proposed-cards strip for one bid; a null bid leaves the strip as it is.
    /// </summary>
    void SetOffersPanel(BidUserDetails selectedOffer)
    {
        if (selectedOffer == null)
            return;
        int childNoInScroll = offerCardsScrollContent.childCount;
        // Children are destroyed from the last index down; Destroy is deferred to the end of the
        // frame, so childCount does not change while the loop runs.
        for (int i = childNoInScroll - 1; i >= 0; --i)
        {
            GameObject.Destroy(offerCardsScrollContent.GetChild(i).gameObject);
        }
        List<Card> cards = selectedOffer.proposed_cards;
        int noOfCards = cards.Count;
        offerCardsScrollRef.gameObject.SetActive(true);

        CardCell cardCell = null;
        for (int i = 0; i < noOfCards; i++)
        {
            cardCell = (Instantiate(cardCellCache)).GetComponent<CardCell>();
            cardCell.transform.SetParent(offerCardsScrollContent, false);
            cardCell.Load(cards[i], i, this, CardCell.ECardCellType.InfoCell);
        }
        // Showing a bid's cards needs the offer layout, so the grid area is moved and resized to
        // its with-offer place.
        EnableOfferPanelView(true);
    }

    /// <summary>
    /// Rebuilds one row per bid. bids_count, not the list length, sets the number of rows, which is
    /// why withdraw updates it after removing a bid.
    /// </summary>
    void SetOfferCells()
    {
        int childNoInScroll = offersScrollContent.childCount;
        for (int i = childNoInScroll - 1; i >= 0; --i)
        {
            GameObject.Destroy(offersScrollContent.GetChild(i).gameObject);
        }
        int noOfbids = tradeDetails.bids_count;
        bool offersAvailable = (noOfbids > 0);
        // The layout switch runs before any rows are made, so a trade without bids gets the wider
        // grid and the bid area is hidden.
        EnableOfferPanelView(offersAvailable);
        if (offersAvailable)
        {
            offersScrollRef.gameObject.SetActive(true);
            OfferCell offerCell = null;

            // For an accepted trade each bid gets a row and nothing is selected automatically.
            if (tradeDetails.TradeState == ETradeState.Accpeted)
            {
                for (int i = 0; i < noOfbids; i++)
                {
                    if (tradeDetails.TradeState == ETradeState.Accpeted || tradeDetails.TradeState == ETradeState.Acknowledge)
                    {
                        offerCell = (Instantiate(offerCellCache)).GetComponent<OfferCell>();
                        offerCell.transform.SetParent(offersScrollContent, false);
                        offerCell.Load(tradeDetails.bids[i], tradeDetails.bids[i].proposed_cards, i, toggleGroup, this);
                    }
                }
            }
            else
            {
                for (int i = 0; i < noOfbids; i++)
                {
                    offerCell = (Instantiate(offerCellCache)).GetComponent<OfferCell>();
                    offerCell.transform.SetParent(offersScrollContent, false);
                    offerCell.Load(tradeDetails.bids[i], tradeDetails.bids[i].proposed_cards, i, toggleGroup, this);

                    //Select the bid user if trade is direct
                    if (tradeDetails.TradeType == ETradeType.Direct && CanShowAcceptAnimation())
                    {
                        offeredUser = offerCell.BidUser;
                        SetOffersPanel(offeredUser);
                        offerCell.toggle.isOn = true;
                    }
                }

            }
        }
    }
    /// <summary>
    /// Switches the grid area between the with-offer and without-offer placements, and toggles the
    /// middle animation set to match.
    /// </summary>
    void EnableOfferPanelView(bool enableOfferPanel)
    {
        if (enableOfferPanel)
        {
            tradeCellsScrollRef.position = tradeCellsWithOffer.position;
            tradeCellsScrollRef.sizeDelta = tradeCellsWithOffer.sizeDelta;
            middleAnimSet.SetActive(true);
        }
        else
        {
            tradeCellsScrollRef.position = tradeCellsWithoutOffer.position;
            tradeCellsScrollRef.sizeDelta = tradeCellsWithoutOffer.sizeDelta;
            middleAnimSet.SetActive(false);
        }
        // Runs last, so its size replaces the one just copied. With no offers the final size is
        // panelTrans's size, while the position still comes from tradeCellsWithoutOffer.
        SetTradingCardsScrollViewSize(enableOfferPanel);
    }
    /// <summary>
    /// Sets both tab titles. The right tab button is turned on, and the wanted cards loaded, only
    /// when the accept panel is hidden and enableRightButton is true.
    /// </summary>
    void SetButtonTitles(string leftTitle, string rightTitle, bool enableRightButton)
    {
        offeredCardsButtonTitle.text = leftTitle;
        proposedCardsButtonTitle.text = rightTitle;
        if (!acceptPanel.activeSelf)
        {
            if (enableRightButton)
            {
                proposedCardButton.gameObject.SetActive(enableRightButton);
                SetPreferedCards();
            }
        }
    }
    /// <summary>
    /// Asks for confirmation, then accepts the selected bid through the API. On success it marks
    /// the trade successful on this side and shows the received cards.
    /// </summary>
    public void OnAcceptAction()
    {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);

        // Button order is No then Yes; the alert callback's flag is true when Yes is pressed.
        List<string> alertButtons = new List<string>()
        {
            LocalizationManager.Instance.GetText("No").ToUpper(),
            LocalizationManager.Instance.GetText("Yes").ToUpper()
        };
        UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("Trade").ToUpper(), LocalizationManager.Instance.GetText("WantToacceptoffer"), AlertType.Confirmation, alertButtons, (isOkButtonPressed) =>
          {
              if (isOkButtonPressed)
              {
                  var apiHandler = GameManager.getInstance().apiHandler;
                  GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
                  apiHandler.AcceptBid(tradeDetails.TradeId, offeredUser.BidId, true, (status) =>
                  {

                      UnityMainThreadDispatcher.Instance().Enqueue(() =>
                      {

                          GameManager.getInstance().stopLoadingSpinner();
                          // A failed accept only stops the spinner; the screen stays as it was and
                          // no analytics are sent.
                          if (!status)
                          {
                              return;
                          }
                          AnalyticsManager.FireActivity("tradeAccept");
                          // For an open trade the bid rows are rebuilt first, while tradeDetails
                          // still holds the state from before the accept.
                          if (tradeData.TradeType == ETradeType.Open)
                          {
                              SetOfferCells();
                          }
                          animator.SetTrigger("SideSlide");
                          // The state is set on the local model rather than fetched again, so the
                          // header reloaded on the next line shows the completed trade straight
                          // away.
                          tradeDetails.SetTradeState(ETradeState.successful.ToString());
                          tradeCell.Load(tradeDetails, 0, this, TradeCell.ETradeCellType.Details);
                          FadeOutTradeMessage();
                          // The received cards are the accepted bid's proposed cards, appended to
                          // the new-cards content.
                          NewCardsUpdate(offeredUser.proposed_cards);
                          Dictionary<string, object> analyticsDetails = new Dictionary<string, object>();
                          analyticsDetails.Add("TradeId", tradeDetails.TradeId);
                          analyticsDetails.Add("TradingType", tradeDetails.TradeType.ToString());
                          analyticsDetails.Add("BidsCount", tradeDetails.Bids.Count);
                          analyticsDetails.Add("Action", "Accept");
                          analyticsDetails.Add("InitiatorLevel", tradeDetails.TradeUser.scores.level);
                          analyticsDetails.Add("ResponderLevel", offeredUser.scores.level);
                          analyticsDetails.Add("isFeatured", tradeDetails.is_featured);
                          analyticsDetails.Add("message", tradeDetails.IsTradeMsgAvailble());
                          AnalyticsManager.FireAnalyticsEvent("IntiatorResponse", analyticsDetails);
                          TradeViewController tradeController = UIManager.Instance.CurrentView.GetComponent<TradeViewController>();
                          if (tradeController != null)
                          {
                              tradeController.UpdateTradeResponse(tradeDetails);
                          }
                      });
                  });
              }

          });
    }
    /// <summary>
    /// Appends one user-card cell per card to the new-cards area; nothing is cleared first, so
    /// calling it twice lists the cards twice.
    /// </summary>
    public void NewCardsUpdate(List<Card> newCards)
    {
        GameObject cell = null;
        for (int cardNO = 0; cardNO < newCards.Count; cardNO++)
        {
            cell = Instantiate(cardCellCache, newCardContent.transform, false);
            cell.GetComponent<CardCell>().Load(newCards[cardNO], cardNO, this, CardCell.ECardCellType.UserCardCell);
        }

    }

    /// <summary>
    /// Asks for confirmation, then rejects the selected bid. An open trade keeps running with that
    /// bid marked rejected, while a direct trade becomes rejected as a whole.
    /// </summary>
    public void OnRejectAction()
    {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);

        List<string> alertButtons = new List<string>()
        {
            LocalizationManager.Instance.GetText("No").ToUpper(),
            LocalizationManager.Instance.GetText("Yes").ToUpper()
        };
        UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("Trade").ToUpper(), LocalizationManager.Instance.GetText("WantTorejectoffer"), AlertType.Confirmation, alertButtons, (isOkButtonPressed) =>
          {
              if (isOkButtonPressed)
              {
                  var apiHandler = GameManager.getInstance().apiHandler;
                  apiHandler.RejectBid(tradeDetails.TradeId, offeredUser.BidId, true, (status) =>
                  {

                      UnityMainThreadDispatcher.Instance().Enqueue(() =>
                                    {
                                        // No spinner is started for reject, but it is stopped here
                                        // anyway, which also clears any spinner left running by an
                                        // earlier step.
                                        GameManager.getInstance().stopLoadingSpinner();
                                        if (status)
                                        {
                                            if (isMyTrade)
                                            {
                                                animator.SetTrigger("HideAccept");
                                            }
                                            if (tradeData.TradeType == ETradeType.Open)
                                            {
                                                // The bid is found again by id and its status set on
                                                // that object, so the rebuilt row and later state
                                                // checks see it as rejected.
                                                BidUserDetails selectedOfferedUser = tradeDetails.Bids.Find((obj) =>
                                            {
                                                return obj.BidId.Equals(offeredUser.BidId);
                                            });
                                                if (selectedOfferedUser != null)
                                                {
                                                    selectedOfferedUser.status = "rejected";
                                                }
                                                int childNoInScroll = offerCardsScrollContent.childCount;
                                                for (int i = childNoInScroll - 1; i >= 0; --i)
                                                {
                                                    GameObject.Destroy(offerCardsScrollContent.GetChild(i).gameObject);
                                                }
                                                AnalyticsManager.FireActivity("tradeBidReject");
                                            }
                                            else
                                            {
                                                AnalyticsManager.FireActivity("tradeReject");
                                                // Both models are updated because after
                                                // InitializeView they can be separate objects, and
                                                // the home screen below is given tradeData.
                                                tradeData.SetTradeState("rejected");
                                                tradeDetails.SetTradeState("rejected");
                                            }
                                            offerCardsScrollRef.gameObject.SetActive(false);
                                            // Shows every bid row again before they are rebuilt,
                                            // then the offer panel is left alone since
                                            // SetOffersPanel(null) returns at once.
                                            ShowOfferCell(null);
                                            SetOfferCells();
                                            SetOffersPanel(null);
                                            tradeCell.Load(tradeDetails, 0, this, TradeCell.ETradeCellType.Details);
                                            TradeViewController tradeController = UIManager.Instance.CurrentView.GetComponent<TradeViewController>();
                                            if (tradeController != null)
                                            {
                                                tradeController.UpdateTradeResponse(tradeData);
                                            }
                                            Dictionary<string, object> analyticsDetails = new Dictionary<string, object>();
                                            analyticsDetails.Add("TradeId", tradeDetails.TradeId);
                                            analyticsDetails.Add("TradingType", tradeDetails.TradeType.ToString());
                                            analyticsDetails.Add("BidsCount", tradeDetails.Bids.Count);
                                            analyticsDetails.Add("Action", "Reject");
                                            analyticsDetails.Add("InitiatorLevel", tradeDetails.TradeUser.scores.level);
                                            analyticsDetails.Add("ResponderLevel", offeredUser.scores.level);
                                            analyticsDetails.Add("isFeatured", tradeDetails.is_featured);
                                            analyticsDetails.Add("message", tradeDetails.IsTradeMsgAvailble());
                                            AnalyticsManager.FireAnalyticsEvent("IntiatorResponse", analyticsDetails);
                                        }
                                    });
                  });
              }

          });

    }

    /// <summary>
    /// Asks for confirmation, then deletes the selected bid through the API and drops it from the
    /// local bid list before the rows and header are rebuilt.
    /// </summary>
    public void OnRejectTradeAction()
    {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        List<string> alertButtons = new List<string>()
        {
            LocalizationManager.Instance.GetText("No").ToUpper(),
            LocalizationManager.Instance.GetText("Yes").ToUpper()
        };
        UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("Trade").ToUpper(), LocalizationManager.Instance.GetText("WantTorejectoffer"), AlertType.Confirmation, alertButtons, (isOkButtonPressed) =>
          {
              if (isOkButtonPressed)
              {
                  var apiHandler = GameManager.getInstance().apiHandler;
                  apiHandler.DeleteBid(tradeDetails.TradeId, offeredUser.BidId, true, (status) =>
                  {

                      UnityMainThreadDispatcher.Instance().Enqueue(() =>
                                    {
                                        GameManager.getInstance().stopLoadingSpinner();
                                        // A failed delete only stops the spinner and leaves the
                                        // bid list as it was.
                                        if (status)
                                        {
                                            if (isMyTrade)
                                            {
                                                animator.SetTrigger("HideAccept");
                                            }
                                            // The withdrawn bid leaves the details, from which the
                                            // offers and the trade's cell are then rebuilt.
                                            tradeDetails.bids.Remove(offeredUser);
                                            // Keeps bids_count equal to the list length, since
                                            // SetOfferCells indexes bids up to bids_count.
                                            tradeDetails.bids_count = tradeDetails.bids.Count;
                                            ShowOfferCell(null);
                                            SetOfferCells();
                                            SetOffersPanel(null);
                                            tradeCell.Load(tradeDetails, 0, this, TradeCell.ETradeCellType.Details);
                                            TradeViewController tradeController = UIManager.Instance.CurrentView.GetComponent<TradeViewController>();
                                            if (tradeController != null)
                                            {
                                                tradeController.UpdateTradeResponse(tradeDetails);
                                            }
                                            Dictionary<string, object> analyticsDetails = new Dictionary<string, object>();
                                            analyticsDetails.Add("TradeId", tradeDetails.TradeId);
                                            analyticsDetails.Add("TradingType", tradeDetails.TradeType.ToString());
                                            analyticsDetails.Add("BidsCount", tradeDetails.Bids.Count);
                                            analyticsDetails.Add("Action", "Reject");
                                            analyticsDetails.Add("InitiatorLevel", tradeDetails.TradeUser.scores.level);
                                            analyticsDetails.Add("ResponderLevel", offeredUser.scores.level);
                                            analyticsDetails.Add("isFeatured", tradeDetails.is_featured);
                                            analyticsDetails.Add("message", tradeDetails.IsTradeMsgAvailble());
                                            // Sends the same detail fields as reject, under a
                                            // different event name.
                                            AnalyticsManager.FireAnalyticsEvent("DeleteTrade", analyticsDetails);

                                        }
                                    });
                  });
              }

          });
    }

    /// <summary>
    /// Toggle handler for the offered-cards tab; only the toggle turning on reloads the grid, so
    /// the off event from the tab being left does nothing.
    /// </summary>
    public void OnLeftPanelClickAction(Toggle toggle)
    {
        // The click sound plays only once Awake has set gameManager.
        if (gameManager != null)
        {
            gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        }
        if (toggle.isOn)
        {
            // The empty marker belongs to the wanted-cards tab, so it is hidden before the offered
            // cards are drawn.
            noCardsObject.SetActive(false);
            SetOfferedCards();
        }
    }

    /// <summary>
    /// Toggle handler for the wanted-cards tab; the reload fills the pooled grid and the empty
    /// marker if there are no cards.
    /// </summary>
    public void OnRightPanelClickAction(Toggle toggle)
    {
        if (gameManager != null)
        {
            gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        }
        if (toggle.isOn)
        {
            SetPreferedCards();
        }
    }

    /// <summary>
    /// True only for the user's own trade in the waiting state; both offer selection and the
    /// auto-selection in SetOfferCells depend on it.
    /// </summary>
    bool CanShowAcceptAnimation()
    {
        return (isMyTrade && tradeDetails.TradeState == ETradeState.waiting);
    }

    /// <summary>
    /// Shows or hides the accept panel for the selected bid, unless no bid is selected or that bid
    /// is already rejected at the remaining time.
    /// </summary>
    void ShowAcceptAniamtion(bool isCellSelected)
    {
        if (offeredUser != null && offeredUser.TradeState(tradeDetails.RemainingTime) != ETradeState.Rejected)
        {
            if (isCellSelected)
            {
                animator.SetTrigger("ShowAccept");
            }
            else
            {
                animator.SetTrigger("HideAccept");
            }
        }
    }

    /// <summary>
    /// Gate used before a cell reacts to a tap; guests get an alert and the tap is refused.
    /// </summary>
    public bool CanSelectCell(TableViewCell cell)
    {
        if (!gameManager.IsRegisteredUser())
        {
            string alertDesc = LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!";
            GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), alertDesc, false);
            return false;
        }
        return true;
    }

    //ISelectCell implementation
    public void OnSelectCell(TableViewCell cell, bool isCellSelected)
    {
        if (cell is OfferCell)
        {
            OfferCell offerCell = cell.GetComponent<OfferCell>();
            Vector2 rectPosition = offerCardsScrollContent.anchoredPosition;
            // The proposed-cards strip is visible exactly while a bid row is selected.
            offerCardsScrollRef.gameObject.SetActive(isCellSelected);
            if (isCellSelected)
            {
                // On selection the strip's content is scrolled back to the origin, but only when
                // the accept panel applies.
                rectPosition = new Vector2(0, 0);
                offeredUser = offerCell.BidUser;
                if (CanShowAcceptAnimation())
                {
                    offerCardsScrollContent.anchoredPosition = rectPosition;
                    ShowAcceptAniamtion(isCellSelected);
                }
                // Hides every other bid row so only the chosen one stays visible.
                ShowOfferCell(cell.gameObject);
            }
            else
            {
                if (CanShowAcceptAnimation())
                {
                    // rectPosition still holds the content's current position here, so the content
                    // stays where it was.
                    offerCardsScrollContent.anchoredPosition = rectPosition;
                    ShowAcceptAniamtion(isCellSelected);
                }
                offeredUser = null;
                ShowOfferCell(null);
            }
            // On deselect offeredUser is null and this returns at once, leaving the previous cards
            // in the now hidden strip.
            SetOffersPanel(offeredUser);
        }
        else if (cell is CardCell)
        {
            // The spinner is shown while the large card view is created and filled.
            gameManager.startLoadingSpinner(gameManager.GetSceneHandler().topCanvas.transform);
            // The panel prefab is loaded from Resources by path each time a card is tapped and
            // placed on the top canvas, above this view.
            GameObject cardObj = (GameObject)Instantiate(Resources.Load("Prefabs/Album/AlbumCardPanel"));
            cardObj.transform.SetParent(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform, false);
            Card cardData = cell.GetComponent<CardCell>().cardData;
            cardObj.GetComponent<BigCardView>().SetData(cardData, true, true);
        }
        else if (cell is TradeCell)
        {
            if (tradeDetails.TradeState == ETradeState.successful)
            {
                // The share text is the localized completion message followed by two store lines.
                NativeShare.Instance.ShareScreenshotWithText(LocalizationManager.Instance.GetText("CompletedTradeSuccesfulPopup") +
                                                              "\nApp Store: https://appstore.example/developer/card-publisher" +
                                                              "\nPlay Store: https://playstore.example/store/apps/developer?id=card-publisher");
                Dictionary<string, object> analyticsDetails = new Dictionary<string, object>();
                analyticsDetails.Add("TradeId", tradeDetails.TradeId);
                AnalyticsManager.FireAnalyticsEvent("ShareTrade", analyticsDetails);
            }
            else
            {
                // Editing needs at least one card in the user's collection; with none an
                // information alert is shown.
                if (gameManager.dataHandler.GetLatestUserDetails().score.cards > 0)
                {
                    GameObject _editTradeScreen = gameManager.CreateSubView("Prefabs/Views/OpenTradePanel", 0);
                    TradeCreateViewController args = _editTradeScreen.transform.GetComponentInChildren<TradeCreateViewController>();
                    // A direct trade passes the friend it was made with; an open trade passes the
                    // user's own bid, or a new bid built from the user's id and picture when there
                    // is none yet.
                    if (tradeDetails.TradeType == ETradeType.Direct)
                    {
                        args.Initialize(tradeDetails, tradeDetails.friend_details, tradeDetails.TradeType);
                    }
                    else
                    {
                        BidUserDetails myBid = tradeDetails.MyBidDetails(userDetails.user_id);
                        if (myBid == null)
                        {
                            myBid = new BidUserDetails(userDetails.user_id, userDetails.profile_picture);
                        }
                        args.Initialize(tradeDetails, myBid, tradeDetails.TradeType);
                    }
                }
                else
                {
                    UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("Information").ToUpper(), LocalizationManager.Instance.GetText("NocardstocreateTrade"), AlertType.OneButton,
                                                                   new List<string>() { LocalizationManager.Instance.GetText("Ok").ToUpper() }, null);
                }
            }
        }
    }

    /// <summary>
    /// No controller data is supplied to cells; null is returned every time.
    /// </summary>
    public Hashtable OnGetControllerData()
    {
        return null;
    }

    /// <summary>
    /// With null every bid row is shown; otherwise only the row whose object matches cellObj stays
    /// active.
    /// </summary>
    void ShowOfferCell(GameObject cellObj)
    {
        int childNoInScroll = offersScrollContent.childCount;
        for (int i = childNoInScroll - 1; i >= 0; --i)
        {
            if (offersScrollContent.GetChild(i).gameObject == cellObj || cellObj == null)
            {
                offersScrollContent.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                offersScrollContent.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets the grid's final size: the panel size with no offers, else the with-offer size, using
    /// the larger reference when the trade has a message.
    /// </summary>
    void SetTradingCardsScrollViewSize(bool enableOfferPanel)
    {
        if (!enableOfferPanel)
        {
            tradeCellsScrollRef.sizeDelta = panelTrans.sizeDelta;
        }
        else if (isTradeMsgAvailble)
        {
            tradeCellsScrollRef.sizeDelta = tradeCellsWithOfferWithMsg.sizeDelta;
        }
        else
        {
            tradeCellsScrollRef.sizeDelta = tradeCellsWithOffer.sizeDelta;
        }
    }

    /// <summary>
    /// Slides the trade message to the header cell's reference Y over 0.2 seconds; with no message
    /// nothing moves.
    /// </summary>
    void FadeOutTradeMessage()
    {
        if (isTradeMsgAvailble)
        {
            tradeCell.tradeMessageTrans.DOAnchorPosY(tradeCell.tradeCellwithMsgRef.anchoredPosition.y, 0.2f);
        }
    }

    /// <summary>
    /// Only a trade with a message resizes the panel; otherwise the panel keeps its current size.
    /// </summary>
    void SetPanelSizeAndPosition()
    {
        if (isTradeMsgAvailble)
        {
            panelTrans.sizeDelta = tradecCellWithMsg.sizeDelta;
        }
    }

    /// <summary>
    /// Places the loading bar over where the header panel will sit. With a message it takes that
    /// rect's size and Y; without one it takes the without-message Y and the without-offer size.
    /// </summary>
    void SetLoadingBarPositionAndSize()
    {
        Vector2 loadingPosition = loadingImageTrans.anchoredPosition;
        if (isTradeMsgAvailble)
        {
            loadingImageTrans.sizeDelta = tradecCellWithMsg.sizeDelta;
            loadingImageTrans.anchoredPosition = new Vector2(loadingPosition.x, tradecCellWithMsg.anchoredPosition.y);
        }
        else
        {
            loadingImageTrans.anchoredPosition = new Vector2(loadingPosition.x, tradeCellWithoutMsg.anchoredPosition.y);
            loadingImageTrans.sizeDelta = tradeCellsWithoutOffer.sizeDelta;
        }
    }

}

/*
 * Shows one trade as a table cell: trade type, card count, owner details, card thumbnail, timers,
 * a bid-state label and the action buttons, all taken from a TradeResponse. Load stores the model
 * and flags derived from it, cancels any countdown left from the cell's last use, and calls
 * SetView. SetView first hides everything with Reset, then runs the featured styling, basic info,
 * bottom panel, right-panel buttons, tick mark and state label in that order, so later steps can
 * override earlier ones. The cell type chosen by the caller decides which bottom and right panels
 * apply, and whether a repeating once-per-second CountDown rewrites the timer texts. The delete
 * actions ask for confirmation, call the API to reject the trade or delete the user's bid, and
 * then return to the previous screen on the main thread and log an analytics event.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using P31RestKit;
using UnityEngine.SceneManagement;
using System.IO;

/// <summary>
/// Derives from TableViewCell, which supplies the base Awake, the owning tableView and the
/// iSelectCell delegate used below.
/// </summary>
public class TradeCell : TableViewCell
{
    [Header("BasicInfo")]
    public Image tickMark;
    public Image playerImage;
    public Text tradeText;
    public Text tradeTypeText;
    public Text noOfCards;
    public Text noOfCardsText;
    public Image userImage;
    public Text userName;
    public Text cardsCount;
    public Text level;
    public Text bidTimerLeft;
    public Text timerLeft;
    public Text noOfBids;
    public Text bidsText;
    public Text bigState;
    public Text tradeMessage;
    public Image playerInfoBg;
    public GameObject tradeCountText;
    public Color myTradeColor;
    public Color otherTradesColor;

    [Header("Trade Background Panels")]
    public GameObject regSidePanel;
    public GameObject regUserBG;
    public GameObject regTopBG;
    public GameObject featuredUserBG;
    public GameObject featuredSidePanel;
    public GameObject featuredBottomBG;
    public GameObject featuredTopBG;
    public GameObject needObject;
    public GameObject gotObject;
    public GameObject tradeMessageObject;

    [Header("State Panel")]
    public Image bidStatePanel;
    public GameObject timerOnlyPanel;
    public GameObject bidsTimerPanel;
    public GameObject bidStatePanelObject;
    public Animator animator;
    public Animator buttonAnimator;

    [Header("Buttons")]
    public GameObject deleteTrade;
    public Button searchButton;
    public Button cancelButton;
    public Button arrowButton;
    public Button shareButton;

    [Header("Featured Button")]
    public Button featuredSearchButton;
    public Button featuredCancelButton;
    public Button featuredArrowButton;
    public Button featuredShareButton;

    [Header("Featured Button")]
    public Button normalSearchButton;
    public Button normalCancelButton;
    public Button normalArrowButton;
    public Button normalShareButton;


    [Header("BidStateColors")]
    public Color successbidStateColor;
    public Color nobidStateColor;
    public Color withbidStateColor;
    public Color pendingbidStateColor;
    public Color failedbidStateColor;
    public Color expiredbidStateColor;

    [Header("BidStateTextColors")]
    public Color successTextColor;
    public Color pendingTextColor;
    public Color failedTextColor;
    public Color expiredTextColor;
    public Color noBidTextColor;
    public Color awaitingTextColor;

    [Header("glow")]
    public GameObject glowObject;

    [Header ("shine")]
    public GameObject shineObject;

    [Header("TradeMessage")]
    public RectTransform tradeMessageTrans;
    public RectTransform tradeCellwithMsgRef;

    /// <summary>
    /// Holds the trade this cell currently shows. It is replaced on each Load when the table reuses
    /// the cell.
    /// </summary>
    [SerializeField]
    public TradeResponse _tradeModel;

    /// <summary>
    /// The row index passed to Load. Only Load sets it.
    /// </summary>
    public int index { get; private set; }
    public TradeResponse tradeModel
    {
        get
        {
            return _tradeModel;
        }
        private set
        {
            _tradeModel = value;
        }
    }

    /// <summary>
    /// These flags are derived once per Load and read by every SetView step. isMyTrade is true when
    /// the trade belongs to the signed-in user, and isFeatured picks the featured or regular look.
    /// </summary>
    bool isMyTrade;
    bool isFeatured;

    /// <summary>
    /// Copied from the model's placed_bid, meaning the signed-in user has a bid on this trade. It
    /// changes the sticker, right-panel buttons, tick mark and delete behaviour.
    /// </summary>
    bool isMyBidAvailable;

    /// <summary>
    /// Text colours for the trade type and card-count labels. SetFeaturedUI picks the first for
    /// regular trades and the second for featured ones.
    /// </summary>
    UnityEngine.Color32 non_FeaturedColor = new UnityEngine.Color32(247, 232, 149, 255);
    UnityEngine.Color32 featuredColor = new UnityEngine.Color32(22, 28, 47, 255);

    public enum ETradeSubTabType
    {
        All,
        Got,
        Need,
        Available
    }

    /// <summary>
    /// Selects the layout. All and Featured share the summary bottom and right panels. Alerts runs
    /// the live countdown and the flip animation. Details shows the per-state action buttons and
    /// allows deletion.
    /// </summary>
    public enum ETradeCellType
    {
        All,
        Featured,
        Alerts,
        Details
    }
    ETradeCellType tradeCellType;

    /// <summary>
    /// Cached in Awake and refilled in Load if missing. Its user_id decides ownership and finds the
    /// user's own bid.
    /// </summary>
    UserDetailsResponseModel userDetails;
    GameManager gameManager;

    /// <summary>
    /// Remaining time split into parts for CountDown. For example, 3725 seconds gives hours 1,
    /// minutes 2 and seconds 5.
    /// </summary>
    int seconds;
    int minutes;
    int hours;

    /// <summary>
    /// Caches the game manager and the latest user details. Load repeats both lookups when they are
    /// still null, so it does not rely on Awake having run first.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        gameManager = GameManager.getInstance();
        userDetails = gameManager.dataHandler.GetLatestUserDetails();
    }

    /// <summary>
    /// Entry point each time the table binds this cell to a trade. The default cell type is
    /// Details.
    /// </summary>
    public void Load(TradeResponse item, int index, ISelectCell selectDelegate, ETradeCellType tradeCellType = ETradeCellType.Details)
    {
        if (gameManager == null)
        {
            gameManager = GameManager.getInstance();
        }
        if (userDetails == null)
        {
            userDetails = gameManager.dataHandler.GetLatestUserDetails();
        }
        // The fields must be set before SetView, because every view step reads them rather than
        // the parameters.
        tradeModel = item;
        this.index = index;
        isFeatured = tradeModel.is_featured;
        this.tradeCellType = tradeCellType;
        // Ownership is decided by comparing the trade's user with the signed-in user's id.
        isMyTrade = tradeModel.IsMyTrade(userDetails.user_id);
        isMyBidAvailable = tradeModel.placed_bid;
        iSelectCell = selectDelegate;

        // Unity's overloaded equality treats a destroyed component as null, so a cell destroyed
        // meanwhile stops here before touching its UI.
        if (this == null)
        {
            return;
        }
        // A reused cell may still have the previous trade's countdown running. Without this, two
        // timers could write into the same texts and close the wrong trade.
        if (IsInvoking("CountDown"))
        {
            CancelInvoke("CountDown");
        }
        SetView();
    }

    #region View
    /// <summary>
    /// The order matters: Reset hides everything, SetFeaturedUI picks which button set the later
    /// steps use, and GetStateString runs last because it returns empty unless the bottom panel
    /// step activated the state panel.
    /// </summary>
    void SetView ()
    {
        Reset();
        SetFeaturedUI(isFeatured);
        SetBasicView();
        SetBottomPanelView();
        SetRightPanel();
        SetTickMark();
        bigState.text = GetStateString();
    }

    /// <summary>
    /// Fills the text fields, starts the profile-picture and card-thumbnail loads, and sets the
    /// sticker.
    /// </summary>
    void SetBasicView()
    {
        tradeTypeText.text = LocalizationManager.Instance.GetText(tradeModel.TradeType.ToString()).ToUpper();
        // The "00" format pads to two digits, so 5 offered cards shows "05 " and 12 shows "12 ".
        noOfCards.text = tradeModel.offered_cards_count.ToString("00") + " ";
        // Uses the plural label for counts above 1. A count of 0 or 1 uses the singular "Card".
        if(tradeModel.offered_cards_count > 1)
            noOfCardsText.text = LocalizationManager.Instance.GetText("Cards").ToUpper();
        else
            noOfCardsText.text = LocalizationManager.Instance.GetText("Card").ToUpper();

        // user details
        if (!string.IsNullOrEmpty(tradeModel.TradeUser.nick_name))
        {
            userName.text = tradeModel.TradeUser.nick_name.ToUpper();
        }
        
        string userImageName = tradeModel.TradeUser.profile_picture;
        string profilePicture = SpriteReturn.Instance.getOnlyProfilePicFileName(userImageName);
        // The sprite arrives in a callback. The null check avoids writing to an image that Unity
        // has destroyed by then.
        GameManager.getInstance().GetProfilePic(userImageName, isMyTrade, delegate (Sprite sprite)
        {
            if (userImage != null)
            {
                userImage.sprite = sprite;
            }
        });

        cardsCount.text = tradeModel.TradeUser.cards_count.ToString();
        // end user details

        if (tradeModel.TradeUser.scores == null || tradeModel.TradeUser.scores.level == 0)
        {
            level.text = LocalizationManager.Instance.GetText("Level") + " 1";
        }
        else
        {
            level.text = string.Format(LocalizationManager.Instance.GetText("Level") + " {0}", tradeModel.TradeUser.scores.level);
        }
        // The "Bid" label is singular only for exactly 1. Zero and larger counts read "Bids".
        noOfBids.text = tradeModel.bids_count.ToString();
        if (bidsText != null)
        {
            if (tradeModel.bids_count == 1)
            {
                bidsText.text = LocalizationManager.Instance.GetText("Bid").ToUpper();
            }
            else
            {
                bidsText.text = LocalizationManager.Instance.GetText("Bids").ToUpper();
            }
        }

        // The file name of the thumbnail URL serves as the cache file name and is compared with
        // the current sprite's name to skip reassigning the same image.
        string url = tradeModel.thumb_image_url;
        string fileName = System.IO.Path.GetFileName(url);
        // Inside an active table view, the cell shows the table's placeholder with a shining
        // animation until the table's downloader returns the card image.
        if (tableView != null)
        {
            if (tableView.gameObject.activeSelf)
            {
                // The placeholder is set before the download starts, so a reused cell never shows
                // the previous trade's card while loading.
                playerImage.sprite = tableView.placeHolder;
                shineObject.SetActive(true);
                animator.SetTrigger("Shining");
                tableView.DownLoadSprite(url, Application.temporaryCachePath + "/Cards", fileName, delegate (Sprite sprite)
                {
                    // The URL is compared again because the cell may have been reloaded with
                    // another trade before this download finished. A late sprite from the old
                    // trade is then dropped and the shine stays on.
                    if (playerImage != null && sprite != null && url == tradeModel.thumb_image_url)
                    {
                        if (!fileName.Equals(playerImage.sprite.name))
                        {
                            playerImage.sprite = sprite;
                            shineObject.SetActive(false);
                        }
                    }
                });
            }
        }
        else
        {
            // Without a table view, the file is downloaded through the game manager at high
            // priority. There is no placeholder or reuse check on this path.
            gameManager.DownloadFile(url, Application.temporaryCachePath, fileName, QueuePriority.High, null, delegate (Sprite sprite)
            {
                if (playerImage != null && sprite != null)
                {
                    if (!fileName.Equals(playerImage.sprite.name))
                    {
                        playerImage.sprite = sprite;
                        shineObject.SetActive(false);
                    }
                }
            });
        }
    
        // The info background colour tells the user's own trades apart from other users' trades.
        playerInfoBg.color = isMyTrade ? myTradeColor : otherTradesColor;
        // Both timer texts start from the model's TimeLeft. CountDown overwrites them once it
        // runs.
        bidTimerLeft.text = timerLeft.text = tradeModel.TimeLeft.ToString();
        tradeMessage.text = tradeModel.trade_message;
        SetEnableStickerIcon();
    }

    /// <summary>
    /// On All and Featured the got/need sticker is always shown. On Details it is shown only for
    /// another user's trade on which this user has no bid. Alerts cells keep both stickers hidden
    /// after Reset.
    /// </summary>
    void SetEnableStickerIcon()
    {
        if (tradeCellType == ETradeCellType.All || (tradeCellType == ETradeCellType.Featured))
        {
            SetStickerIcon();
        }
        else if (tradeCellType == ETradeCellType.Details)
        {
            if (!isMyTrade && !isMyBidAvailable)
                SetStickerIcon();
        }
    }

    /// <summary>
    /// A card_status of 2 shows the need sticker. Any other value shows the got sticker.
    /// </summary>
    void SetStickerIcon()
    {
        if (tradeModel.card_status == 2)
        {
            needObject.SetActive(true);
            gotObject.SetActive(false);
        }
        else
        {
            gotObject.SetActive(true);
            needObject.SetActive(false);
        }
    }

    /// <summary>
    /// Chooses the bottom panel by cell type, colours the state panel, and starts the countdown
    /// when a timer is on screen.
    /// </summary>
    void SetBottomPanelView()
    {
        if (tradeCellType == ETradeCellType.All || (tradeCellType == ETradeCellType.Featured))
        {
            SetSummeryScreenBottomPanelView();
        }
        else if (tradeCellType == ETradeCellType.Details)
        {
            tradeMessageObject.SetActive(tradeModel.IsTradeMsgAvailble());
            SetDetailsScreenBottomPanel();
        }
        else
        {
            SetAlertsScreenBottomPanel();
        }
        SetBidStatePanelColor();
        // Alerts cells count down live unless the trade is already successful or closed.
        if ((tradeModel.TradeState != ETradeState.successful) && (tradeModel.TradeState != ETradeState.Closed)
            && tradeCellType == ETradeCellType.Alerts)
        {
            // Under 900 seconds left, an Alerts cell marks the model closed and returns without
            // starting a timer.
            if(tradeModel.RemainingTime < 900)
            {
                tradeModel.SetTradeState("closed");
                return;
            }
            // Example: 3725 seconds gives hours 1 and remainder 125, which gives minutes 2 and
            // seconds 5. The direct CountDown call shows a value at once instead of waiting for
            // the first repeat, and its decrement makes that first text 01:02:04.
            int initialTimer = tradeModel.RemainingTime;
            hours = initialTimer / 3600;
            int remainder = initialTimer % 3600;
    
            minutes = remainder / 60;
            seconds = remainder % 60;
            InvokeRepeating("CountDown", 0.0f, 1.0f);
            CountDown();
        }
        else
        {
            // Other cell types start the countdown only when a timer panel is showing and the
            // state panel is not. Cells that show a state label never tick.
            if ((timerOnlyPanel.activeSelf || bidsTimerPanel.activeSelf)&&
                !bidStatePanelObject.activeSelf)
            {
                int initialTimer = tradeModel.RemainingTime;
                hours = initialTimer / 3600;
                int remainder = initialTimer % 3600;

                minutes = remainder / 60;
                seconds = remainder % 60;
                InvokeRepeating("CountDown", 0.0f, 1.0f);
                CountDown();
            }
        }
    }

    /// <summary>
    /// With less than 900 seconds left, summary cells show the state panel instead of a timer.
    /// Otherwise they show the timer panel that fits the bid count.
    /// </summary>
    void SetSummeryScreenBottomPanelView()
    {
        if(tradeModel.RemainingTime <900)
        {
            bidStatePanelObject.gameObject.SetActive(true);
            return;
        }
        SetTimersPanel();
    }
    
    /// <summary>
    /// On the details screen the state panel is the default. Only one case shows timers instead:
    /// another user's money trade in pending or waiting state on which this user has no bid.
    /// </summary>
    void SetDetailsScreenBottomPanel()
    {
        ETradeState myState = tradeModel.TradeState;
        // Pending and waiting are the only states in which the timers can replace the state panel
        // below.
        bool isMyTradeSubtate = ( (myState == ETradeState.pending) || ( myState == ETradeState.waiting));
        // Other User Money Trade Details Screen
        if(tradeModel.TradeType == ETradeType.MoneyTrade)
        {
            // All three conditions must hold. If the user owns the trade or has a bid, the trade
            // falls through to the state panel.
            if (!isMyBidAvailable && isMyTradeSubtate &&!isMyTrade)
            {
                bidStatePanelObject.SetActive(false);
                SetTimersPanel();
                return;
            }
        }

        // Both timer panels are hidden here, so the countdown check in SetBottomPanelView does not
        // start a timer for this layout.
        bidStatePanelObject.SetActive(true);
        bidsTimerPanel.SetActive(false);
        timerOnlyPanel.SetActive(false);
    }

    /// <summary>
    /// Alerts cells activate both the state panel and a timer panel. SetBidPanelFlipAnimation later
    /// switches between them.
    /// </summary>
    void SetAlertsScreenBottomPanel()
    {
        bidStatePanelObject.SetActive(true);
        SetTimersPanel();
    }

    /// <summary>
    /// A trade with at least one bid shows the timer panel that also holds the bid count. With zero
    /// bids only the plain timer shows.
    /// </summary>
    void SetTimersPanel()
    {
        if (tradeModel.bids_count > 0)
        {
            bidsTimerPanel.SetActive(true);
            timerOnlyPanel.SetActive(false);
        }
        else
        {
            bidsTimerPanel.SetActive(false);
            timerOnlyPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Sets a base colour for the state panel. GetStateString runs after this in SetView and
    /// overrides it for the pending and waiting cases.
    /// </summary>
    void SetBidStatePanelColor()
    {
        ETradeState state = tradeModel.TradeState;
        UserDetailsResponseModel userDetails = GameManager.getInstance().dataHandler.GetLatestUserDetails();
        // When the user has a bid on this trade, the colour follows that bid's own state, which is
        // computed from the remaining time, instead of the trade's state.
        BidUserDetails myBidDetails = tradeModel.MyBidDetails(userDetails.user_id);
        if (myBidDetails != null)
        {
            state = myBidDetails.TradeState(tradeModel.RemainingTime);
        }
        
        
        if (state == ETradeState.successful)
        {
            bidStatePanel.color = successbidStateColor;
        }
        else if (state == ETradeState.Rejected)
        {
            bidStatePanel.color = failedbidStateColor;
        }
        else if (state == ETradeState.Closed)
        {
            bidStatePanel.color = expiredbidStateColor;
        }
        else
        {
            bidStatePanel.color = pendingbidStateColor;
        }
    }
    #endregion

    /// <summary>
    /// For the user's own trade, shows share if the trade succeeded and cancel otherwise. For
    /// another user's trade, the state-based buttons from SetBidUserTradeDetailsRightPanel are set
    /// first and then adjusted for whether this user has a bid.
    /// </summary>
    void SetTradeDetailsScreenRightPanel()
    {
        if (isMyTrade)
        {
            SetTradeUserTradeDetailsRightPanel();
        }
        else
        {
            SetBidUserTradeDetailsRightPanel();
            if (tradeCellType != ETradeCellType.Details)
            {
                arrowButton.gameObject.SetActive(true);
                return;
            }

            if ((tradeModel.TradeState != ETradeState.Closed) ||
                (tradeModel.TradeState != ETradeState.successful))
            {
                // With a bid, any state other than closed or rejected shows cancel, and successful
                // swaps cancel for share. Closed or rejected shows the arrow.
                if (isMyBidAvailable)
                {
                    if ((tradeModel.TradeState != ETradeState.Closed) && 
                        (tradeModel.TradeState != ETradeState.Rejected))
                    {
                        cancelButton.gameObject.SetActive(true);

                        if (tradeModel.TradeState == ETradeState.successful)
                        {
                            shareButton.gameObject.SetActive(true);
                            cancelButton.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        arrowButton.gameObject.SetActive(true);
                    }
                }
                else if(tradeModel.TradeState == ETradeState.Rejected)
                {
                    // Without a bid, rejected, successful and closed each keep or adjust one
                    // button. Every other state, such as waiting, falls to the final branch.
                    arrowButton.gameObject.SetActive(true);
                }
                else if (tradeModel.TradeState == ETradeState.successful)
                {
                    shareButton.gameObject.SetActive(true);
                }
                else if(tradeModel.TradeState == ETradeState.Closed)
                {
                    arrowButton.gameObject.SetActive(false);
                }
                else
                {
                    // This branch hides the cancel button that the waiting case turned on and
                    // shows the arrow with its glow. For example, a waiting trade without a bid
                    // ends with the arrow and glow only.
                    arrowButton.gameObject.SetActive(true);
                    cancelButton.gameObject.SetActive(false);
                    glowObject.SetActive(true);
                }
            }
            else
            {
                if (tradeModel.TradeState == ETradeState.successful)
                {
                    shareButton.gameObject.SetActive(true);
                }

                else if (tradeModel.TradeState == ETradeState.Closed)
                {
                    arrowButton.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// The trade owner sees share once the trade has succeeded. In every other state the owner sees
    /// cancel.
    /// </summary>
    void SetTradeUserTradeDetailsRightPanel()
    {
        if (tradeModel.TradeState == ETradeState.successful)
        {
            shareButton.gameObject.SetActive(true);
        }
        else
        {
            cancelButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// States not listed here, such as Accpeted and Acknowledge, leave every button hidden as Reset
    /// left it.
    /// </summary>
    void SetBidUserTradeDetailsRightPanel()
    {
        switch (tradeModel.TradeState)
        {
            case ETradeState.pending:
                arrowButton.gameObject.SetActive(true);
                glowObject.SetActive(true);
                break;
            case ETradeState.waiting:
                cancelButton.gameObject.SetActive(true);
                break;
            case ETradeState.successful:
                shareButton.gameObject.SetActive(true);
                break;
            case ETradeState.Rejected:
                arrowButton.gameObject.SetActive(true);
                glowObject.SetActive(true);
                break;
            case ETradeState.Closed:
                cancelButton.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Only Details uses the state-dependent buttons. The All, Featured and Alerts layouts all use
    /// the summary rule.
    /// </summary>
    void SetRightPanel()
    {
        if (tradeCellType == ETradeCellType.Details)
        {
            SetTradeDetailsScreenRightPanel();
        }
        else
        {
            SetTradeSummeryScreenRightPanel();
        }
    }

    /// <summary>
    /// In summary layouts, the owner gets the search button and any other user gets the arrow.
    /// </summary>
    void SetTradeSummeryScreenRightPanel()
    {
        if (isMyTrade)
        {
            searchButton.gameObject.SetActive(true);
        }
        else
        {
            arrowButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Runs after SetRightPanel, so its closed-trade branch can hide buttons that the right panel
    /// turned on.
    /// </summary>
    void SetTickMark()
    {
        if ((!isMyTrade) && (isMyBidAvailable))
        {
            if ((tradeModel.TradeState != ETradeState.Closed) ||
                (tradeCellType != ETradeCellType.Details) ||
                (tradeModel.TradeState != ETradeState.successful))
            {
                tickMark.gameObject.SetActive(true);
            }
        }
        // A closed trade on the details screen ends with no tick mark and no arrow, cancel or
        // share button, whatever the earlier steps chose.
        if ((tradeModel.TradeState == ETradeState.Closed) 
            && (tradeCellType == ETradeCellType.Details)&&
            (tradeModel.TradeState != ETradeState.Rejected))
        {
            tickMark.gameObject.SetActive(false);
            arrowButton.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(false);
            shareButton.gameObject.SetActive(false);
        }
        
    }

    /// <summary>
    /// Only Alerts cells flip. A true value shows the state panel, and false shows the timer panel
    /// that fits the bid count. Closed or successful trades only have their panel scales restored.
    /// </summary>
    public void SetBidPanelFlipAnimation(bool value)
    {
        if (tradeCellType == ETradeCellType.Alerts)
        {
            if ((tradeModel.TradeState != ETradeState.Closed) &&
                (tradeModel.TradeState != ETradeState.successful))
            {
                // The flip shrinks one side to zero height and grows the other back to full scale
                // over half a second.
                float duration = 0.5f;
                Vector3 ScaleOne = Vector3.one;
                Vector3 scaleZero = Vector3.one;
                scaleZero.y = 0.0f;
                // The panels are switched on and off at once while the scale tweens start, so the
                // outgoing panel disappears without animating.
                if (value)
                {
                    timerOnlyPanel.transform.DOScale(scaleZero, duration);
                    bidsTimerPanel.transform.DOScale(scaleZero, duration);
                    bidStatePanelObject.transform.DOScale(ScaleOne, duration);
                    bidsTimerPanel.SetActive(false);
                    timerOnlyPanel.SetActive(false);
                    bidStatePanelObject.SetActive(true);
                }
                else
                {
                    // The state panel's scale is tweened to zero here, so the next true call grows
                    // it back from flat.
                    timerOnlyPanel.transform.DOScale(ScaleOne, duration);
                    bidsTimerPanel.transform.DOScale(ScaleOne, duration);
                    bidStatePanelObject.transform.DOScale(scaleZero, duration);
                    bidStatePanelObject.SetActive(false);
                    // A bid count of 0 or below picks the plain timer panel. Otherwise the panel
                    // with the bid count is shown.
                    if (tradeModel.bids_count <= 0)
                    {
                        bidsTimerPanel.SetActive(false);
                        timerOnlyPanel.SetActive(true);
                    }
                    else
                    {
                        bidsTimerPanel.SetActive(true);
                        timerOnlyPanel.SetActive(false);
                    }
                }
            }
            else
            {
                // Closed or successful trades don't flip, so any partial scale left by an earlier
                // flip is set back to full size.
                bidsTimerPanel.transform.localScale = Vector3.one;
                bidStatePanel.transform.localScale = Vector3.one;
                timerOnlyPanel.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// The delegate may refuse the selection, and nothing happens in that case.
    /// </summary>
    public void OnSelectCell()
    {
        if ( iSelectCell != null && iSelectCell.CanSelectCell(this) )
        {
            iSelectCell.OnSelectCell(this, true);
        }
    }

    #region Actions
    
    /// <summary>
    /// Plays the tap sound, then runs the same confirmation and delete flow that DeleteTrade uses.
    /// </summary>
    public void OnCancelAction()
    {        
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        DeleteTrade();
    }

    /// <summary>
    /// Only plays the tap sound. Nothing else in this class responds to the arrow.
    /// </summary>
    public void OnArrowAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
    }

    /// <summary>
    /// Called every second by InvokeRepeating from SetBottomPanelView. It decrements the time parts
    /// and, near the end, closes the trade and stops itself.
    /// </summary>
    public void CountDown()
    {
        // Minutes and hours are borrowed only when seconds drop below zero. For example, 1:00:00
        // becomes 0:59:59, and 0:02:00 becomes 0:01:59.
        if (--seconds < 0)
        {
            if (minutes > 0)
            {
                minutes--;
                seconds = 59;
            }
            else if (hours > 0)
            {
                hours -= 1; minutes = 59; seconds = 59;
            }
            // The closing check runs only on a minute rollover. For example, 0:16:00 becomes
            // 0:15:59, which meets the 15-minute limit, so the cell stops the timer, marks the
            // model closed and shows the state panel with its new label.
            if ((hours <= 0)&& minutes <= 15)
            {
                CancelInvoke("CountDown");
                tradeModel.SetTradeState("closed");
                bidStatePanelObject.SetActive(true);
                bidsTimerPanel.SetActive(false);
                timerOnlyPanel.SetActive(false);
                bigState.text = GetStateString();
                return;
            }
        }
        // Each part is padded to two digits, as in 01:02:04.
        timerLeft.text = bidTimerLeft.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
    }

    #endregion

    /// <summary>
    /// Hides every element that the view steps may turn on, and restores full scale after any flip
    /// animation. A reused cell then starts from a blank state, and each step only needs to enable
    /// what applies.
    /// </summary>
    void Reset()
    {
        #region ButtonActions
        shareButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        searchButton.gameObject.SetActive(false);
        arrowButton.gameObject.SetActive(false);
        tickMark.gameObject.SetActive(false);
        deleteTrade.SetActive(false);
        bidStatePanelObject.SetActive(false);

        timerOnlyPanel.gameObject.SetActive(false);
        bidsTimerPanel.SetActive(false);
        bidsTimerPanel.transform.localScale = Vector3.one;
        bidStatePanel.transform.localScale = Vector3.one;
        timerOnlyPanel.transform.localScale = Vector3.one;

        needObject.SetActive(false);
        gotObject.SetActive(false);
        tradeMessageObject.SetActive(false);

        #endregion
    }

    /// <summary>
    /// Points the working button fields at the featured or the normal set. All later calls through
    /// arrowButton, cancelButton, shareButton and searchButton act on the set chosen here. The
    /// method also switches the background panels and label colours.
    /// </summary>
    void SetFeaturedUI(bool isFeatured)
    {
        if (isFeatured)
        {
            arrowButton = featuredArrowButton;
            cancelButton = featuredCancelButton;
            shareButton = featuredShareButton;
            searchButton = featuredSearchButton;
            tradeText.color = featuredColor;
            tradeTypeText.color = featuredColor;
            noOfCards.color = featuredColor;
            noOfCardsText.color = featuredColor;
            featuredTopBG.SetActive(true);
            featuredBottomBG.SetActive(true);
            featuredSidePanel.SetActive(true);
            featuredUserBG.SetActive(true);
            regSidePanel.SetActive(false);
            regUserBG.SetActive(false);
            regTopBG.SetActive(false);
        }
        else
        {
            arrowButton = normalArrowButton;
            cancelButton = normalCancelButton;
            shareButton = normalShareButton;
            searchButton = normalSearchButton;
            tradeText.color = non_FeaturedColor;
            tradeTypeText.color = non_FeaturedColor;
            noOfCards.color = non_FeaturedColor;
            noOfCardsText.color = non_FeaturedColor;
            featuredTopBG.SetActive(false);
            featuredBottomBG.SetActive(false);
            featuredSidePanel.SetActive(false);
            featuredUserBG.SetActive(false);
            regSidePanel.SetActive(true);
            regUserBG.SetActive(true);
            regTopBG.SetActive(true);
        }
    }

    /// <summary>
    /// Builds the localized state label and, as a side effect, sets its colour and sometimes the
    /// state panel colour.
    /// </summary>
    string GetStateString()
    {
        // The label stays empty whenever the state panel is hidden, so layouts that show timers
        // have no state text.
        if (!bidStatePanelObject.activeSelf)
        {
            return string.Empty;
        }

        // As in SetBidStatePanelColor, the user's own bid state, when present, takes precedence
        // over the trade state.
        ETradeState finalTradeState = tradeModel.TradeState;
        BidUserDetails myBidDetails = tradeModel.MyBidDetails(userDetails.user_id);
        if (myBidDetails != null)
        {
            finalTradeState = myBidDetails.TradeState(tradeModel.RemainingTime);
        }
        
        string stateString = string.Empty;
        // The owner and other users share most labels. They differ for Accpeted, which reads
        // closed to the owner and success to others, and for pending, which reads no bids to the
        // owner and awaiting response to others.
        if (isMyTrade)
        {
            switch ( finalTradeState )
            {
                case ETradeState.Accpeted:
                    stateString = LocalizationManager.Instance.GetText("closed").ToUpper();
                    bigState.color = expiredTextColor;
                   break;
                // Money trades use the plural "no bids" text key, and other trade types use the
                // singular one.
                case ETradeState.pending:
                    if(tradeModel.TradeType == ETradeType.MoneyTrade)
                        stateString = LocalizationManager.Instance.GetText("NoBidsReceived").ToUpper();
                    else
                        stateString = LocalizationManager.Instance.GetText("NoBidReceived").ToUpper();
                    bigState.color = noBidTextColor;
                    bidStatePanel.color = nobidStateColor;
                    break;
                
                case ETradeState.Acknowledge:
                    stateString = LocalizationManager.Instance.GetText("Success").ToUpper();
                    bigState.color = successTextColor;
                    break;
                case ETradeState.Closed:
                    if (tradeModel.RemainingTime < 0)
                    {
                        stateString = LocalizationManager.Instance.GetText("Epired").ToUpper();
                        bigState.color = expiredTextColor;
                    }
                    else
                    {
                        stateString = LocalizationManager.Instance.GetText("closed").ToUpper();
                        bigState.color = expiredTextColor;
                    }
                        break;
                // With placed_bid set, the label reads pending with the trade owner's nickname.
                // Otherwise it asks for the user's response and recolours the panel.
                case ETradeState.waiting:
                    if (tradeModel.placed_bid)
                    {
                        stateString = LocalizationManager.Instance.GetText("Pendingwith").ToUpper() + " " + tradeModel.TradeUser.nick_name.ToUpper();
                        bigState.color = pendingTextColor;

                    }
                    else
                    {
                        stateString = LocalizationManager.Instance.GetText("AwaitingYourResponse").ToUpper();
                        bigState.color = awaitingTextColor;
                        bidStatePanel.color = withbidStateColor;
                    }
                    break;
                case ETradeState.Rejected:
                    stateString = LocalizationManager.Instance.GetText("TradeRejected").ToUpper();
                    bigState.color = failedTextColor;
                    break;
                case ETradeState.successful:
                    stateString = LocalizationManager.Instance.GetText("TradeSuccessfull").ToUpper();
                    bigState.color = successTextColor;
                    break;
            }
        }
        else
        {
            // Labels shown when the trade belongs to another user.
            switch (finalTradeState)
            {
                case ETradeState.Accpeted:
                    stateString = LocalizationManager.Instance.GetText("Success").ToUpper();
                    bigState.color = successTextColor;
                    break;
                case ETradeState.pending:
                    stateString = LocalizationManager.Instance.GetText("AwaitingYourResponse").ToUpper();
                    bigState.color = awaitingTextColor;
                    bidStatePanel.color = withbidStateColor;
                    break;
                
                case ETradeState.Acknowledge:
                    stateString = LocalizationManager.Instance.GetText("Success").ToUpper();
                    bigState.color = successTextColor;
                    break;
                case ETradeState.Closed:
                    if (tradeModel.RemainingTime < 0)
                    {
                        stateString = LocalizationManager.Instance.GetText("Epired").ToUpper();
                        bigState.color = expiredTextColor;
                    }
                    else
                    {
                        stateString = LocalizationManager.Instance.GetText("closed").ToUpper();
                        bigState.color = expiredTextColor;
                    }
                    break;
                case ETradeState.waiting:
                    if (tradeModel.placed_bid)
                    {
                        stateString = LocalizationManager.Instance.GetText("Pendingwith").ToUpper() + " " + tradeModel.TradeUser.nick_name.ToUpper();
                        bigState.color = pendingTextColor;

                    }
                    else
                    {
                        stateString = LocalizationManager.Instance.GetText("AwaitingYourResponse").ToUpper();
                        bigState.color = awaitingTextColor;
                        bidStatePanel.color = withbidStateColor;
                    }
                    break;
                case ETradeState.successful:
                    stateString = LocalizationManager.Instance.GetText("TradeSuccessfull").ToUpper();
                    bigState.color = successTextColor;
                    break;
                case ETradeState.Rejected:
                    stateString = LocalizationManager.Instance.GetText("TradeRejected").ToUpper();
                    bigState.color = failedTextColor;
                    break;

            }
        }
        
        return stateString;
    }
    
    #region OnClicks
    /// <summary>
    /// Cancelling is allowed only for the user's own trade shown on the details screen.
    /// </summary>
    public bool CanCancelTrade()
    {
        if (isMyTrade && tradeCellType == ETradeCellType.Details)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Acts only on the details screen. The owner is asked to delete the trade, a user with a bid
    /// is asked to delete that bid, and other users get no prompt.
    /// </summary>
    public void DeleteTrade ()
    {
        if(tradeCellType == ETradeCellType.Details)
        {
            if (isMyTrade)
            {
                // The button titles are Cancel and Delete. The alert callback's flag is true for
                // the delete choice.
                List<string> buttonTitles = new List<string>
                {
                    LocalizationManager.Instance.GetText("Cancel").ToUpper(),
                    LocalizationManager.Instance.GetText("Delete").ToUpper()
                };
                UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("DeleteTrade").ToUpper(), 
                                                                    LocalizationManager.Instance.GetText("WantToDeleteTrade"), 
                                                                    AlertType.Confirmation, 
                                                                    buttonTitles,
                                                                    delegate (bool isOkButtonPressed)
                {
                    // Only a confirmed delete calls the API, after a loading spinner is shown on
                    // the top canvas.
                    if(isOkButtonPressed) //agree delete
                    {
                        UserDetailsResponseModel userDetails = GameManager.getInstance().dataHandler.GetLatestUserDetails();
                        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
                        GameManager.getInstance().apiHandler.RejectTrade(tradeModel.TradeId, true, delegate (bool status) {

                            // The API reply is marshalled to Unity's main thread before the
                            // spinner, screen navigation and analytics run, because Unity objects
                            // must be touched from the main thread.
                            UnityMainThreadDispatcher.Instance().Enqueue(() =>
                            {
                                GameManager.getInstance().stopLoadingSpinner();
                                UIManager.Instance.BackToPreviousScreen();
                                Dictionary<string, object> parameters = new Dictionary<string, object>();
                                parameters.Add("TradeId", _tradeModel.TradeId);
                                parameters.Add("TradingType", _tradeModel.TradeType.ToString());
                                parameters.Add("BidsCount", _tradeModel.Bids.Count);
                                parameters.Add("Action", "Delete");
                                parameters.Add("InitiatorLevel", _tradeModel.TradeUser.scores.level);
                                parameters.Add("ResponderLevel", userDetails.score.level);
                                parameters.Add("isFeatured", isFeatured);
                                parameters.Add("message", _tradeModel.IsTradeMsgAvailble());
                                AnalyticsManager.FireAnalyticsEvent("RemoveMyTrade", parameters);
                            });
                        });
                    }
                });
            }
            else if (isMyBidAvailable)
            {
                // Same confirmation flow as for the owner, except that it deletes only this user's
                // bid.
                List<string> buttonTitles = new List<string>
                {
                    LocalizationManager.Instance.GetText("Cancel").ToUpper(),
                    LocalizationManager.Instance.GetText("Delete").ToUpper()
                };
                UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("deleteBid").ToUpper(),
                                                                    LocalizationManager.Instance.GetText("AreYouSuretoDeleteBid"),
                                                                    AlertType.Confirmation,
                                                                    buttonTitles,
                                                                    delegate (bool isOkButtonPressed)
                                                                    {
                                                                        if (isOkButtonPressed){ //agree delete
                                                                            UserDetailsResponseModel userDetails = GameManager.getInstance().dataHandler.GetLatestUserDetails();
                                                                            // The bid id is looked up with the signed-in user's
                                                                            // id when the user confirms, and is then passed with
                                                                            // the trade id to the delete call.
                                                                            BidUserDetails myBidDetails = tradeModel.MyBidDetails(userDetails.user_id);
                                                                            GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
                                                                            GameManager.getInstance().apiHandler.DeleteBid(tradeModel.TradeId, myBidDetails.BidId, true, delegate (bool status) {

                                                                                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                                                                                {
                                                                                    GameManager.getInstance().stopLoadingSpinner();
                                                                                    UIManager.Instance.BackToPreviousScreen();
                                                                                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                                                                                    parameters.Add("TradeId", _tradeModel.TradeId);
                                                                                    parameters.Add("TradingType", _tradeModel.TradeType.ToString());
                                                                                    parameters.Add("BidsCount", _tradeModel.Bids.Count);
                                                                                    parameters.Add("Action", "Delete");
                                                                                    parameters.Add("InitiatorLevel", _tradeModel.TradeUser.scores.level);
                                                                                    parameters.Add("ResponderLevel", userDetails.score.level);
                                                                                    parameters.Add("isFeatured", isFeatured);
                                                                                    parameters.Add("message", _tradeModel.IsTradeMsgAvailble());
                                                                                    AnalyticsManager.FireAnalyticsEvent("RemoveMyBid", parameters);
                                                                                });
                                                                            });
                                                                        }
                                                                    });
            }
        }
    }

    /// <summary>
    /// Shows the successful state at once, with success colours and label, share shown and cancel
    /// hidden, without reloading the model.
    /// </summary>
    public void ImmediateActionOnTradeAccept()
    {
        bidStatePanel.color = successbidStateColor;
        bigState.text = LocalizationManager.Instance.GetText("TradeSuccessfull").ToUpper();
        bigState.color = successTextColor;
        shareButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(false);
    }
    #endregion
}

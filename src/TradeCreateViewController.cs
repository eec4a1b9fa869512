// The game's TradeCreateViewController, written from its callers (the trade screens, the album's big card, another player's profile and the arena): the screen where a trade, a bid or an arena line-up is put together from two card tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The trade-creation screen. The left table holds the user's own cards, the ones offered; the
/// right one the cards wanted: the friend's cards in a direct trade, the needed cards in an open
/// trade, or, when bidding on another player's trade, that trade's offered cards, shown only. One
/// table shows at a time, as isLeftPanelSelected says. The central button does what its icon
/// (OpenTradeCentralAnimationHandler) shows: confirm the new picks, move to the other side, or
/// send. Sending opens the duration screen, which creates the trade, or places the bid. In the
/// arena the screen picks the three cards of a battle from the left table alone.
/// </summary>
public class TradeCreateViewController : EldalixBase
{
    const string TradeDurationPanelPath = "Prefabs/Views/TradeDurationPanel";
    const string CardsLimit = "300";
    /// <summary>
    /// An arena battle is played with exactly this many cards.
    /// </summary>
    const int ArenaCardsCount = 3;

    public TradeCardsTableView bottomCardsTableViewLeft;
    public TradeCardsTableView bottomCardsTableViewRight;
    public OpenTradeCentralAnimationHandler centralAnimationHandler;
    public Text leftCardsBadge;
    public Text rightCardsBadge;
    public Text selectTimeText;

    [NonSerialized]
    public bool isLeftPanelSelected = true;

    /// <summary>
    /// In the arena, the countdown of the stadium's card selection, which the screen shows; null
    /// elsewhere. Arena_Manger creates it when the stadium is locked.
    /// </summary>
    public Timer selectTime
    {
        get
        {
            if (!IsArena || Arena_Manger.instance == null)
                return null;
            return Arena_Manger.instance.Uimanger.cardselectionTime;
        }
    }

    ETradeType tradeType = ETradeType.Open;
    BidUserDetails friend;
    /// <summary>
    /// Another player's trade that the user bids on; null while a trade is being made.
    /// </summary>
    TradeResponse offerTrade;
    /// <summary>
    /// The trade screen's tradeDetails when the screen is that screen's create tab: the picks are
    /// its card lists.
    /// </summary>
    TradeResponse composedTrade;
    bool isInitialized;
    bool isStarted;
    /// <summary>
    /// Counts the loads, so that cards which arrive for an earlier load are dropped.
    /// </summary>
    int loadCount;

    bool IsArena
    {
        get { return GameManager.getInstance().sceneController.CurrentScene.Equals(SceneType.ArenaScene); }
    }

    #region Unity LifeCycle Methods

    protected override void Awake()
    {
        base.Awake();
        bottomCardsTableViewLeft.controller = this;
        bottomCardsTableViewRight.controller = this;
        centralAnimationHandler.tradeViewCntrll = this;
    }

    /// <summary>
    /// A screen that no caller initializes (the trade screen's create tab, the arena's card
    /// selection) starts again each time it is shown. The first time, Start does it.
    /// </summary>
    void OnEnable()
    {
        if (isStarted && !isInitialized)
            InitializeFromScene();
    }

    protected override void Start()
    {
        base.Start();
        isStarted = true;
        if (!isInitialized)
            InitializeFromScene();
    }

    protected override void Update()
    {
        base.Update();
        Timer timer = selectTime;
        if (timer != null)
            selectTimeText.text = timer.GetFormatedText();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// A new trade with the given player. Their proposed_cards start as the offered picks and their
    /// preferedCards as the wanted ones; the lists are copied, so the caller's stay as they are.
    /// </summary>
    public void Initialize(BidUserDetails friend, ETradeType tradeType)
    {
        isInitialized = true;
        LoadTrade(tradeType, friend, null, CopyOf(friend != null ? friend.proposed_cards : null), CopyOf(friend != null ? friend.preferedCards : null));
    }

    /// <summary>
    /// The user's own trade is made again from its cards, with user as the friend of a direct
    /// trade. Anyone else's trade gets a bid, starting from the cards of user's bid.
    /// </summary>
    public void Initialize(TradeResponse trade, BidUserDetails user, ETradeType tradeType)
    {
        isInitialized = true;
        string myUserId = GameManager.getInstance().dataHandler.GetLatestUserDetails().user_id;
        if (trade.IsMyTrade(myUserId))
        {
            LoadTrade(tradeType, user, null, CopyOf(trade.offered_cards), CopyOf(trade.preferred_cards));
        }
        else
        {
            LoadTrade(tradeType, user, trade, CopyOf(user != null ? user.proposed_cards : null), null);
        }
    }

    public void OnLeftPanelAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        SelectPanel(true);
    }

    /// <summary>
    /// The arena has no right side.
    /// </summary>
    public void OnRightPanelAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        if (!IsArena)
            SelectPanel(false);
    }

    /// <summary>
    /// Does what the central icon shows; the branches are those of
    /// OpenTradeCentralAnimationHandler.SetCentralIcons, in the same order. Blitz confirms the
    /// waiting picks (and does nothing on an empty side), an arrow moves to its side, and the check
    /// mark sends.
    /// </summary>
    public void OnCentralButtonAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        TradeTutorialController tutorial = TradeTutorialController.instance;
        if (tutorial != null && tutorial.IsShowingTutorial() && tutorial.CanShowTutorial(State.CardConfirm.ToString()))
        {
            tutorial.SetTutorialKey(State.CardConfirm.ToString());
            tutorial.DisableTutorial();
        }

        TradeCardsTableView left = bottomCardsTableViewLeft;
        TradeCardsTableView right = bottomCardsTableViewRight;
        if (IsArena)
        {
            // The check mark shows with a full line-up, which goes to battle. The list is copied,
            // because the battle keeps it.
            if (left.SelectedCards.Count == ArenaCardsCount)
            {
                left.ConfirmSelection();
                Arena_Manger.instance.CreateBattleScreen(new List<Card>(left.SelectedCards));
            }
            return;
        }

        if (isLeftPanelSelected && (left.SelectedCards.Count <= 0 || left.TemporaryCards.Count > 0))
        {
            left.ConfirmSelection();
            UpdateView();
        }
        else if (offerTrade == null && isLeftPanelSelected)
        {
            SelectPanel(false);
        }
        else if (!isLeftPanelSelected && left.SelectedCards.Count <= 0)
        {
            SelectPanel(true);
        }
        else if (!isLeftPanelSelected && right.TemporaryCards.Count > 0)
        {
            right.ConfirmSelection();
            UpdateView();
        }
        else
        {
            SendTrade();
        }
    }

    /// <summary>
    /// Asked by a table before a card is picked. An arena line-up holds three cards; a trade has no
    /// limit.
    /// </summary>
    public bool CanSelectCard(TradeCardsTableView table, Card card)
    {
        if (IsArena)
            return table.SelectedCards.Count < ArenaCardsCount;
        return true;
    }

    /// <summary>
    /// Told by a table after a pick or a release. Once picks wait for confirmation, the tutorial
    /// points at the central button.
    /// </summary>
    public void OnSelectionChanged(TradeCardsTableView table)
    {
        UpdateView();
        TradeTutorialController tutorial = TradeTutorialController.instance;
        if (tutorial != null && table.TemporaryCards.Count > 0 && tutorial.CanShowTutorial(State.CardConfirm.ToString()))
        {
            tutorial.ShowTutorial(State.CardConfirm, centralAnimationHandler.gameObject);
        }
    }

    /// <summary>
    /// The cells' big card gets the friend of a direct trade, as another player's profile gives it.
    /// </summary>
    public Hashtable OnGetControllerData()
    {
        Hashtable hashTable = new Hashtable();
        hashTable["directTradeUserInfo"] = tradeType == ETradeType.Direct ? friend : null;
        return hashTable;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// The arena starts with no picks. The trade screen's create tab composes an open trade in the
    /// screen's tradeDetails, whose card lists are the picks: the trade screen fills them from the
    /// scene data and clears them when the tab is left.
    /// </summary>
    void InitializeFromScene()
    {
        if (IsArena)
        {
            LoadTrade(ETradeType.Open, null, null, new List<Card>(), null);
            return;
        }

        TradeViewController tradeScreen = GetComponentInParent<TradeViewController>();
        composedTrade = tradeScreen != null ? tradeScreen.tradeDetails : null;
        if (composedTrade == null)
        {
            composedTrade = new TradeResponse();
            if (tradeScreen != null)
                tradeScreen.tradeDetails = composedTrade;
        }
        if (composedTrade.offered_cards == null)
            composedTrade.offered_cards = new List<Card>();
        if (composedTrade.preferred_cards == null)
            composedTrade.preferred_cards = new List<Card>();
        composedTrade.TradeType = ETradeType.Open;
        LoadTrade(ETradeType.Open, null, null, composedTrade.offered_cards, composedTrade.preferred_cards);
    }

    /// <summary>
    /// Starts on the left side with the given picks, then loads both tables: the user's cards on
    /// the left; on the right the trade's offered cards for a bid, the friend's cards for a direct
    /// trade, or the needed cards for an open one.
    /// </summary>
    void LoadTrade(ETradeType tradeType, BidUserDetails friend, TradeResponse offerTrade, List<Card> offeredCards, List<Card> wantedCards)
    {
        this.tradeType = tradeType;
        this.friend = friend;
        this.offerTrade = offerTrade;
        centralAnimationHandler.SetOfferTrade(offerTrade);
        isLeftPanelSelected = true;
        bottomCardsTableViewLeft.Reset(offeredCards, false);
        bottomCardsTableViewRight.Reset(wantedCards, offerTrade != null);
        UpdateView();

        int load = ++loadCount;
        API.APIHandler apiHandler = GameManager.getInstance().apiHandler;
        apiHandler.GetAllUserCards(new FilterBody(), true, "0", CardsLimit, (isSuccess, cards) =>
        {
            OnCardsLoaded(load, bottomCardsTableViewLeft, cards, true);
        });

        if (IsArena)
            return;
        if (offerTrade != null)
        {
            bottomCardsTableViewRight.SetCards(offerTrade.offered_cards);
        }
        else if (tradeType == ETradeType.Direct)
        {
            string friendId = friend == null ? null : (friend.user_info != null ? friend.user_info.user_id : friend.user_id);
            if (string.IsNullOrEmpty(friendId))
            {
                bottomCardsTableViewRight.SetCards(null);
                return;
            }
            apiHandler.GetFriendAllCards(true, new FilterBody(), friendId, "0", CardsLimit, (isSuccess, cards) =>
            {
                OnCardsLoaded(load, bottomCardsTableViewRight, cards, true);
            });
        }
        else
        {
            int level = GameManager.getInstance().dataHandler.GetLatestUserDetails().score.level;
            apiHandler.GetNeedCards(true, "0", CardsLimit, apiHandler.GetFilterBody(level), (isSuccess, cards) =>
            {
                OnCardsLoaded(load, bottomCardsTableViewRight, cards, false);
            });
        }
    }

    /// <summary>
    /// Owned cards (the user's, the friend's) are grouped as the album groups them: one entry per
    /// cmId, with its copies in sameCards. A failed load shows no cards.
    /// </summary>
    void OnCardsLoaded(int load, TradeCardsTableView table, List<Card> cards, bool ownedCards)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            if (this == null || load != loadCount)
                return;
            if (cards == null)
                cards = new List<Card>();
            if (ownedCards)
                cards = GroupCopies(cards);
            table.SetCards(cards);
            if (table == bottomCardsTableViewLeft)
                ShowCardSelectTutorial();
        });
    }

    static List<Card> GroupCopies(List<Card> cards)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].haveIt = true;
            List<Card> copies = cards.FindAll(obj => obj.cmId == cards[i].cmId);
            cards[i].card_count = copies.Count;
            if (copies.Count > 1)
            {
                cards[i].SetSameCardInfo(copies);
            }
        }
        return cards.Distinct(new DistinctItemComparer()).ToList();
    }

    void ShowCardSelectTutorial()
    {
        TradeTutorialController tutorial = TradeTutorialController.instance;
        GameObject firstCell = bottomCardsTableViewLeft.FirstCell();
        if (tutorial != null && firstCell != null && tutorial.CanShowTutorial(State.CardSelect.ToString()))
        {
            tutorial.ShowTutorial(State.CardSelect, firstCell);
        }
    }

    /// <summary>
    /// Picks still waiting on the side being left count as confirmed.
    /// </summary>
    void SelectPanel(bool left)
    {
        if (isLeftPanelSelected == left)
            return;
        (isLeftPanelSelected ? bottomCardsTableViewLeft : bottomCardsTableViewRight).ConfirmSelection();
        isLeftPanelSelected = left;
        centralAnimationHandler.SetToTrigger();
        UpdateView();
    }

    void UpdateView()
    {
        bottomCardsTableViewLeft.gameObject.SetActive(isLeftPanelSelected);
        bottomCardsTableViewRight.gameObject.SetActive(!isLeftPanelSelected);
        leftCardsBadge.text = bottomCardsTableViewLeft.SelectedCards.Count.ToString();
        int wantedCount = bottomCardsTableViewRight.SelectedCards.Count;
        if (offerTrade != null && offerTrade.offered_cards != null)
            wantedCount = offerTrade.offered_cards.Count;
        rightCardsBadge.text = wantedCount.ToString();
        centralAnimationHandler.SetCentralIcons();
    }

    /// <summary>
    /// A bid is placed at once, and leaves every sub-screen once placed; on failure the screen stays
    /// with its picks. A trade goes on to the duration screen, which creates it.
    /// </summary>
    void SendTrade()
    {
        GameManager gameManager = GameManager.getInstance();
        List<Card> offeredCards = bottomCardsTableViewLeft.SelectedCards;
        if (offerTrade != null)
        {
            TradeResponse trade = offerTrade;
            gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
            gameManager.apiHandler.CreateBid(trade.TradeId, new List<Card>(offeredCards), true, (bool status) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    GameManager.getInstance().stopLoadingSpinner();
                    if (status && this != null)
                    {
                        UIManager.Instance.DismissAllSubviews(trade);
                    }
                });
            });
            return;
        }

        TradeResponse newTrade = composedTrade != null ? composedTrade : new TradeResponse();
        newTrade.TradeType = tradeType;
        newTrade.offered_cards = offeredCards;
        newTrade.preferred_cards = bottomCardsTableViewRight.SelectedCards;
        if (tradeType == ETradeType.Direct)
            newTrade.friend_details = friend;
        GameObject durationView = gameManager.CreateSubView(TradeDurationPanelPath, 0, null, true);
        durationView.GetComponent<TradeDurationTableView>().Initialize(newTrade, friend, null);
    }

    static List<Card> CopyOf(List<Card> cards)
    {
        return cards != null ? new List<Card>(cards) : new List<Card>();
    }

    #endregion
}

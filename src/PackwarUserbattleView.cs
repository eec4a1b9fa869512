/*
 * Drives the pack-battle status panel. On enable it shows a spinner and, two seconds later, asks
 * the server for any pending battle. The reply selects one of three states: no battle (start
 * allowed, possibly first showing a stored battle's summary), running (a Timer counts down to the
 * battle's end and then refetches), or ended (refresh ranks, then show the round summary or the
 * store). isBattleEnabled and isPendingBattle gate the start button, and Update mirrors whether a
 * timer exists into the progress widgets. API replies are queued onto UnityMainThreadDispatcher
 * before they touch any UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PackwarUserbattleView : PaniniBase
{
    public Text rank;
    public Text battleWon;
    public Text battleLost;
    public GameObject battleLostPrefab;
    public GameObject Prefab;

    public Text BattleStatus;

    public GameObject battleProgress;
    public GameObject timerLogo;

    VIPManager vipManager;
    Text resultText;
    /// <summary>
    /// Cleared whenever a fetch is in flight, the label reads Loading, or a timer exists. It is set
    /// only when a fetch reply, a fetch failure or changeToBattle restores the start label.
    /// OnStartTapAction ignores taps while it is false.
    /// </summary>
    bool isBattleEnabled = false;

    GameManager gameManager = null;
    private bool isPendingBattle = false;

    /// <summary>
    /// Unix seconds: the server reply's timestamp and the running battle's ended_at. RemainingTime
    /// turns them into the countdown length.
    /// </summary>
    public double startTimeStamp = 0;
    public double endTime = 0;

    private TimeSpan ts;
    /// <summary>
    /// Countdown for a running battle. While it is non-null, Update shows the timer widgets and
    /// blocks starts. DestroyTime is called on it before it is replaced.
    /// </summary>
    Timer freePackTime;

    protected override void Start()
    {
        base.Start();
        AnalyticsManager.FirePage("PackBattle_Battle");
        AnalyticsManager.FireActivity("PackBattle");
    }

    /// <summary>
    /// Hooks the VIP button refresh into the shared VIPManager, which OnDisable unhooks. It shows
    /// Loading and schedules fetchPendingbattleinfo two seconds later, so each re-show of the panel
    /// refetches the battle state.
    /// </summary>
    void OnEnable()
    {
        vipManager = GameManager.getInstance().vipManager;
        vipManager.buttonVIPUpdate = buttonVIPUpdate;
        if (isActiveAndEnabled)
        {
            // gameManager is assigned only here, so SetData and the fetch methods depend on
            // OnEnable having run first.
            gameManager = GameManager.getInstance();
        }
        if (isActiveAndEnabled)
        {
            gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
            Invoke("fetchPendingbattleinfo", 2f);
        }
        BattleStatus.text = LocalizationManager.Instance.GetText("Loading").ToUpper();
        isBattleEnabled = false;
    }

    void buttonVIPUpdate()
    {
        ConvertToVIP(vipManager.isUserVIPEnabled, true);
    }

    /// <summary>
    /// Cancels the timer and battle-ready invokes so they cannot fire against a hidden panel.
    /// </summary>
    void OnDisable()
    {
        if (vipManager != null)
        {
            vipManager.buttonVIPUpdate = null;
        }
        CancelInvoke("updateBattleTimer");
        CancelInvoke("changeToBattle");
    }
    /// <summary>
    /// Shows rank and record and copies them into both userL and userLWin. A positive dcnt is
    /// removed from losses. Example from updateuserRanks: b_cnt 10, wins 5, d_cnt 2 gives losses 5,
    /// then 3. The win percentage is then 100·5/8 = 62.5, truncated to 62.
    /// </summary>
    public void SetData(int _rank, int _battleWon, int _battleLost,int dcnt, PackwarsViewController _packwarController)
    {
        battleProgress.SetActive(false);
        timerLogo.SetActive(false);
        if (dcnt > 0)
            _battleLost -= dcnt;
        rank.text = _rank.ToString();
        battleWon.text = _battleWon.ToString();
        battleLost.text = _battleLost.ToString();
        // Any recorded battle marks the tutorial as complete.
        if ((_battleWon + _battleLost) > 0)
        {
            CardsBattle.instance.tutorial.tutorialComplete();
        }

        UserDetailsResponseModel currentUserInfo = GameManager.getInstance().dataHandler.GetLatestUserDetails();
        gameManager.userL.nick_name = currentUserInfo.nick_name;
        gameManager.userL.profile_picture = currentUserInfo.profile_picture;
        gameManager.userL.battle.wins = _battleWon;
        gameManager.userL.battle.rnk = _rank;
        gameManager.userL.battle.b_cnt = (_battleWon + _battleLost);

        gameManager.userLWin.nick_name = currentUserInfo.nick_name;
        gameManager.userLWin.profile_picture = currentUserInfo.profile_picture;
        gameManager.userLWin.battle.wins = _battleWon;
        gameManager.userLWin.battle.rnk = _rank;
        gameManager.userLWin.battle.b_cnt = (_battleWon + _battleLost);
        float percen = 0f;
        // With no battles the percentage stays 0 instead of dividing by zero.
        if ((_battleWon + _battleLost) != 0)
            percen = 100f * (float)(Convert.ToSingle(_battleWon) / (Convert.ToSingle(_battleWon) + Convert.ToSingle(_battleLost)));
        gameManager.userLWin.battle.w_p = (int)percen;

         AnalyticsManager.FireUserBattlePackInfo(_rank, _battleWon, _battleLost);

    }
    void showBattleProgressAlert()
    {
        CardsBattle.instance.tutorial.tutorialComplete();
    }

    /// <summary>
    /// Rounds both stamps to whole seconds and builds dates from the 1970 epoch.
    /// DateTime.ToLocalTime treats these unspecified-kind values as UTC. It then subtracts start
    /// from end. Example: start 1000.4 → 1000, end 1600.6 → 1601, span 601 s. The span is negative
    /// if the end precedes the start.
    /// </summary>
    public TimeSpan RemainingTime
    {
        get
        {
            double starttime = (Math.Round(startTimeStamp));
            DateTime starttimetime = (new DateTime(1970, 1, 1, 0, 0, 0)).AddSeconds(starttime).ToLocalTime();
            double endtime2 = (Math.Round(endTime));
            DateTime endttimetime = (new DateTime(1970, 1, 1, 0, 0, 0)).AddSeconds(endtime2).ToLocalTime();
            TimeSpan remainingTiming = endttimetime.Subtract(starttimetime);
            return remainingTiming;
        }
    }

    /// <summary>
    /// Runs every frame: any existing timer overrides the label with its formatted text and forces
    /// starts off.
    /// </summary>
    void Update()
    {
        if (freePackTime != null)
        {
            BattleStatus.text = freePackTime.GetFormatedText();
            isBattleEnabled = false;
            battleProgress.SetActive(true);
            timerLogo.SetActive(true);
        }
        else
        {
            battleProgress.SetActive(false);
            timerLogo.SetActive(false);
        }
    }
    /// <summary>
    /// Callback handed to the Timer in fetchPendingbattleinfo. Once currenttime reaches zero, it
    /// refetches after 0.5 s and calls changeToBattle after 1 s to reopen the start button.
    /// Otherwise it keeps the progress widgets showing.
    /// </summary>
    private void updateBattleTimer()
    {
        if(freePackTime.currenttime <= 0)
        {
            CancelInvoke("updateBattleTimer");
            gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
            Invoke("fetchPendingbattleinfo", 0.5f);
            Invoke("changeToBattle", 1f);
        }
        else
        {
            battleProgress.SetActive(true);
            timerLogo.SetActive(true);
        }
    }



    /// <summary>
    /// Puts the panel in the ready-to-start state once a countdown has ended.
    /// </summary>
    void changeToBattle()
    {
        isPendingBattle = false;
        CardsBattle.instance.battleDivenFrom = "StartBattle";
        isBattleEnabled = true;
        BattleStatus.text = LocalizationManager.Instance.GetText("StartPackBattle").ToUpper();
        battleProgress.SetActive(false);
        timerLogo.SetActive(false);
    }
    /// <summary>
    /// Losses are derived as b_cnt − wins. d_cnt is passed through so SetData can subtract it. No
    /// controller is passed.
    /// </summary>
    void updateuserRanks()
    {
        //updates the user ranks
        GameManager.getInstance().apiHandler.userbattlesHistory(true, (isSuccess, data) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(delegate
            {
                if(isSuccess)
                {
                    // Runs only after the dispatcher has moved the reply to the main thread. A
                    // failed request leaves the displayed stats unchanged.
                    SetData(data.data.battle.rnk, data.data.battle.wins, data.data.battle.b_cnt - data.data.battle.wins, data.data.battle.d_cnt, null);
                }
            });
           
           
        });
    }
    /// <summary>
    /// Discards any running countdown first. Each reply path then sets the label, the start flag
    /// and the spinner for one of the three battle states.
    /// </summary>
    public void fetchPendingbattleinfo()
    {
        if (freePackTime != null)
        {
            freePackTime.DestroyTime();
        }
        BattleStatus.text = LocalizationManager.Instance.GetText("Loading").ToUpper();
        isBattleEnabled = false;
        gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        gameManager.apiHandler.fetchPendingbattleinfo(true, (isSuccess, dataInfo) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(delegate
            {
                // Unity's overloaded equality makes a destroyed component compare equal to null,
                // so a reply that arrives after this panel is gone is ignored.
                if (this != null)
                {
                    if (isSuccess)
                    {
                        BattleInfo btData = dataInfo.data;
                        gameManager.battlePackCount = dataInfo.count;

                        // An empty or null status means no battle is in progress. A battle id left
                        // in PlayerPrefs means a finished battle's summary has not been shown yet,
                        // so it is fetched while the panel becomes startable.
                        if (btData.status == null || btData.status.Length<=0)
                        {
                            string bid = PlayerPrefs.GetString("Bid_packWar");
                            if (bid.Length > 0)
                            {
                                getSummary();
                            }
                            GameManager.getInstance().stopLoadingSpinner();
                            CardsBattle.instance.battleDivenFrom = "StartBattle";
                            BattleStatus.text = LocalizationManager.Instance.GetText("StartPackBattle").ToUpper();
                            isBattleEnabled = true;
                            return;
                        }
                        else if (btData.status != "ended")
                        {
                            isPendingBattle = true;

                            this.startTimeStamp = dataInfo.timestamp;
                            this.endTime =dataInfo.data.ended_at;
                            ts = this.RemainingTime;
                            if (freePackTime != null)
                            {
                                freePackTime.DestroyTime();
                            }
                            // The Timer's length is the whole seconds of RemainingTime, and it
                            // calls updateBattleTimer back.
                            freePackTime = Timer.Createtimer((float)ts.TotalSeconds, updateBattleTimer, "freepack296", false);
                            showBattleProgressAlert();
                        }
                        else
                        {
                            //updates the user ranks
                            updateuserRanks();
                            // An ended battle with rounds gets the round summary. Otherwise the
                            // store opens and this panel hides.
                            if (btData.cards_distributed != null && btData.cards_distributed.Count > 0 && btData.status == "ended")
                            {
                                ShowSummaryScreen(btData);
                            }
                            else
                            {
                                PackwarsViewController.instance.ShowStore();
                                DestoryMe();
                            }
                            isPendingBattle = false;
                            CardsBattle.instance.battleDivenFrom = "StartBattle";
                            BattleStatus.text = LocalizationManager.Instance.GetText("StartPackBattle").ToUpper();
                            isBattleEnabled = true;
                            battleProgress.SetActive(false);
                            timerLogo.SetActive(false);
                        }
                        GameManager.getInstance().stopLoadingSpinner();
                    }
                    else
                    {
                        // On a failed request the panel falls back to the ready-to-start state so
                        // the user is not left on Loading.
                        GameManager.getInstance().stopLoadingSpinner();
                        isPendingBattle = false;
                        CardsBattle.instance.battleDivenFrom = "StartBattle";
                        BattleStatus.text = LocalizationManager.Instance.GetText("StartPackBattle").ToUpper();
                        isBattleEnabled = true;
                        battleProgress.SetActive(false);
                        timerLogo.SetActive(false);
                    }
                }
            });
        });
    }

    /// <summary>
    /// Fetches the summary for the battle id stored in PlayerPrefs. On failure the id is deleted so
    /// later fetches stop retrying it. On success ShowSummaryScreen deletes it.
    /// </summary>
    void getSummary()
    {
        string bid = PlayerPrefs.GetString("Bid_packWar");
        if (bid.Length > 0)
        {
            gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
            GameManager.getInstance().apiHandler.BattleSummary(true, bid, (isSuccess, dataInfo) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(delegate
                {
                    if (this != null)
                    {
                        if (isSuccess)
                        {
                            BattleInfo btData = dataInfo.data;
                            ShowSummaryScreen(btData);

                            //updates the user ranks
                            updateuserRanks();

                        }
                        else
                        {
                            PlayerPrefs.DeleteKey("Bid_packWar");
                            GameManager.getInstance().stopLoadingSpinner();
                            isPendingBattle = false;
                            CardsBattle.instance.battleDivenFrom = "StartBattle";
                            BattleStatus.text = LocalizationManager.Instance.GetText("StartPackBattle").ToUpper();
                            isBattleEnabled = true;
                            battleProgress.SetActive(false);
                            timerLogo.SetActive(false);
                            GameManager.getInstance().stopLoadingSpinner();
                        }
                    }
                });
            });
        }
    }
    /// <summary>
    /// Builds a WarDetails from the server's card rounds and hands it to CardsBattle. The stored
    /// battle id is removed first, so the same summary is not fetched again.
    /// </summary>
    private void ShowSummaryScreen(BattleInfo data)
    {
        PlayerPrefs.DeleteKey("Bid_packWar");
        WarDetails summaryData = new WarDetails();
        UserDetailsResponseModel userData = GameManager.getInstance().dataHandler.GetLatestUserDetails();
        string currentUserID = userData.user_id;

        for (int i = 0; i < data.cards_distributed.Count; i++)
        {
            Card current_card = new Card();
            Card opponent_card = new Card();
            TurnDetails tournData = new TurnDetails();
            string winner_id = data.cards_distributed[i].wid;
            // Each round stores winner (w_) and loser (l_) fields. Comparing wid with the current
            // user id decides which side becomes the player's card and values.
            if (winner_id == currentUserID)
            {
                current_card.thmb_img = data.cards_distributed[i].w_cim;
                tournData.playerCard = current_card;
                tournData.player_value1 = data.cards_distributed[i].w_aone_v;
                tournData.player_value2 = data.cards_distributed[i].w_atwo_v;
                opponent_card.thmb_img = data.cards_distributed[i].l_cim;
                tournData.opponentCard = opponent_card;
                tournData.opponent_value1 = data.cards_distributed[i].l_aone_v;
                tournData.opponent_value2 = data.cards_distributed[i].l_atwo_v;
            }
            else
            {
                current_card.thmb_img = data.cards_distributed[i].l_cim;
                tournData.playerCard = current_card;
                tournData.player_value1 = data.cards_distributed[i].l_aone_v;
                tournData.player_value2 = data.cards_distributed[i].l_atwo_v;
                opponent_card.thmb_img = data.cards_distributed[i].w_cim;

                tournData.opponentCard = opponent_card;
                tournData.opponent_value1 = data.cards_distributed[i].w_aone_v;
                tournData.opponent_value2 = data.cards_distributed[i].w_atwo_v;
            }
            // Enum.Parse throws if the server's attribute name is not a CardParameter member.
            tournData.parameter_1 = (CardParameter)Enum.Parse(typeof(CardParameter), data.cards_distributed[i].aone);
            tournData.parameter_2 = (CardParameter)Enum.Parse(typeof(CardParameter), data.cards_distributed[i].atwo);
            // A round's result compares the sums of the two attribute values. Example: player 7+5
            // = 12 against opponent 9+3 = 12 is a Draw, and drawRounds goes up by one.
            int userTotal = tournData.player_value1 + tournData.player_value2;
            int oppTotal = tournData.opponent_value1 + tournData.opponent_value2;
            if (userTotal == oppTotal)
            {
                tournData.gameStatus = global::BattleStatus.Draw;
                summaryData.drawRounds = summaryData.drawRounds + 1;
            }
            else if (userTotal > oppTotal)
            {
                tournData.gameStatus = global::BattleStatus.Won;
                summaryData.winRounds = summaryData.winRounds + 1;
            }
            else
            {
                tournData.gameStatus = global::BattleStatus.Loss;
                summaryData.lostRounds = summaryData.lostRounds + 1;
            }
            summaryData.rounds.Add(tournData);
        }
        // With no rounds, nothing is shown.
        if (summaryData.rounds.Count > 0)
            CardsBattle.instance.BattleSummary(summaryData, true);
    }

    /// <summary>
    /// Hides this panel and, unless both lists are empty, opens a popup on TopCanvas listing the
    /// won and lost cards. Won counts are halved with integer division throughout: 5 won cards
    /// count as 2.
    /// </summary>
    void showSummarySCreen(List<string> lostCards, List<string> wonCards)
    {
        gameObject.SetActive(false);
        if (wonCards.Count == 0 && lostCards.Count == 0)
        {
            return;
        }
        GameObject battlelostpop = Instantiate(battleLostPrefab, GameObject.Find("TopCanvas").transform, false);
        battlelostpop.transform.SetAsLastSibling();

        for (int i = 0; i < wonCards.Count; i++)
        {
            CreateCard(wonCards[i], battlelostpop.transform.Find("BackGround/Usercards/Viewport/Content").transform, true, false);
        }
        for (int j = 0; j < lostCards.Count; j++)
        {
            CreateCard(lostCards[j], battlelostpop.transform.Find("BackGround/Oppoenetcards/Viewport/Content").transform, true, false);
        }
        battlelostpop.transform.Find("Panel/Close_Button").gameObject.GetComponent<Button>().onClick.AddListener(delegate
        {
            CloseBattlePopUp(battlelostpop);
        });

        resultText = battlelostpop.transform.Find("BackGround/TitleText").GetComponent<Text>();
        // Example: 4 won and 2 lost gives 2 against 2, which is reported as a tie. 6 won and 2
        // lost gives 3 > 2, a win.
        if (wonCards.Count / 2 > lostCards.Count)
        {
            resultText.text = LocalizationManager.Instance.GetText("CongratulationsBattlewon");
        }
        else if (lostCards.Count > wonCards.Count / 2)
        {
            resultText.text = LocalizationManager.Instance.GetText("SorryBattlelost");
        }
        else
        {
            resultText.text = LocalizationManager.Instance.GetText("ThisBattlewasaTie");
        }
        battlelostpop.transform.Find("Panel/BattleAgain_Button").gameObject.SetActive(false);
        CardsBattle.instance.winCardText = battlelostpop.transform.Find("BackGround/Usercards/PackwarsItem/Text").GetComponent<Text>();
        CardsBattle.instance.lostCardText = battlelostpop.transform.Find("BackGround/Oppoenetcards/PackwarsItem/Text").GetComponent<Text>();
        if (lostCards.Count == 0)
        {
            CardsBattle.instance.lostCardText.text = LocalizationManager.Instance.GetText("Nocardlost").ToUpper();
        }
        else if (lostCards.Count == 1)
        {
            CardsBattle.instance.lostCardText.text = "1 " + LocalizationManager.Instance.GetText("cardlost").ToUpper();
        }
        else
        {
            CardsBattle.instance.lostCardText.text = "" + lostCards.Count + " " + LocalizationManager.Instance.GetText("cardslost").ToUpper();
        }
        if (wonCards.Count / 2 == 0)
        {
            CardsBattle.instance.winCardText.text = LocalizationManager.Instance.GetText("Nocardwon").ToUpper();
        }
        else if (wonCards.Count / 2 == 1)
        {
            CardsBattle.instance.winCardText.text = "1 " + LocalizationManager.Instance.GetText("Newcardwon").ToUpper();
        }
        else
        {
            CardsBattle.instance.winCardText.text = "" + (wonCards.Count / 2) + " " + LocalizationManager.Instance.GetText("Newcardswon").ToUpper();
        }
    }

    /// <summary>
    /// Showing the panel again re-runs OnEnable, which schedules a fresh fetch. Loading is shown
    /// and starts are blocked until that fetch answers.
    /// </summary>
    void CloseBattlePopUp(GameObject obj)
    {
        if (obj != null)
        {
            Destroy(obj);
        }
        UIManager.Instance.UINatigationController.DismissAllSubviews(null);
        PackwarsViewController.instance.transform.Find("TabBar_Buttons_Panel").gameObject.SetActive(true);
        gameObject.SetActive(true);
        BattleStatus.text = LocalizationManager.Instance.GetText("Loading").ToUpper();
        isBattleEnabled = false;
        timerLogo.SetActive(false);
        battleProgress.SetActive(false);
    }
    /// <summary>
    /// Buttons stay interactable only when both enablebuttonaction and isPlayer are true. Only
    /// player cards download their image, into the Cards folder of the temporary cache, keyed by
    /// the URL's file name.
    /// </summary>
    void CreateCard(string thumb_image_url, Transform conent, bool isPlayer = true, bool enablebuttonaction = true)
    {

        if (enablebuttonaction)
        {
            enablebuttonaction = isPlayer;
        }

        GameObject cardItem = Instantiate(Prefab, conent, false);

        string fileName = System.IO.Path.GetFileName(thumb_image_url);
        if (isPlayer)
        {
            GameManager.getInstance().DownloadFile(thumb_image_url, Application.temporaryCachePath + "/" + "Cards", fileName, QueuePriority.Medium, null, (sprite) =>
            {
                // The card may be destroyed before the download finishes. Unity's null check then
                // skips the sprite assignment.
                if (cardItem != null)
                {
                    cardItem.GetComponent<Image>().sprite = sprite;
                }
            });
        }
        cardItem.GetComponent<Button>().interactable = enablebuttonaction;
    }

    /// <summary>
    /// Unregistered users get a warning, and taps are ignored until a fetch has enabled starting.
    /// While a battle is pending nothing happens. Otherwise the store opens, the start event is
    /// logged and the panel hides.
    /// </summary>
    public void OnStartTapAction()
    {
        if (!GameManager.getInstance().IsRegisteredUser())
        {
            string contestText = LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!";
            GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), contestText, false);
            return;
        }
        if (!isBattleEnabled)
        {
            return;
        }

        if (isPendingBattle)
        {
            isPendingBattle = true;
        }
        else
        {
            Dictionary<string, object> eventValues = new Dictionary<string, object>();
            PackwarsViewController.instance.ShowStore();
            eventValues.Add("Source", "Source");
            AnalyticsManager.FireAnalyticsEvent("StartPackBattle", eventValues);
            DestoryMe();
        }
    }
    /// <summary>
    /// Hides rather than destroys, so the panel can be shown again and OnEnable will refetch.
    /// </summary>
    void DestoryMe()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Unity calls this on both pause and resume, so the battle state is refetched in either case.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        fetchPendingbattleinfo();
    }
}

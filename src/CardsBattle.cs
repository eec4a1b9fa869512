/*
 * Runs one card battle between the local player and either a networked opponent or a bot: it finds
 * an opponent, creates the battle through the API, fetches both hands, alternates turns under a
 * 25-second timer, scores each round and shows an end summary. Connect starts matchmaking and a
 * bot timeout. A connection sends the pack details on channel 6, the server side creates the
 * battle and shares its id on channel 7, and both sides then call FetchCards, which starts
 * startBattle or BotPlay. In each round one side opens with a card and two parameters (channel 2),
 * the other answers with a card scored on the same parameters (channel 3), and CalculateScore
 * compares the sums. The server posts the round through ExchangeCards and relays the result on
 * channel 8; StartNewRound then sets up the next lead, and GameComplete runs once the local hand
 * is empty.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class CardsBattle : MonoBehaviour
{
    /// <summary>
    /// Card button prefab, instantiated for each card in the local hand and for each drawn round in
    /// the summary.
    /// </summary>
    public GameObject Prefab;
    public GameObject summaryPrefab;
    /// <summary>
    /// Filled by GetAvtarUrls from the file names in the profile pictures folder.
    /// assignRandomPicToBot picks from it, so it needs at least one entry when a bot game starts.
    /// </summary>
    public List<AvatarDataModel> profilePics;
    public Transform PlayersConent;
    public Transform OpponentConent;
    /// <summary>
    /// Card catalogue for the current battle. FetchCards replaces its list with both players'
    /// cards, and every lookup by id (GetCardFromId, CreateCard, CardSelected) searches it.
    /// </summary>
    public CardsData cards;
    public NickNames nickNames;
    /// <summary>
    /// Card ids still in each hand. A played id is removed after each round.
    /// </summary>
    public PlayersCards playerCards;
    public PlayersCards opponetCards;
    /// <summary>
    /// Connection id of the networked opponent, set in OnConnectionSuccess. Outgoing messages are
    /// addressed to it, and DataReceived ignores game messages from any other sender.
    /// </summary>
    public int oppenetId;
    public Animator anim;
    /// <summary>
    /// True while the local player may place a card. ResetTurn flips it rather than setting it, so
    /// its value before a flip decides who ends up with the turn.
    /// </summary>
    public bool myTurn;
    public Text time;
    public Image timecolor;
    Color timer_color;
    public Image timeBackgroundColor;
    public GameObject battleLostPrefab;
    /// <summary>
    /// Per-turn countdown that ResetTurn creates with turnTime seconds. When it runs out,
    /// TimeComplete auto-plays for the local player.
    /// </summary>
    public Timer battleTime;
    /// <summary>
    /// Sprites for the parameter buttons, read by index in UpdateParameter: 0, 1 and 4 for a
    /// selected button and 3, 2 and 5 for an unselected one, so the array needs at least six
    /// entries.
    /// </summary>
    public Sprite[] cardDetails;
    public int maxCards = 5;
    /// <summary>
    /// Popup size and offsets that BattleSummary uses when one of the two card columns is hidden.
    /// </summary>
    Vector2 battleLostSqueezeSize = new Vector2(1100, 785);
    Vector2 battleLostShift = new Vector2(0, -295);
    Vector2 sapretorShift = new Vector2(0.41f, -336);
    /// <summary>
    /// Turn length in seconds. Update also divides by it, so the timer colour is fully green at 25
    /// s and fully red at 0.
    /// </summary>
    float turnTime = 25;
    /// <summary>
    /// Whether the card being handled opens the round (Firstcard, parameters still to be chosen) or
    /// answers it (SecoundCard, scored at once).
    /// </summary>
    CardState currentstate = CardState.Firstcard;
    /// <summary>
    /// Maps each parameter button under Card to the parameter it currently selects, or to None.
    /// Buttons are found by child names equal to CardParameter names, and ParameterSelected keeps
    /// at most two entries selected.
    /// </summary>
    Dictionary<GameObject, CardParameter> cardParamters = new Dictionary<GameObject, CardParameter>();
    /// <summary>
    /// The two parameters the current round is scored on. They are set from the local selection,
    /// from a received message or from the bot's pick, and UpdateScoreText overwrites them from
    /// cardParamters, so whichever path writes last wins.
    /// </summary>
    CardParameter one = CardParameter.None;
    CardParameter two = CardParameter.None;
    public List<GameObject> tabs = new List<GameObject>();
    /// <summary>
    /// Set in Awake. Other scripts reach this component through it, and so do the sound calls in
    /// this class.
    /// </summary>
    public static CardsBattle instance;
    public GameObject Card;
    public GameObject secoundCard;
    public GameObject leftCard_totalScore;
    public Text leftCard_TotalText;
    public GameObject rightCard_totalScore;
    public Text rightCard_TotalText;
    public Text oppoentCardText;
    public Text resultText;
    public Text winCardText;
    public Text lostCardText;
    public Text matchMakingInfo;
    GameObject turnArrow;
    public AnimationClip clip;
    /// <summary>
    /// Local target position of the flying card copy in CardMovingAnimation.
    /// </summary>
    Vector2 cardEndPos = new Vector2(-495, -110);
    Card playerCard;
    Card opponentCard;
    Color32 winColor = new Color32(0, 246, 53, 255);
    Color32 lostColor = new Color32(255, 0, 0, 255);
    Color32 drawColor = new Color32(1, 48, 84, 206);
    public Text infotex;
    public WarDetails warDetails;
    public string Playername;
    /// <summary>
    /// Holds the target x of the opponent card strip. FetchCards resets it to zero and each
    /// ShiftContentOfOpponent call lowers it by shiftValue, so after three rounds it is -744.
    /// </summary>
    public Vector2 tmpContentPosition = Vector2.zero;
    int shiftValue = 248;
    public Text status;
    public GameObject CardConfimed;
    public bool isBattleStarted;
    string playedWith = "BOT";
    public string battleDivenFrom = "StartBattle";
    /// <summary>
    /// Blocks CardSelected once the local player has confirmed or auto-played a card. ResetTurn
    /// clears it.
    /// </summary>
    private bool LockCard;
    /// <summary>
    /// True once a networked opponent has connected. While it is false, ResetTurn schedules the
    /// bot's move and PlayMyTurn sends nothing.
    /// </summary>
    public bool isConnected;
    /// <summary>
    /// Server id of the battle, from createBattle or from a channel 7 message. API calls and
    /// analytics events for the battle carry it.
    /// </summary>
    private string battleID = string.Empty;
    public Sprite defaultImage;
    /// <summary>
    /// Set by ResetData and GameComplete and cleared by Connect. While it is true, ResetTurn and
    /// CreateCard do nothing and the bot does not move.
    /// </summary>
    bool battlecomplete;
    public TextAsset data;
    public TextAsset nick;
    public List<Card> userCards = new List<Card>();
    public List<Card> opponentCards = new List<Card>();
    public string opponentNickName = string.Empty;
    /// <summary>
    /// The temp_ lists copy both hands when the cards are fetched and lose each played card in
    /// ExchangeCards. The best lists are scratch copies that GetBestCardFromPlacedCards empties
    /// while it projects the remaining rounds.
    /// </summary>
    private PlayersCards temp_PlayerCards = new PlayersCards();
    private PlayersCards temp_OpponentCards = new PlayersCards();
    private PlayersCards bestPlayerCards = new PlayersCards();
    private PlayersCards bestOpponentCards = new PlayersCards();
    public AudioSource commonAudioSource;
    public GameObject wonMessage;
    public PackWarsTutorial tutorial;
    /// <summary>
    /// Matchmaking timeout started in Connect. If it fires while no opponent is connected,
    /// CheckForBot switches to a bot game; OnConnectionSuccess destroys it.
    /// </summary>
    Timer botassigntime;
    AudioSource oppoentAudio;
    AudioSource backgroudMusic;
    AudioSource timer_audio;
    public Text playerCardNameText;
    public Text OpponentCardNameText;

    /// <summary>
    /// Seconds since the last connectivity check in Update.
    /// </summary>
    float timeDelta;
    /// <summary>
    /// Delay before the bot moves, started by ResetTurn in bot games.
    /// </summary>
    Timer botruntime;
    public bool isBotPlaying;
    /// <summary>
    /// Lets the ticking sound start in the last ten seconds of a turn. ResetTurn sets it, and
    /// CardConfirmed clears it when it stops the tick.
    /// </summary>
    bool toAddTimer;

    bool isBack;

    private delegate void Downloadcomplete(Texture2D tex);

    private void Awake()
    {
        // Assigned in Awake so the reference is in place before any Start method runs.
        instance = this;
    }

    void Start()
    {
        // Connection events drive matchmaking: a connection starts the pack exchange, a closed
        // connection falls back to a bot, and every incoming message goes through DataReceived.
        ConnectionSetup.Getinstance().OnPlayerConnected += OnConnectionSuccess;
        ConnectionSetup.Getinstance().ConnectionClosed += OnConnectionFailed;
        ConnectionSetup.Getinstance().onMessageReceived += DataReceived;
        nickNames = JsonUtility.FromJson<NickNames>(nick.text);
        // InitGame must run before ClearRound, because ClearRound ends in UpdateParameter, which
        // walks the cardParamters dictionary built here.
        InitGame();
        ClearRound();
        commonAudioSource = GetComponent<AudioSource>();
        GetAvtarUrls();
    }

    private void GetAvtarUrls()
    {
        // Each file in the profile pictures folder becomes a bot avatar entry whose imageUrl is
        // the file name only, not a full path. DirectoryInfo.GetFiles throws if the folder does
        // not exist.
        DirectoryInfo d = new DirectoryInfo(AppConfig.Instance.ProfilePicsPath);
        FileInfo[] Files = d.GetFiles();
        for (int i = 0; i < Files.Length; i++)
        {
            AvatarDataModel model = new AvatarDataModel();
            if (Files != null && Files[i].FullName != null)
            {
                model.isSelected = false;
                model.imageUrl = Files[i].Name;
                profilePics.Add(model);
            }
        }
    }

    void InitGame()
    {
        // Rebuilds the button-to-parameter map with every parameter unselected. Only enum names
        // that have a matching child under Card get an entry.
        cardParamters.Clear();

        foreach (CardParameter item in Enum.GetValues(typeof(CardParameter)))
        {
            if (Card.transform.Find(item.ToString()))
            {
                cardParamters.Add(Card.transform.Find(item.ToString()).gameObject, CardParameter.None);
            }
        }
    }

    void ClearRound()
    {
        // Forgets both cards of the finished round. UpdateParameter then recomputes one and two
        // from the button map, which leaves them None when nothing is selected.
        playerCard = null;
        opponentCard = null;
        UpdateParameter();
    }

    void AddCards(PlayersCards c)
    {
        c.Cards.Clear();
        maxCards = 5;
        int value = UnityEngine.Random.Range(0, cards.data.cards.Count - maxCards);
        maxCards = value + maxCards;

        for (int i = value; i < maxCards; i++)
        {
            c.Cards.Add(cards.data.cards[i].c_id);
        }
    }


    void LoadMyTurnAnimation()
    {
        string prefab_path = "prefabs/views/TurnArrow";
        GameObject b = Resources.Load<GameObject>(prefab_path);


        if (b != null)
        {
            turnArrow = Instantiate(b, CardsBattle.instance.tabs[1].transform, false);
        }

    }

    void Update()
    {
        if (battleTime != null)
        {
            // CeilToInt keeps the last fraction of a second on screen, so 0.2 s left shows 1. With
            // 12.5 s left the fraction 12.5 / 25 = 0.5 gives a colour halfway between red and
            // green; Color.Lerp clamps the fraction to 0..1.
            time.text = Mathf.CeilToInt(battleTime.currenttime).ToString();
            timer_color = Color.Lerp(Color.red, Color.green, battleTime.currenttime / turnTime);
            timecolor.color = timer_color;
            // The background takes the same colour, lightened by 0.1 in each channel and given
            // alpha 0.
            timer_color.g += 0.1f;
            timer_color.r += 0.1f;
            timer_color.b += 0.1f;
            timer_color.a = 0;
            timeBackgroundColor.color = timer_color;
            // The tick loop starts once per turn, at ten seconds or less. The null check stops a
            // second copy from starting, and toAddTimer keeps it off after a card has been
            // confirmed.
            if (battleTime.currenttime <= 10 && timer_audio == null && toAddTimer)
            {
                AudioClip clip = Resources.Load<AudioClip>("Audio/timer_tick");
                timer_audio = ATSoundManager.Instance.PlaySound(null, clip, true, 0);
            }
        }

        // Connectivity is checked about every ten seconds rather than every frame. Losing it
        // resets the battle and shows an alert.
        timeDelta += Time.deltaTime;
        if (timeDelta > 10f)
        {
            timeDelta = 0;
            if (!NetworkCheck.CheckConnectivity())
            {
                backToBattleScreen(LocalizationManager.Instance.GetText("LostInternet"));
            }
        }
    }

    /// <summary>
    /// Hands the turn to the other side. It replaces the turn timer, flips myTurn, resets the card
    /// slots and turn indicators, unlocks card selection and, in bot games, schedules the bot's
    /// move. Because it flips myTurn, callers set myTurn to the opposite of the side that should
    /// end up moving.
    /// </summary>
    void ResetTurn()
    {
        if (battlecomplete)
        {
            return;
        }
        toAddTimer = true;
        if (battleTime != null)
        {
            battleTime.DestroyTime();
        }
        battleTime = Timer.Createtimer(turnTime, TimeComplete);
        myTurn = !myTurn;


        PackwarsViewController.instance.runningViewPanel.opponentPlaceHolderCardImage.transform.Find("Image").gameObject.SetActive(true);
        PackwarsViewController.instance.runningViewPanel.userPlaceHolderCardImage.transform.Find("Image").gameObject.SetActive(true);
        PackwarsViewController.instance.runningViewPanel.opponentPlaceHolderCardImage.color = new Color32(221, 211, 188, 255);
        PackwarsViewController.instance.runningViewPanel.userPlaceHolderCardImage.color = new Color32(221, 211, 188, 255);
        PackwarsViewController.instance.runningViewPanel.playerCardShine.SetActive(false);
        PackwarsViewController.instance.runningViewPanel.opponentCardShine.SetActive(false);
        PackwarsViewController.instance.runningViewPanel.UpdateTimerPosition(myTurn);


        SetPositionForArrow();
        SetPositionForHeader();
        SetBarsColor();

        GameManager.getInstance().stopLoadingSpinner();

        LockCard = false;
        PackwarsViewController.instance.runningViewPanel.LoadingTimer.SetActive(true);
        if (!isConnected)
        {
            // In bot games the bot answers after a random 6 to 12 seconds, from a new timer each
            // turn.
            float assign_bot_time_n = UnityEngine.Random.Range(6f, 12f);
            if (botruntime != null)
            {
                botruntime.DestroyTime();
            }
            botruntime = Timer.Createtimer(assign_bot_time_n, checkBottrun);

        }
        CardConfimed.SetActive(false);

        UpdateProfileBGColor();

        // The tick sound left over from the previous turn is stopped, so the new turn starts
        // silent.
        if (timer_audio != null)
        {
            Destroy(timer_audio.gameObject);
        }
    }

    string assignRandomNameToBot()
    {
        // Random.Range with int arguments excludes the upper bound, so the index stays inside the
        // list; the list must not be empty.
        int value = UnityEngine.Random.Range(0, nickNames.nick.Count);
        return nickNames.nick[value];
    }

    string assignRandomPicToBot()
    {
        int value = UnityEngine.Random.Range(0, this.profilePics.Count);
        return profilePics[value].imageUrl;
    }

    void SetPositionForArrow()
    {
        // Returns until the arrow has been instantiated.
        if (turnArrow == null)
        {
            return;
        }

        // On the local turn the arrow sits low, at y -450. Otherwise it sits high, at y 320, and
        // the y scale of -1 mirrors it vertically.
        if (myTurn)
        {
            Vector3 scale = new Vector3(1, 1, 1);
            var pos = new Vector2(-392, -450);
            turnArrow.GetComponent<RectTransform>().anchoredPosition = pos;
            turnArrow.GetComponent<RectTransform>().localScale = scale;
        }
        else
        {
            Vector3 scale = new Vector3(1, -1, 1);
            var pos = new Vector2(-392, 320);
            turnArrow.GetComponent<RectTransform>().anchoredPosition = pos;
            turnArrow.GetComponent<RectTransform>().localScale = scale;
        }
        // Making it the last sibling draws the arrow above the other children of its parent.
        turnArrow.transform.SetAsLastSibling();
    }

    void SetPositionForHeader()
    {
        PackwarsViewController.instance.runningViewPanel.SetPositionForHeader(myTurn);
    }

    void SetBarsColor()
    {
        PackwarsViewController.instance.runningViewPanel.SetBarsColor(myTurn);
    }

    void checkBottrun()
    {
        // Runs when botruntime fires. The bot moves only if it is still the opponent's turn and
        // the battle has not ended.
        if (!myTurn && !battlecomplete)
        {
            PlayOpponentTurn();
        }
        else if (!myTurn && !battlecomplete)
        {
            GameManager.getInstance().apiHandler.BattleSummary(true, battleID, (_isSuccess, dataInfo) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (_isSuccess)
                    {
                    }
                });
            });
        }
    }

    void TimeComplete()
    {
        // The turn has run out. PlayMyTurn auto-plays for the local player and returns at once
        // when it is the opponent's turn.
        PlayMyTurn();
    }

    void OnConnectionSuccess(int playerid)
    {
        // Starts the handshake by sending this side's pack id and user id on channel 6 as
        // packId|userId. The receiving server side uses them to create the battle.
        oppenetId = playerid;
        UserDetailsResponseModel model = GameManager.getInstance().dataHandler.GetLatestUserDetails();
        string packDetail = GameManager.getInstance().packWarPacks[0].pId + "|" + model.user_id;
        SendMessageToNetwork(packDetail, 6);

        isConnected = true;
        GameManager.getInstance().stopLoadingSpinner();

        AudioClip clip = Resources.Load<AudioClip>("Audio/opponent_found");
        ATSoundManager.Instance.PlaySound(instance.commonAudioSource, clip, false, 0f);

        // The matchmaking timeout is no longer needed once an opponent has connected; CheckForBot
        // also tests isConnected, which is now true.
        if (botassigntime != null)
        {
            botassigntime.DestroyTime();
        }
        if (oppoentAudio != null)
        {
            Destroy(oppoentAudio.gameObject);
        }
        AudioClip clip2 = Resources.Load<AudioClip>("Audio/music_loop");
        // The music loop starts only if none is already playing.
        if (backgroudMusic == null)
        {
            backgroudMusic = ATSoundManager.Instance.PlaySound(null, clip2, true, 0f);
        }
        AnalyticsManager.FireActivity("PackBattleArena");
        AnalyticsManager.FirePage("PackBattle_Arena");
    }

    IEnumerator startBattle()
    {
        // myTurn is set to the opposite of the wanted value because ResetTurn below flips it. The
        // server ends with myTurn true and leads round one, while the client starts out waiting.
        myTurn = !ConnectionSetup.Getinstance().isServer;
        // Three 1.5 s steps, about 4.5 s in all, show the matchmaking messages before the board is
        // built.
        var wait = new WaitForSeconds(1.5f);
        matchMakingInfo.text = LocalizationManager.Instance.GetText("OpponentFound");
        yield return wait;
        matchMakingInfo.text = LocalizationManager.Instance.GetText("YourOpponentis") + " " + opponentNickName;
        yield return wait;
        matchMakingInfo.text = LocalizationManager.Instance.GetText("StartingBattle");
        yield return wait;
        matchMakingInfo.text = string.Empty;

        oppoentCardText.text = LocalizationManager.Instance.GetText("WaitingFor").ToUpper() + " " + opponentNickName.ToUpper();
        PackwarsViewController.instance.runningViewPanel.LoadingTimer.SetActive(true);

        currentstate = CardState.Firstcard;
        // Card buttons are created only for the local hand; the opponent's images are just
        // downloaded ahead of use.
        CreateCards(PlayersConent, playerCards);
        DownloadCards(opponetCards);
        ResetTurn();

        PackwarsViewController.instance.ResetCard(ConnectionSetup.Getinstance().isServer, PackwarsViewController.instance.userCard.transform);

        if (myTurn)
        {
            infotex.text = LocalizationManager.Instance.GetText("PlaceACard").ToUpper();
        }
        else
        {
            infotex.text = LocalizationManager.Instance.GetText("WaitingFor").ToUpper() + " " + opponentNickName.ToUpper() + " " + LocalizationManager.Instance.GetText("ToPlaceaCard");
        }
        PackwarsViewController.instance.PlayOpponentAnimation();
        ClearRound();
    }

    IEnumerator BotPlay()
    {
        // Sets up a game against a bot: a random nickname and picture, no network match, and the
        // local player leading.
        currentstate = CardState.Firstcard;
        opponentNickName = assignRandomNameToBot().ToUpper();

        var wait = new WaitForSeconds(1.5f);
        matchMakingInfo.text = LocalizationManager.Instance.GetText("YourOpponentis") + " " + opponentNickName;
        yield return wait;
        matchMakingInfo.text = LocalizationManager.Instance.GetText("StartBattle").ToUpper();
        yield return wait;
        matchMakingInfo.text = string.Empty;


        CreateCards(PlayersConent, playerCards);
        DownloadCards(opponetCards);
        // Setting myTurn to false before the flip in ResetTurn makes the local player lead round
        // one, so the PlaceACard branch below is the one taken.
        myTurn = false;
        oppoentCardText.text = LocalizationManager.Instance.GetText("WaitingFor").ToUpper() + " " + opponentNickName.ToUpper();

        isConnected = false;
        ConnectionSetup.Getinstance().DestroyPreviousMatch();
        PackwarsViewController.instance.ResetCard(true, PackwarsViewController.instance.userCard.transform);

        PackwarsViewController.instance.PlayOpponentAnimation();


        PackwarsViewController.instance.runningViewPanel.SetOpponentName(this.opponentNickName);
        PackwarsViewController.instance.runningViewPanel.SetOpponentPic(this.assignRandomPicToBot());

        ResetTurn();

        if (!myTurn)
        {

            infotex.text = LocalizationManager.Instance.GetText("WaitingFor").ToUpper() + " " + opponentNickName.ToUpper() + " " + LocalizationManager.Instance.GetText("ToPlaceaCard");
        }
        else
        {
            infotex.text = LocalizationManager.Instance.GetText("PlaceACard").ToUpper();
        }

        // In the tutorial the turn timer is paused while the card selection hint is shown.
        if (tutorial.ShowTutorialPackBattle())
        {
            tutorial.ShowTutorial(TutorialState.CardSelect);
            if (battleTime != null)
            {
                battleTime.Pausetime();
            }
        }
    }

    void OnConnectionFailed()
    {
        // Turns a dropped connection into a bot game. This side becomes the server so that it
        // keeps posting round results, and analytics records the battle as not completed.
        ConnectionSetup.Getinstance().DestroyPreviousMatch();
        this.isConnected = false;

        isBotPlaying = true;

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("BattleCompleted", "NO");
        dict.Add("playedWith", playedWith);
        dict.Add("battleID", this.battleID);

        AnalyticsManager.FireAnalyticsEvent("PackBattleCompletion", dict);

        ConnectionSetup.Getinstance().isServer = true;

        // With no cards in hand the battle never started, so it returns to the battle screen.
        // Otherwise, if the opponent was due to move, the bot moves at once.
        if (playerCards.Cards.Count <= 0)
        {
            backToBattleScreen(LocalizationManager.Instance.GetText("LostInternet"));
        }
        else if (!myTurn)
        {
            PlayOpponentTurn();
        }
    }

    void DataReceived(int connectionid, string message, int channelId)
    {
        // Every message is "channel/payload". The local connectionId holds the channel number
        // parsed from the text before the first slash, while the connectionid parameter is the
        // sender; int.Parse throws if that prefix is not a number.
        int connectionId = 0;
        string[] mess = message.Split('/');
        connectionId = int.Parse(mess[0]);
        // Only the first slash is removed, so a payload may contain further slashes.
        message = message.Substring(message.IndexOf('/') + 1);

        switch (connectionId)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                // Channel 2 carries the opponent's opening card as cardId|param1|param2. Its
                // parameters become this round's one and two, and ResetTurn passes the turn here
                // so the local player can answer.
                if (connectionid == oppenetId)
                {
                    var strArr = message.Split('|');
                    SetRightCard(strArr[0], (CardParameter)int.Parse(strArr[1]), (CardParameter)int.Parse(strArr[2]), CardState.Firstcard);
                    ResetTurn();
                    PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.oppoenentCard, string.Empty, string.Empty, one.ToString(), two.ToString());
                    PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.userCard, string.Empty, string.Empty, string.Empty, string.Empty);
                }


                break;
            case 3:

                // Channel 3 carries the opponent's answering card, scored on the parameters
                // already fixed. SetRightCard with SecoundCard runs CalculateScore.
                if (connectionid == oppenetId)
                {
                    var strArr = message.Split('|');
                    SetRightCard(strArr[0], (CardParameter)int.Parse(strArr[1]), (CardParameter)int.Parse(strArr[2]), CardState.SecoundCard, true);
                    PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.oppoenentCard, Getvalue(one, opponentCard).ToString(), Getvalue(two, opponentCard).ToString(), one.ToString(), two.ToString());
                }
                break;
            case 5:
                break;
            case 6:
                // Channel 6 carries the opponent's packId|userId. Only the server side creates the
                // battle from it.
                if (connectionid == oppenetId)
                {
                    string[] pMessage = message.Split('|');
                    if (ConnectionSetup.Getinstance().isServer)
                    {
                        getBattleIDFromServer(pMessage[0], pMessage[1]);
                    }
                }
                break;
            case 7:
                // Channel 7 carries the battle id created by the server. The client fetches its
                // cards with it; the server has already fetched them in createBattle's callback.
                if (connectionid == oppenetId)
                {
                    battleID = message;
                    if (!ConnectionSetup.Getinstance().isServer)
                    {
                        FetchCards(battleID);
                    }
                }
                break;
            case 8:
                // Channel 8 carries the round result that the server posted, seen from the
                // server's side. The client swaps Won and Loss before starting the next round.
                if (connectionid == oppenetId)
                {
                    if (!ConnectionSetup.Getinstance().isServer)
                    {
                        string Won = message;
                        ExchangeCardsAfterResponseForOpponent(Won);
                    }
                }
                break;
        }
    }

    private void getBattleIDFromServer(string opponenetPackId, string oppUserID)
    {
        // Creates the battle with this side as user one, using the first pack in packWarPacks. The
        // bot path passes empty opponent values.
        UserDetailsResponseModel model = GameManager.getInstance().dataHandler.GetLatestUserDetails();

        PackDetail localPackDetail = GameManager.getInstance().packWarPacks[0];
        string packMetaId = localPackDetail.pmId;

        createBattle(localPackDetail.pId, opponenetPackId, model.user_id, oppUserID, packMetaId, localPackDetail.brnd_id);
    }

    /// <summary>
    /// Starts a battle. It clears the previous one and asks the connection layer to match on the
    /// pack meta id; the tutorial skips matching and acts as server. It then starts the bot timeout
    /// of 6 to 15 s, which the tutorial cuts to 0.2 s so the bot starts almost at once.
    /// </summary>
    public void Connect(bool playDirect = false)
    {
        ResetData(true);
        PackwarsViewController.instance.runningViewPanel.ResetTextValue();
        PackwarsViewController.instance.runningViewPanel.ResetPositionForHeader();
        isBotPlaying = false;

        PackDetail localPackDetail = GameManager.getInstance().packWarPacks[0];
        string packMetaId = localPackDetail.pmId;
        infotex.text = string.Empty;
        if (!tutorial.ShowTutorialPackBattle())
        {
            ConnectionSetup.Getinstance().Connect(packMetaId);
        }
        else
        {
            ConnectionSetup.Getinstance().isServer = true;
        }

        PackwarsViewController.instance.SwitchTab(1);

        PackwarsViewController.instance.SetuserDetails();
        PackwarsViewController.instance.HideOpponent();
        PackwarsViewController.instance.HideScoreOnCard(PackwarsViewController.instance.userCard);
        PackwarsViewController.instance.HideScoreOnCard(PackwarsViewController.instance.oppoenentCard);

        // battlecomplete is cleared only after ResetData has set it, so turn handling and card
        // creation work again for the new battle.
        battlecomplete = false;
        PackwarsViewController.instance.transform.Find("TabBar_Buttons_Panel").gameObject.SetActive(false);
        float assign_bot_time = UnityEngine.Random.Range(6f, 15f);
        if (tutorial.ShowTutorialPackBattle())
        {
            assign_bot_time = 0.2f;
        }
        botassigntime = Timer.Createtimer(assign_bot_time, CheckForBot);

        AudioClip clip = Resources.Load<AudioClip>("Audio/player_cards_spread");
        ATSoundManager.Instance.PlaySound(instance.commonAudioSource, clip, false, 0f);

        isBattleStarted = true;

        AudioClip clip2 = Resources.Load<AudioClip>("Audio/heartbeat");
        oppoentAudio = ATSoundManager.Instance.PlaySound(null, clip2, true, 0f);

        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.UINatigationController.topPanel.transform);

        matchMakingInfo.text = LocalizationManager.Instance.GetText("SearchingForOpponent").ToUpper();
    }

    /// <summary>
    /// Tears down a battle. It sets battlecomplete first so that any timer or coroutine that still
    /// fires finds the battle over. It then empties the hands, destroys card buttons, timers and
    /// sounds, and clears the score and parameter UI.
    /// </summary>
    public void ResetData(bool disabletutorial = true)
    {
        battlecomplete = true;

        playerCards.Cards.Clear();
        opponetCards.Cards.Clear();
        userCards.Clear();
        opponentCards.Clear();


        // Destroy takes effect at the end of the frame, so the children are still there while this
        // loop walks them.
        foreach (Transform card in PlayersConent)
        {
            Destroy(card.gameObject);
        }
        if (battleTime != null)
        {
            battleTime.DestroyTime();
        }

        if (botassigntime != null)
        {
            botassigntime.DestroyTime();
        }

        if (oppoentAudio != null)
        {
            Destroy(oppoentAudio.gameObject);
        }

        if (backgroudMusic != null)
        {
            Destroy(backgroudMusic.gameObject);
        }

        if (timer_audio != null)
        {
            Destroy(timer_audio.gameObject);
        }

        if (botruntime != null)
        {
            botruntime.DestroyTime();
        }

        PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.oppoenentCard, string.Empty, string.Empty, string.Empty, string.Empty);
        PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.userCard, string.Empty, string.Empty, string.Empty, string.Empty);

        PackwarsViewController.instance.runningViewPanel.LoadingTimer.SetActive(false);

        PackwarsViewController.instance.HidecardDetails();

        PackwarsViewController.instance.TweenLeftCard(true, true);
        PackwarsViewController.instance.TweenRightCard(true, true);

        CardConfimed.SetActive(false);
        warDetails.ClearGameStatus();
        // OnApplicationPause passes false, so the tutorial state is kept.
        if (disabletutorial)
        {
            tutorial.ResethightLightObjects();
            tutorial.DisableTutorial();
        }

        ClearRound();

        // Selected entries are collected first and reset in a second loop, so the dictionary is
        // not written while its Keys are being enumerated.
        List<GameObject> list = new List<GameObject>();

        foreach (GameObject card in cardParamters.Keys)
        {
            if (cardParamters[card] != CardParameter.None)
            {
                list.Add(card);
            }
        }

        for (int i = 0; i < list.Count; i++)
        {
            cardParamters[list[i]] = CardParameter.None;
        }
        UpdateParameter();
    }

    /// <summary>
    /// Fires when the matchmaking timeout ends. With no opponent connected, it marks a bot game and
    /// creates the battle, which leads to FetchCards and BotPlay.
    /// </summary>
    void CheckForBot()
    {
        if (!isConnected)
        {
            isBotPlaying = true;
            getBattleIDFromServer(string.Empty, string.Empty);
            ConnectionSetup.Getinstance().DestroyPreviousMatch();

            if (oppoentAudio != null)
            {
                Destroy(oppoentAudio.gameObject);
            }
            AudioClip clip2 = Resources.Load<AudioClip>("Audio/music_loop");
            if (backgroudMusic == null)
            {
                backgroudMusic = ATSoundManager.Instance.PlaySound(null, clip2, true, 0f);
            }
        }
    }

    private void SendMessageToNetwork(string dataRes, int channelId)
    {
        // Prefixes the payload with the channel and a slash, so channel 3 with the payload
        // id|p1|p2 is sent as 3/id|p1|p2. DataReceived splits on that first slash.
        string data = channelId + "/";

        data += dataRes;

        ConnectionSetup.Getinstance().SendMessageOverNetwork(data, 1, oppenetId);
    }

    public void SendMessageTemp()
    {
        SendMessageToNetwork(UnityEngine.Random.Range(0.001f, 1000f).ToString(), 0);
    }

    void CreateCards(Transform conent, PlayersCards m_cards, bool isPlayer = true)
    {
        for (int i = 0; i < m_cards.Cards.Count; i++)
        {
            CreateCard(m_cards.Cards[i], conent, isPlayer);
        }
    }

    /// <summary>
    /// Returns without creating anything once the battle has ended. Only player cards get a
    /// clickable button and a downloaded thumbnail.
    /// </summary>
    void CreateCard(string id, Transform conent, bool isPlayer = true, bool enablebuttonaction = true)
    {
        if (battlecomplete)
        {
            return;
        }
        if (enablebuttonaction)
        {
            enablebuttonaction = isPlayer;
        }

        GameObject card = Instantiate(Prefab, conent, false);

        Card temp_card = cards.data.cards.Find(x => x.c_id == id);

        if (temp_card == null)
        {
            temp_card = cards.data.cards.Find(x => x.c_id == id);
        }
        if (temp_card == null)
        {
            return;
        }
        // The object is named after the card id so that Removecard can find it by name later.
        card.name = temp_card.c_id;

        string path = System.IO.Path.GetFileName(temp_card.thmb_img);

        if (isPlayer)
        {
            // The download is saved in the Cards cache folder under the URL's file name. The card
            // check in the callback skips objects destroyed before the download finished, because
            // Unity's equality treats destroyed objects as null.
            GameManager.getInstance().DownloadFile(temp_card.thmb_img, Application.temporaryCachePath + "/Cards", path, QueuePriority.Medium, null, (Sprite sprite) =>
            {
                if (sprite != null && card != null)
                {
                    card.GetComponent<Image>().sprite = sprite;
                }
            });
        }

        card.GetComponent<CardsInfo>().cardId = id;
        card.GetComponent<Button>().interactable = enablebuttonaction;
    }

    /// <summary>
    /// Starts the image downloads for a hand without creating any objects, so the images are cached
    /// before the opponent's cards are shown.
    /// </summary>
    void DownloadCards(PlayersCards cards)
    {
        for (int i = 0; i < cards.Cards.Count; i++)
        {
            Card card = GetCardFromId(cards.Cards[i]);
            if (card != null)
            {
                string path = System.IO.Path.GetFileName(card.img);
                GameManager.getInstance().DownloadFile(card.thmb_img, Application.temporaryCachePath + "/Cards", path, QueuePriority.Medium, null, (Sprite sprite) =>
                {
                });
            }
        }
    }

    /// <summary>
    /// Destroys the hand button whose name equals the card id, if one exists under PlayersConent.
    /// </summary>
    void Removecard(string nameS)
    {
        if (PlayersConent.transform.Find(nameS))
        {
            Destroy(PlayersConent.transform.Find(nameS).gameObject);
        }
    }

    public void ShiftContentOfOpponent()
    {
        // Slides the opponent's card strip 248 units left over 0.5 s. tmpContentPosition keeps the
        // target, so repeated calls add up: 0, -248, -496 and so on.
        PackwarsViewController.instance.runningViewPanel.oppoentContent.DOLocalMoveX(tmpContentPosition.x - shiftValue, 0.5f);
        tmpContentPosition.x -= shiftValue;
    }

    /// <summary>
    /// Handles a tap on a hand card. It does nothing when it is not the local turn, after a card is
    /// locked in, with under two seconds left, or when the same card is tapped again. Otherwise it
    /// places the card and either opens parameter selection or, for an answering card, enables
    /// confirmation.
    /// </summary>
    public IEnumerator CardSelected(string cardid, GameObject card)
    {
        if (!myTurn)
        {
            yield break;
        }

        if (LockCard)
        {
            yield break;
        }
        if (battleTime != null)
        {
            if (battleTime.currenttime < 2.0f)
            {
                yield break;
            }
        }

        if (tutorial.currentstate == TutorialState.SecoundCardConfirm)
        {
            tutorial.DisableTutorial();
        }

        Card temp_card = cards.data.cards.Find(x => x.c_id == cardid);
        // The casts force a reference comparison, so only the very same Card object counts as a
        // repeat tap.
        if ((object)playerCard == (object)temp_card)
        {
            yield break;
        }
        playerCard = temp_card;

        // During the tutorial a tap only counts in the CardSelect step; playerCard is still
        // updated before this return.
        if (tutorial.ShowTutorialPackBattle() && tutorial.currentstate != TutorialState.CardSelect)
        {
            yield break;
        }

        bool showscoreboard = false;
        // No opponent card yet means this card opens the round and needs two parameters picked.
        // Otherwise the parameters are already fixed, so OK is enabled at once.
        if (opponentCard == null)
        {
            currentstate = CardState.Firstcard;
            showscoreboard = true;
        }
        else
        {
            currentstate = CardState.SecoundCard;
            CardConfimed.transform.Find("OkButton").GetComponent<Button>().interactable = true;
        }

        AudioClip placeClip = Resources.Load<AudioClip>("Audio/card_placemen_slot_appear");
        ATSoundManager.Instance.PlaySound(instance.commonAudioSource, placeClip, false, 0f);

        clip.wrapMode = WrapMode.Once;

        StartCoroutine(CardMovingAnimation(card));

        // The one-second wait lets the flying copy reach the slot before the card appears there.
        yield return new WaitForSeconds(1f);

        PackwarsViewController.instance.ApplyLeftCard(temp_card, showscoreboard);

        CardConfimed.SetActive(true);
        UpdateLeftCardResultText();
        infotex.text = string.Empty;

        if (tutorial.ShowTutorialPackBattle())
        {
            tutorial.ShowTutorial(TutorialState.ParamterSelect);
            battleTime.Pausetime();
        }
        yield return new WaitForSeconds(1f);
    }

    IEnumerator CardMovingAnimation(GameObject card)
    {
        // Animates a copy of the tapped card from its place to the slot at cardEndPos while
        // scaling it by 1.579 over 0.6 s. The copy is destroyed after one second; CardSelected
        // then shows the real card in the slot.
        float speed = 0.6f;
        yield return new WaitForSeconds(0.1f);
        GameObject cardItem = Instantiate(card, PackwarsViewController.instance.runningViewPanel.transform);
        cardItem.transform.SetAsLastSibling();
        cardItem.transform.position = card.transform.position;
        cardItem.transform.DOLocalMove(cardEndPos, speed, false);
        cardItem.GetComponent<RectTransform>().DOScale((new Vector3(1.579f, 1.579f, 1f)), speed);
        Destroy(cardItem, 1f);
    }

    Card GetCardFromId(string id)
    {
        // An unknown id triggers Debug.Break, which pauses play in the Editor, and null is
        // returned.
        Card cc = cards.data.cards.Find(x => x.c_id == id);
        if (cc == null)
        {
            Debug.Break();
        }

        return cc;
    }

    [ContextMenu("check")]
    public void PlayMyTurn()
    {
        // Auto-plays for the local player when the turn timer ends. It locks selection and picks a
        // card with PickCard. It then either opens the round with that card's two best parameters
        // (channel 2, then ResetTurn) or answers with it on the fixed parameters (channel 3).
        if (!myTurn)
        {
            return;
        }
        LockCard = true;

        // No opponent card means the local player is opening the round.
        if (opponentCard == null)
        {

            currentstate = CardState.Firstcard;
        }
        else
        {
            currentstate = CardState.SecoundCard;
        }

        CardConfimed.SetActive(false);
        CardParameter tempOne, tempTwo;
        string cardId;
        string json = PickCard(playerCards, out cardId, out tempOne, out tempTwo);
        playerCard = GetCardFromId(cardId);
        switch (currentstate)
        {
            case CardState.Firstcard:
                one = tempOne;
                two = tempTwo;
                if (isConnected)
                {
                    SendMessageToNetwork(json, 2);
                }
                ResetTurn();

                break;
            case CardState.SecoundCard:
                // For an answering card only the card id from PickCard is used; the parameters
                // stay the ones the opening card fixed.
                json = cardId + "|" + (int)one + "|" + (int)two;
                if (isConnected)
                {
                    SendMessageToNetwork(json, 3);
                }
                break;
        }

        CardConfimed.SetActive(false);

        PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.userCard, Getvalue(one, playerCard).ToString(), Getvalue(two, playerCard).ToString(), one.ToString(), two.ToString());
        SetLeftCard(playerCard.c_id, one, two, currentstate, false);
    }

    string PickBestCard(PlayersCards SelectedCards, out string bestcard, CardParameter c1, CardParameter c2)
    {
        // Chooses the answering card: the one with the highest sum on the two fixed parameters.
        // With hnds and pow fixed, a card with 50 and 30 (80) loses to one with 40 and 45 (85).
        // The strict comparison keeps the first card on a tie, and starting from -1 lets a card
        // scoring 0 still be chosen.
        string json = string.Empty;
        bestcard = string.Empty;
        Card cc = null;
        int bestValue = -1;
        for (int j = 0; j < SelectedCards.Cards.Count; j++)
        {
            cc = GetCardFromId(SelectedCards.Cards[j]);
            int tempBestValue = Getvalue(c1, cc) + Getvalue(c2, cc);
            if (tempBestValue > bestValue)
            {
                bestValue = tempBestValue;
                bestcard = SelectedCards.Cards[j];
            }
        }
        json = bestcard + "|" + (int)c1 + "|" + (int)c2;
        return json;
    }

    string PickCard(PlayersCards cardsselected, out string bestcard, out CardParameter c1, out CardParameter c2)
    {
        // Chooses an opening card and its two parameters. Each card is rated by the sum of its two
        // highest stats; with speed 80, strn 60, hnds 90, pow 40 and skl 70 the rating is 90 + 80
        // = 170. The highest rating wins, the first card on a tie, and that card's two highest
        // stats become c1 and c2, here hnds and then speed.
        string json = string.Empty;
        bestcard = string.Empty;
        int bestCard = -1;
        Card cc = null;
        c1 = CardParameter.None;
        c2 = CardParameter.None;
        List<int> tempValues = new List<int>();

        // An empty hand triggers Debug.Break, which pauses play in the Editor.
        if (cardsselected.Cards.Count <= 0)
        {
            Debug.Break();
        }

        for (int i = 0; i < cardsselected.Cards.Count; i++)
        {
            tempValues.Clear();

            cc = GetCardFromId(cardsselected.Cards[i]);

            tempValues.Add(cc.speed);
            tempValues.Add(cc.strn);
            tempValues.Add(cc.hnds);
            tempValues.Add(cc.pow);
            tempValues.Add(cc.skl);
            // Sorting in descending order puts the two largest stats at indexes 0 and 1.
            tempValues = tempValues.OrderByDescending(x => x).ToList();


            int tempCard = tempValues[0] + tempValues[1];

            if (tempCard > bestCard)
            {
                bestCard = tempCard;
                bestcard = cardsselected.Cards[i];
            }
        }

        cc = GetCardFromId(bestcard);

        Dictionary<CardParameter, int> dictValues = new Dictionary<CardParameter, int>();

        dictValues.Add(CardParameter.speed, cc.speed);
        dictValues.Add(CardParameter.strn, cc.strn);
        dictValues.Add(CardParameter.hnds, cc.hnds);
        dictValues.Add(CardParameter.pow, cc.pow);
        dictValues.Add(CardParameter.skl, cc.skl);

        // OrderByDescending is a stable sort, so parameters with equal values keep their order
        // from the dictionary.
        List<KeyValuePair<CardParameter, int>> tempList = dictValues.OrderByDescending(x => x.Value).ToList();

        // The first key goes to c1 and the second to c2, then the loop stops.
        for (int i = 0; i < tempList.Count; i++)
        {
            if (c1 == CardParameter.None)
            {
                c1 = tempList[i].Key;

            }
            else if (c2 == CardParameter.None)
            {

                c2 = tempList[i].Key;
                break;
            }
        }

        json = bestcard + "|" + (int)c1 + "|" + (int)c2;

        return json;
    }

    void PlayOpponentTurn()
    {
        // Makes the bot's move. With no local card on the table, the bot opens the round through
        // PickCard and passes the turn. Otherwise it answers through PickBestCard on the fixed
        // parameters, and SetRightCard scores the round.
        if (myTurn || battlecomplete)
        {
            return;
        }
        // A local card on the table means the local side already opened this round, so the bot
        // answers.
        if (playerCard == null)
        {
            currentstate = CardState.Firstcard;
        }
        else
        {
            currentstate = CardState.SecoundCard;
        }
        CardParameter temp0, temp1;
        string bestId = string.Empty;
        switch (currentstate)
        {
            case CardState.Firstcard:
                PickCard(opponetCards, out bestId, out temp0, out temp1);
                one = temp0;
                two = temp1;
                SetRightCard(bestId, one, two, currentstate);
                ResetTurn();
                // Both slots show the chosen parameter names without values until the answer
                // arrives.
                PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.oppoenentCard, string.Empty, string.Empty, one.ToString(), two.ToString());
                PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.userCard, string.Empty, string.Empty, one.ToString(), two.ToString());


                // In the tutorial the timer pauses while the hint for answering is shown.
                if (tutorial.ShowTutorialPackBattle())
                {
                    tutorial.ShowTutorial(TutorialState.SecoundCardConfirm);
                    battleTime.Pausetime();
                }
                break;
            case CardState.SecoundCard:
                PickBestCard(opponetCards, out bestId, one, two);
                SetRightCard(bestId, one, two, currentstate, true);
                PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.oppoenentCard, Getvalue(one, opponentCard).ToString(), Getvalue(two, opponentCard).ToString(), one.ToString(), two.ToString());
                break;
        }

        PackwarsViewController.instance.HidecardDetails();
    }

    private void UpdateProfileBGColor()
    {
        // On the local turn the player's panel is green and the opponent's blue. On the opponent's
        // turn the player's panel turns blue and the opponent's red.
        if (myTurn)
        {
            PackwarsViewController.instance.runningViewPanel.playerProfileBG.color = new Color32(20, 236, 50, 255);
            PackwarsViewController.instance.runningViewPanel.opponentProfileBG.color = new Color32(0, 194, 255, 255);
            PackwarsViewController.instance.runningViewPanel.playerGlow.color = Color.green;
        }
        else
        {
            PackwarsViewController.instance.runningViewPanel.playerProfileBG.color = new Color32(0, 194, 255, 255);
            PackwarsViewController.instance.runningViewPanel.opponentProfileBG.color = new Color32(253, 0, 23, 255);
            PackwarsViewController.instance.runningViewPanel.playerGlow.color = Color.red;
        }
    }

    private void SetGameCompleteMessage(BattleStatus _status)
    {
        // Shows the round result banner: green text for a won round, red text with the opponent's
        // name for a lost one, and white text on blue for a draw.
        wonMessage.SetActive(true);
        switch (_status)
        {
            case BattleStatus.Won:
                wonMessage.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("YouwonthisRound");
                wonMessage.GetComponent<Image>().color = Color.black;
                wonMessage.transform.Find("Text").GetComponent<Text>().color = Color.green;
                break;
            case BattleStatus.Loss:
                wonMessage.transform.Find("Text").GetComponent<Text>().text = string.Empty + opponentNickName.ToUpper() + " " + LocalizationManager.Instance.GetText("WonThisRound");
                wonMessage.GetComponent<Image>().color = Color.black;
                wonMessage.transform.Find("Text").GetComponent<Text>().color = Color.red;
                break;
            case BattleStatus.Draw:
                wonMessage.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("ItsDraw");
                wonMessage.GetComponent<Image>().color = Color.blue;
                wonMessage.transform.Find("Text").GetComponent<Text>().color = Color.white;
                break;
        }
    }

    public void CardConfirmed()
    {
        // Handles the OK button. For an opening card it reads the two selected parameters, stops
        // if fewer than two are chosen, passes the turn and sends channel 2. For an answering card
        // it sends channel 3. SetLeftCard then shows the card and, for an answer, scores the
        // round.
        if (timer_audio != null)
        {
            toAddTimer = false;
            Destroy(timer_audio.gameObject);
        }
        switch (currentstate)
        {
            case CardState.Firstcard:
                one = CardParameter.None;
                two = CardParameter.None;
                // The first two selected buttons, in the dictionary's enumeration order, become
                // one and two.
                foreach (GameObject card in cardParamters.Keys)
                {
                    if (cardParamters[card] != CardParameter.None)
                    {
                        if (one == CardParameter.None)
                        {
                            one = cardParamters[card];
                            continue;
                        }
                        else if (two == CardParameter.None)
                        {
                            two = cardParamters[card];
                            break;
                        }
                    }
                }

                // Confirmation needs two parameters; with fewer, nothing is sent and the turn
                // stays with the local player.
                if (one == CardParameter.None || two == CardParameter.None)
                {
                    return;
                }
                // ResetTurn runs before SetLeftCard below, so myTurn is already false and the new
                // timer belongs to the opponent by the time the card is shown.
                ResetTurn();
                LockCard = true;
                {
                    string json = playerCard.c_id + "|" + (int)one + "|" + (int)two;
                    SendMessageToNetwork(json, 2);
                }
                break;
            case CardState.SecoundCard:
                {
                    string json = playerCard.c_id + "|" + (int)one + "|" + (int)two;
                    SendMessageToNetwork(json, 3);
                    PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.oppoenentCard, Getvalue(one, opponentCard).ToString(), Getvalue(two, opponentCard).ToString(), one.ToString(), two.ToString());
                }
                break;
        }

        SetLeftCard(playerCard.c_id, one, two, currentstate, false);
        clip.wrapMode = WrapMode.Loop;
        LockCard = true;

        AudioClip confirmClip = Resources.Load<AudioClip>("Audio/confirm_selected_card");
        ATSoundManager.Instance.PlaySound(instance.commonAudioSource, confirmClip, false, 0f);

        tutorial.DisableTutorial();

        // A tutorial step may have paused the turn timer, so it is resumed here.
        battleTime.Resumetime();


    }

    void SetLeftCard(string cardId, CardParameter paramter1, CardParameter paramter2, CardState statusBattle, bool showscorePlanel = true, bool showtotalscore = true)
    {
        // Places a local card and makes its parameters the round's parameters. An opening card
        // leaves the next-card tween on for the opponent's answer; an answering card triggers
        // CalculateScore.
        Card card = GetCardFromId(cardId);
        playerCard = card;
        one = paramter1;
        two = paramter2;
        currentstate = statusBattle;

        if (card != null)
        {
            PackwarsViewController.instance.ApplyLeftCard(card, showscorePlanel);

            CardConfimed.SetActive(false);
            playerCardNameText.text = card.Card_Full_Name.ToUpper();
        }
        if (showtotalscore)
        {
            UpdateLeftCardResultText();
        }
        // An answering card completes the round, so the round is scored here.
        if (currentstate == CardState.SecoundCard)
        {
            CalculateScore();
            PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.oppoenentCard, Getvalue(one, opponentCard).ToString(), Getvalue(two, opponentCard).ToString(), one.ToString(), two.ToString());
        }
        bool show_next_card = false;
        if (currentstate == CardState.Firstcard)
        {
            show_next_card = true;
            PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.oppoenentCard, string.Empty, string.Empty, one.ToString(), two.ToString());
        }
        infotex.text = string.Empty;
        PackwarsViewController.instance.TweenRightCard(false, show_next_card);
    }

    void SetRightCard(string cardId, CardParameter paramter1, CardParameter paramter2, CardState status, bool showtotalscore = false)
    {
        // Places the opponent's card and makes its parameters the round's parameters. For an
        // opening card the local card slot is tweened in for the answer; for an answering card the
        // round is scored.
        Card card = GetCardFromId(cardId);

        one = paramter1;
        two = paramter2;
        opponentCard = card;
        currentstate = status;
        // The right total is computed here with the new parameters, before the card is shown.
        UpdateRightCardResultText();

        bool show_next_card = false;
        if (currentstate == CardState.Firstcard)
        {
            show_next_card = true;
        }

        if (card != null)
        {
            PackwarsViewController.instance.ApplyRightCard(opponentCard, true);
            if (showtotalscore)
            {
                UpdateRightCardResultText();
            }
        }
        PackwarsViewController.instance.TweenRightCard(false, false);
        PackwarsViewController.instance.TweenLeftCard(false, show_next_card);

        // An answering card from the opponent completes the round, so it is scored here.
        if (currentstate == CardState.SecoundCard)
        {
            CalculateScore();
        }
        infotex.text = string.Empty;
    }

    void CalculateScore()
    {

        // Scores a completed round by summing each card's values on one and two. Speed 80 + hnds
        // 90 = 170 against 75 + 95 = 170 is a draw. A higher local sum is a win, with the player
        // card's user id as winner; a lower one is a loss, with the opponent card's. It then logs
        // the round, records it in warDetails and stops the turn and bot timers.
        int valueCard1 = 0;
        int valueCard2 = 0;

        valueCard1 += Getvalue(one, playerCard);
        valueCard1 += Getvalue(two, playerCard);

        valueCard2 += Getvalue(one, opponentCard);
        valueCard2 += Getvalue(two, opponentCard);

        PackwarsViewController.instance.HidecardDetails();

        PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.userCard, Getvalue(one, playerCard).ToString(), Getvalue(two, playerCard).ToString(), one.ToString(), two.ToString());
        PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.userCard, Getvalue(one, playerCard).ToString(), Getvalue(two, playerCard).ToString(), one.ToString(), two.ToString());
        PackwarsViewController.instance.runningViewPanel.LoadingTimer.SetActive(false);

        BattleStatus status;
        // DRAW is the winner id sent for a tied round.
        string winnerId = "DRAW";
        if (valueCard1 == valueCard2)
        {
            status = BattleStatus.Draw;
        }
        else if (valueCard1 > valueCard2)
        {
            status = BattleStatus.Won;
            winnerId = playerCard.u_id;
        }
        else
        {
            status = BattleStatus.Loss;
            winnerId = this.opponentCard.u_id;
        }

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("RoundStatus", status.ToString());
        dict.Add("playedWith", playedWith);
        dict.Add("battleID", this.battleID);
        dict.Add("attribute1", this.one.ToString());
        dict.Add("attribute2", this.two.ToString());

        AnalyticsManager.FireAnalyticsEvent("BattleRound", dict);

        // Only the server posts the round to the API. The client learns the result from the
        // channel 8 message that ExchangeCards sends after a successful post.
        bool isOpponent = ConnectionSetup.Getinstance().isServer;
        if (ConnectionSetup.Getinstance().isServer)
            ExchangeCards(battleID, "cards_distributed", playerCard, opponentCard, one.ToString(), two.ToString(), winnerId, isOpponent, status);
        warDetails.RoundStatus(playerCard, opponentCard, one, two, Getvalue(one, playerCard), Getvalue(two, playerCard), Getvalue(one, opponentCard), Getvalue(two, opponentCard), status);

        if (timer_audio != null)
        {
            Destroy(timer_audio.gameObject);
        }
        // The round is over, so the turn timer is stopped until ResetTurn starts a new one.
        if (battleTime != null)
        {
            battleTime.DestroyTime();
        }
        if (botruntime != null)
        {
            botruntime.DestroyTime();
        }
    }

    public string GetShortKeyCardParameter(string shortKey)
    {
        // Maps a parameter name to its localized label. pow is shown under the defense key and
        // hnds under the shooting key; any other name gives an empty string.
        switch (shortKey)
        {
            case "pow":
                return LocalizationManager.Instance.GetText("defense").ToUpper();

            case "skl":
                return LocalizationManager.Instance.GetText("Skill").ToUpper();

            case "speed":
                return LocalizationManager.Instance.GetText("Speed").ToUpper();

            case "strn":
                return LocalizationManager.Instance.GetText("Strength").ToUpper();

            case "hnds":
                return LocalizationManager.Instance.GetText("shooting").ToUpper();

        }

        return string.Empty;
    }

    IEnumerator StartNewRound(BattleStatus statusBattle)
    {
        // Plays out the end of a round and sets up the next. The winner's card glows (any status
        // other than Won lights the opponent's), the banner shows for three seconds and the
        // opponent strip shifts. Then myTurn is flipped and ResetTurn flips it back, so the side
        // that answered the last round leads the next one.
        PackwarsViewController.instance.runningViewPanel.ResetPositionForHeader();

        PackwarsViewController.instance.LoadVsAnimation();
        Destroy(PackwarsViewController.instance.vs, 1.5f);

        if (statusBattle == BattleStatus.Won)
        {
            PackwarsViewController.instance.userCard.transform.Find("glow").gameObject.SetActive(true);
        }

        else
        {
            PackwarsViewController.instance.oppoenentCard.transform.Find("glow").gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(2.0f);
        OpponentCardNameText.text = string.Empty;
        playerCardNameText.text = string.Empty;

        this.SetGameCompleteMessage(statusBattle);

        this.ShiftContentOfOpponent();
        PackwarsViewController.instance.ShowWonAnimation(statusBattle);
        yield return new WaitForSeconds(3.0f);


        PackwarsViewController.instance.userCard.transform.Find("glow").gameObject.SetActive(false);
        leftCard_totalScore.transform.Find("glow").gameObject.SetActive(false);

        PackwarsViewController.instance.oppoenentCard.transform.Find("glow").gameObject.SetActive(false);
        rightCard_totalScore.transform.Find("glow").gameObject.SetActive(false);

        PackwarsViewController.instance.HideScoreOnCard(PackwarsViewController.instance.userCard);
        PackwarsViewController.instance.HideScoreOnCard(PackwarsViewController.instance.oppoenentCard);
        // Trace: after an answer the answering side holds myTurn true. This flip makes it false
        // and ResetTurn makes it true again, so that side leads.
        myTurn = !myTurn;

        ResetTurn();
        // InitGame clears all parameter selections for the new round.
        InitGame();

        UpdateScoreText();
        wonMessage.SetActive(false);
        // The played card was destroyed before this coroutine started, and the five seconds of
        // waits let that take effect, so an empty hand container here means every card has been
        // played.
        if (PlayersConent.transform.childCount == 0)
        {
            StartCoroutine(GameComplete());
        }

        if (myTurn)
        {
            infotex.text = LocalizationManager.Instance.GetText("PlaceACard").ToUpper();
            PackwarsViewController.instance.ResetCard(true, PackwarsViewController.instance.userCard.transform);
        }
        else
        {
            PackwarsViewController.instance.ResetCard(true, PackwarsViewController.instance.oppoenentCard.transform);
            infotex.text = LocalizationManager.Instance.GetText("WaitingFor").ToUpper() + " " + opponentNickName.ToUpper() + " " + LocalizationManager.Instance.GetText("ToPlaceaCard");
        }
        // ClearRound comes last, so the new round starts with no card on either side.
        ClearRound();
    }

    void getSummary()
    {
        GameManager.getInstance().apiHandler.BattleSummary(true, battleID, (_isSuccess, resultData) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (this != null)
                {
                    if (_isSuccess)
                    {
                        StartCoroutine(GameComplete());
                    }
                    else
                    {
                        StartCoroutine(GameComplete());
                    }
                }
            });
        });
    }

    IEnumerator GameComplete()
    {
        // Ends the battle. It stops the music and timers, marks the battle complete, shows the
        // summary, lets the server mark the battle ended, closes the match and hides the running
        // view, then resets both cards after three seconds.
        if (backgroudMusic != null)
        {
            Destroy(backgroudMusic.gameObject);
        }
        PackwarsViewController.instance.runningViewPanel.ResetTextValue();
        PackwarsViewController.instance.runningViewPanel.LoadingTimer.SetActive(false);
        if (battleTime != null)
        {
            battleTime.DestroyTime();
        }
        // Set before the summary so that no later ResetTurn can start another turn.
        battlecomplete = true;

        if (botruntime != null)
        {
            botruntime.DestroyTime();
        }
        BattleSummary(warDetails);
        // Only the server, which created the battle, marks it ended.
        if (ConnectionSetup.Getinstance().isServer)
        {
            UpdateBattle(battleID, "ended");
        }

        ConnectionSetup.Getinstance().DestroyPreviousMatch();
        tabs[1].SetActive(false);
        Destroy(turnArrow);
        yield return new WaitForSeconds(3);
        PackwarsViewController.instance.ResetBothCards();
        if (battleTime != null)
        {
            battleTime.DestroyTime();
        }
        isBattleStarted = false;
    }

    string CheckString(int number)
    {
        // Gives the singular label for exactly one round and the uppercased plural otherwise, so 3
        // wins are shown as 3 followed by the plural.
        string text;
        if (number == 1)
        {
            text = LocalizationManager.Instance.GetText("Round");
        }
        else
        {
            text = LocalizationManager.Instance.GetText("Rounds").ToUpper();
        }
        return text;
    }

    public void BattleSummary(WarDetails _warDetails, bool responce = false)
    {
        // Builds the end-of-battle popup from warDetails. Won and drawn rounds go in the user
        // column and lost rounds in the opponent column, the header colour follows wins against
        // losses, and an empty column is hidden. Nothing is shown when no round was recorded.
        if (_warDetails.rounds.Count <= 0)
        {
            return;
        }
        // The stored battle id is removed once the battle has a summary.
        PlayerPrefs.DeleteKey("Bid_packWar");
        GameObject battleLost = Instantiate(battleLostPrefab, GameObject.Find("TopCanvas").transform, false);
        var _header = battleLost.transform.Find("BackGround/headerglow").gameObject.GetComponent<Image>();
        // With responce true the Battle Again button is hidden.
        if (responce)
        {
            battleLost.transform.Find("BackGround/Panel/BattleAgain_Button").gameObject.SetActive(false);
        }

        battleLost.transform.SetAsLastSibling();
        for (int i = 0; i < _warDetails.rounds.Count; i++)
        {
            if (_warDetails.rounds[i].gameStatus == BattleStatus.Won)
            {
                CreateSummaryCard(_warDetails.rounds[i], battleLost.transform.Find("BackGround/userscards/Viewport/Content").transform);
            }
            else if (_warDetails.rounds[i].gameStatus == BattleStatus.Loss)
            {
                CreateSummaryCard(_warDetails.rounds[i], battleLost.transform.Find("BackGround/opponentcards/Viewport/Content").transform);
            }
            else if (_warDetails.rounds[i].gameStatus == BattleStatus.Draw)
            {
                CreateSummaryCard(_warDetails.rounds[i], battleLost.transform.Find("BackGround/userscards/Viewport/Content").transform);
            }
        }

        if (_warDetails.winRounds > _warDetails.lostRounds)
        {
            _header.color = winColor;
            battleLost.transform.Find("BackGround/TitleText").gameObject.GetComponent<Text>().text = LocalizationManager.Instance.GetText("BattleSummaryYouWon").ToUpper();
        }
        else if (_warDetails.winRounds < _warDetails.lostRounds)
        {
            _header.color = lostColor;
            battleLost.transform.Find("BackGround/TitleText").gameObject.GetComponent<Text>().text = LocalizationManager.Instance.GetText("BattleSummaryYouLost").ToUpper();
        }
        else
        {
            _header.color = drawColor;
            battleLost.transform.Find("BackGround/TitleText").gameObject.GetComponent<Text>().text = LocalizationManager.Instance.GetText("BattleSummaryGameDraw").ToUpper();
        }

        // With no losses the opponent column is hidden and the popup shrinks. This check comes
        // first, so a battle of only draws also takes this branch.
        if (_warDetails.lostRounds == 0)
        {
            battleLost.transform.Find("BackGround/opponentcards").gameObject.SetActive(false);
            battleLost.transform.Find("BackGround/Down_Seperator").gameObject.SetActive(false);
            battleLost.transform.Find("BackGround").GetComponent<RectTransform>().sizeDelta = battleLostSqueezeSize;
            battleLost.transform.Find("BackGround/userscards/PackwarsItem/Text").GetComponent<Text>().text = _warDetails.winRounds + " " + CheckString(_warDetails.winRounds);
        }
        else if (_warDetails.winRounds == 0 && _warDetails.drawRounds == 0)
        {
            // With only losses, the user column is hidden and the opponent column and separator
            // move into its place.
            battleLost.transform.Find("BackGround/userscards").gameObject.SetActive(false);
            battleLost.transform.Find("BackGround").GetComponent<RectTransform>().sizeDelta = battleLostSqueezeSize;
            battleLost.transform.Find("BackGround/opponentcards/PackwarsItem/Text").GetComponent<Text>().text = _warDetails.lostRounds + " " + CheckString(_warDetails.lostRounds);
            battleLost.transform.Find("BackGround/opponentcards").GetComponent<RectTransform>().anchoredPosition = battleLostShift;
            battleLost.transform.Find("BackGround/Down_Seperator").GetComponent<RectTransform>().anchoredPosition = sapretorShift;
        }
        else
        {
            battleLost.transform.Find("BackGround/opponentcards/PackwarsItem/Text").GetComponent<Text>().text = _warDetails.lostRounds + " " + CheckString(_warDetails.lostRounds);
            battleLost.transform.Find("BackGround/userscards/PackwarsItem/Text").GetComponent<Text>().text = _warDetails.winRounds + " " + CheckString(_warDetails.winRounds);
        }
        // The popup is captured by the listeners so that each button can destroy it.
        battleLost.transform.Find("BackGround/Panel/Close_Button").gameObject.GetComponent<Button>().onClick.AddListener(() => CloseBattlePopUp(battleLost, responce));
        battleLost.transform.Find("BackGround/Panel/BattleAgain_Button").gameObject.GetComponent<Button>().onClick.AddListener(() => BattleAgain(battleLost, responce));

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("BattleCompleted", "YES");
        dict.Add("playedWith", playedWith);
        dict.Add("battleID", this.battleID);
        dict.Add("won", _warDetails.winRounds);
        dict.Add("lost", _warDetails.lostRounds);
        AnalyticsManager.FireAnalyticsEvent("PackBattleCompletion", dict);

        AnalyticsManager.FireActivity("PackBattle_Summary");
        AnalyticsManager.FirePage("PackBattleSummary");

    }

    public void SwitchScreen(GameObject obj)
    {
        // Flips a summary card between its two faces. It toggles the animator bool Value and fires
        // Front when Value was true, or Back when it was false.
        isBack = obj.GetComponent<Animator>().GetBool(Animator.StringToHash("Value"));
        obj.GetComponent<Animator>().SetBool("Value", !isBack);
        if (isBack)
        {
            obj.GetComponent<Animator>().SetTrigger("Front");
        }
        else{
            obj.GetComponent<Animator>().SetTrigger("Back");
        }

    }

    void CreateSummaryCard(TurnDetails roundDetail, Transform content)
    {

        // Adds one round to a summary column. A draw shows a plain card with the draw mark and the
        // player's image. A win or loss shows both cards with the round's parameters, values and
        // totals, flips when tapped, and is inserted first, so later rounds come before earlier
        // ones.
        if (roundDetail.gameStatus == BattleStatus.Draw)
        {
            GameObject card = Instantiate(Prefab, content, false);
            card.transform.Find("DrawImage").gameObject.SetActive(true);
            string path = System.IO.Path.GetFileName(roundDetail.playerCard.thmb_img);
            GameManager.getInstance().DownloadFile(roundDetail.playerCard.thmb_img, Application.temporaryCachePath + "/Cards", path, QueuePriority.Medium, null, (Sprite sprite) =>
            {
                if (sprite != null && card != null)
                {
                    card.GetComponent<Image>().sprite = sprite;
                }
            });
        }
        else
        {
            GameObject summaryCard = Instantiate(summaryPrefab, content, false);
            summaryCard.transform.SetAsFirstSibling();
            summaryCard.transform.Find("bg1/cardback1/skill1/skillText").GetComponent<Text>().text = GetShortKeyCardParameter(roundDetail.parameter_1.ToString());
            summaryCard.transform.Find("bg1/cardback1/skill2/skillText").GetComponent<Text>().text = GetShortKeyCardParameter(roundDetail.parameter_2.ToString());
            summaryCard.transform.Find("bg1/cardback1/attt1/value").GetComponent<Text>().text = roundDetail.player_value1.ToString();
            summaryCard.transform.Find("bg1/cardback1/attt2/value").GetComponent<Text>().text = roundDetail.player_value2.ToString();
            summaryCard.transform.Find("bg1/cardback1/totalText/totalvalue").GetComponent<Text>().text = (roundDetail.player_value1 + roundDetail.player_value2).ToString();
            summaryCard.transform.Find("bg2/cardback2/skill1/skillText").GetComponent<Text>().text = GetShortKeyCardParameter(roundDetail.parameter_1.ToString());
            summaryCard.transform.Find("bg2/cardback2/skill2/skillText").GetComponent<Text>().text = GetShortKeyCardParameter(roundDetail.parameter_2.ToString());
            summaryCard.transform.Find("bg2/cardback2/attt1/value").GetComponent<Text>().text = roundDetail.opponent_value1.ToString();
            summaryCard.transform.Find("bg2/cardback2/attt2/value").GetComponent<Text>().text = roundDetail.opponent_value2.ToString();
            summaryCard.transform.Find("bg2/cardback2/totalText/totalvalue").GetComponent<Text>().text = (roundDetail.opponent_value1 + roundDetail.opponent_value2).ToString();
            // A win marks the opponent side, bg2, and a loss marks the player side, bg1.
            if (roundDetail.gameStatus == BattleStatus.Won)
            {
                summaryCard.transform.Find("bg2/wonsymbol").gameObject.SetActive(true);
            }
            else if (roundDetail.gameStatus == BattleStatus.Loss)
            {
                summaryCard.transform.Find("bg1/lostsymbol").gameObject.SetActive(true);
            }
            summaryCard.GetComponent<Button>().onClick.AddListener(() => { SwitchScreen(summaryCard); });
            DownloadSummaryImage(summaryCard, roundDetail);
        }
    }

    void DownloadSummaryImage(GameObject obj, TurnDetails roundDetail)
    {
        // Loads the two card images into bg1 and bg2. Each callback checks that the card still
        // exists, because the popup may be closed before the downloads end.
        string path = System.IO.Path.GetFileName(roundDetail.playerCard.thmb_img);
        GameManager.getInstance().DownloadFile(roundDetail.playerCard.thmb_img, Application.temporaryCachePath + "/Cards", path, QueuePriority.Medium, null, (Sprite sprite) =>
        {
            if (sprite != null && obj != null)
            {
                obj.transform.Find("bg1/card1").GetComponent<Image>().sprite = sprite;
            }
        });

        string path1 = System.IO.Path.GetFileName(roundDetail.opponentCard.thmb_img);
        GameManager.getInstance().DownloadFile(roundDetail.opponentCard.thmb_img, Application.temporaryCachePath + "/Cards", path1, QueuePriority.Medium, null, (Sprite sprite) =>
        {
            if (sprite != null && obj != null)
            {
                obj.transform.Find("bg2/card2").GetComponent<Image>().sprite = sprite;
            }
        });
    }

    void CloseBattlePopUp(GameObject obj, bool responce)
    {
        // Closes the summary and returns to the battle home tab with the tab bar restored.
        if (obj != null)
        {
            Destroy(obj);
        }
        PackwarsViewController.instance.Createuserpanel();
        UIManager.Instance.UINatigationController.DismissAllSubviews(null);
        PackwarsViewController.instance.transform.Find("TabBar_Buttons_Panel").gameObject.SetActive(true);
        this.tabs[0].SetActive(true);
        CheckBackGroundPopUp(responce);
    }

    void CheckBackGroundPopUp(bool responce)
    {
        // When responce is false, an alert still open, found by its clone name, is dismissed
        // through its left button.
        GameObject backgroudPopup = GameManager.getInstance().sceneHandler.topCanvas.gameObject;
        if (!responce)
        {
            GameObject internetPopUp = GameObject.Find("AlertView(Clone)");

            if (internetPopUp != null)
            {
                UIManager.Instance.UINatigationController.DismissAllSubviews();
                internetPopUp.GetComponent<AlertView>().LeftButtonAction();
            }
        }
    }

    void BattleAgain(GameObject obj, bool responce)
    {
        // Closes the summary and opens the store; battleDivenFrom records that the next battle
        // comes from this button.
        if (obj != null)
        {
            Destroy(obj);
        }
        tabs[0].SetActive(false);
        UIManager.Instance.UINatigationController.DismissAllSubviews(null);
        CheckBackGroundPopUp(responce);
        PackwarsViewController.instance.ShowStore();
        battleDivenFrom = "BattleAgain";
    }

    public CardParameter GetType(int value, Card c)
    {
        CardParameter card = CardParameter.None;
        if (value == c.skl)
        {
            card = CardParameter.skl;
        }
        if (value == c.speed)
        {
            card = CardParameter.speed;
        }

        if (value == c.hnds)
        {
            card = CardParameter.hnds;
        }

        if (value == c.strn)
        {
            card = CardParameter.strn;
        }
        if (value == c.pow)
        {
            card = CardParameter.pow;
        }
        return card;
    }

    public int Getvalue(CardParameter p, Card c)
    {
        // Returns the card's stat for the parameter. None gives 0, which is why totals read 0
        // before any parameters are chosen.
        int value = 0;

        switch (p)
        {
            case CardParameter.hnds:
                value = c.hnds;
                break;
            case CardParameter.pow:
                value = c.pow;
                break;
            case CardParameter.skl:
                value = c.skl;
                break;
            case CardParameter.speed:
                value = c.speed;
                break;
            case CardParameter.strn:
                value = c.strn;
                break;
        }

        return value;
    }

    public void ParameterSelected(GameObject p)
    {
        // In the tutorial only the ParamterSelect step accepts parameter taps.
        if (tutorial.ShowTutorialPackBattle() && tutorial.currentstate != TutorialState.ParamterSelect)
        {
            return;
        }
        // Tapping a selected button clears it. Tapping an unselected one when two are already
        // chosen first clears the earliest selected in enumeration order, so at most two stay
        // selected.
        if (cardParamters[p] != CardParameter.None)
        {
            cardParamters[p] = CardParameter.None;
            UpdateParameter();
        }
        else
        {
            int selectedCount = 0;
            foreach (GameObject card in cardParamters.Keys)
            {
                if (cardParamters[card] != CardParameter.None)
                {
                    selectedCount++;
                }
            }

            if (selectedCount >= 2)
            {
                foreach (GameObject card in cardParamters.Keys)
                {
                    if (cardParamters[card] != CardParameter.None)
                    {
                        cardParamters[card] = CardParameter.None;
                        // The break right after the write ends the enumeration, so the loop does
                        // not continue over the changed dictionary.
                        break;
                    }
                }
            }
            {
                // The button's name is parsed as the CardParameter; Enum.Parse throws if it is not
                // one of the enum's names.
                CardParameter value = (CardParameter)Enum.Parse(typeof(CardParameter), p.name);
                cardParamters[p] = value;
                UpdateParameter();
                GameManager.getInstance().soundManager.PlaySound(ESoundEffect.generic_tab_2);

                AudioClip clip = Resources.Load<AudioClip>("Audio/confirm_selected_card");
                ATSoundManager.Instance.PlaySound(instance.commonAudioSource, clip, false, 0f);
            }
        }


    }

    void UpdateParameter()
    {
        // Redraws every parameter button as selected or not and enables OK only when exactly two
        // are selected. Through UpdateScoreText it also copies the selection into one and two.
        int selectedCount = 0;
        // Unselected buttons get the 370 by 62 select button and selected ones the 370 by 128
        // button.
        Vector2 b_selectedButton = new Vector2(370, 62);
        Vector2 b_selectButton = new Vector2(370, 128);
        foreach (GameObject card in cardParamters.Keys)
        {
            if (cardParamters[card] == CardParameter.None)
            {
                card.GetComponent<Image>().sprite = cardDetails[3];
                card.transform.Find("SelectButton").gameObject.GetComponent<Image>().sprite = cardDetails[2];
                card.transform.Find("SelectButton").gameObject.GetComponent<RectTransform>().sizeDelta = b_selectedButton;
                card.transform.Find("SelectImage").gameObject.GetComponent<Image>().sprite = cardDetails[5];
                card.transform.Find("SelectImage/SelectText").gameObject.GetComponent<Text>().text = LocalizationManager.Instance.GetText("keySelect").ToUpper();
                card.transform.Find("SelectImage/SelectText").gameObject.GetComponent<Text>().color = Color.white;
                card.transform.Find("Text").gameObject.GetComponent<Text>().color = new Color32(32, 83, 169, 255);
            }
            else
            {
                card.GetComponent<Image>().sprite = cardDetails[0];
                card.transform.Find("SelectButton").gameObject.GetComponent<Image>().sprite = cardDetails[1];
                card.transform.Find("SelectButton").gameObject.GetComponent<RectTransform>().sizeDelta = b_selectButton;
                card.transform.Find("SelectImage").gameObject.GetComponent<Image>().sprite = cardDetails[4];
                card.transform.Find("SelectImage/SelectText").gameObject.GetComponent<Text>().text = LocalizationManager.Instance.GetText("selected").ToUpper();
                card.transform.Find("SelectImage/SelectText").gameObject.GetComponent<Text>().color = Color.white;
                card.transform.Find("Text").gameObject.GetComponent<Text>().color = new Color32(32, 83, 169, 255);
                selectedCount++;
            }
        }
        if (selectedCount == 2)
        {
            CardConfimed.transform.Find("OkButton").GetComponent<Button>().interactable = true;
            // In the tutorial, picking the second parameter moves to the confirm hint and pauses
            // the timer.
            if (tutorial.ShowTutorialPackBattle())
            {
                tutorial.ShowTutorial(TutorialState.CardConfirm);
                battleTime.Pausetime();
            }
        }
        else
        {
            CardConfimed.transform.Find("OkButton").GetComponent<Button>().interactable = false;
        }

        UpdateScoreText();
    }

    IEnumerator AnimateScore()
    {
        if (one != CardParameter.None && two != CardParameter.None)
        {
            foreach (GameObject item in cardParamters.Keys)
            {
                if (cardParamters[item] == CardParameter.None)
                {
                    item.GetComponent<Image>().DOFade(0.5f, 0.5f).SetLoops(1, LoopType.Restart);
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }
    }
    void UpdateScoreText()
    {
        // Sets one and two to the first two selected parameters, or to None, and refreshes the
        // left total. It returns early if the view controller is not there yet.
        if (PackwarsViewController.instance == null)
        {
            return;
        }
        one = CardParameter.None;
        two = CardParameter.None;


        foreach (GameObject card in cardParamters.Keys)
        {
            if (cardParamters[card] != CardParameter.None)
            {
                if (one == CardParameter.None)
                {
                    one = cardParamters[card];
                    continue;
                }
                else if (two == CardParameter.None)
                {
                    two = cardParamters[card];
                    break;
                }
            }
        }
        UpdateLeftCardResultText();

    }

    public void UpdateLeftCardResultText()
    {
        // Shows the local card's values on the chosen parameters and their total. The values
        // default to "0", so with speed 80 and hnds 90 chosen the total reads 170, and with only
        // one parameter chosen the total is left blank.
        string temp1 = "0";
        string temp2 = "0";
        string temp3 = string.Empty;
        string temp4 = string.Empty;
        if (playerCard != null)
        {
            if (Getvalue(one, playerCard) > 0)
            {
                temp1 = Getvalue(one, playerCard).ToString();
            }
            if (Getvalue(two, playerCard) > 0)
            {
                temp2 = Getvalue(two, playerCard).ToString();
            }
            if (this.one != CardParameter.None)
            {
                temp3 = one.ToString();
            }
            if (this.two != CardParameter.None)
            {
                temp4 = two.ToString();
            }
            PackwarsViewController.instance.ShowScoreOnCard(PackwarsViewController.instance.userCard, temp1, temp2, temp3, temp4);
        }
        if (one == CardParameter.None || two == CardParameter.None)
        {
            leftCard_TotalText.text = string.Empty;
        }
        else
        {
            leftCard_TotalText.text = LocalizationManager.Instance.GetText("Total").ToUpper() + " " + (int.Parse(temp1) + int.Parse(temp2));
        }
    }

    void UpdateRightCardResultText()
    {
        // Shows the opponent card's total on the current parameters. It returns when no opponent
        // card has been placed.
        if (opponentCard == null)
        {
            return;
        }
        rightCard_totalScore.SetActive(true);
        int temp1 = Getvalue(one, opponentCard);
        int temp2 = Getvalue(two, opponentCard);

        rightCard_TotalText.text = LocalizationManager.Instance.GetText("Total").ToUpper() + " " + (temp1 + temp2);
    }

    public void DeslectCard()
    {
        Card.gameObject.SetActive(false);
    }

    void RemoveCard()
    {
        Card.gameObject.SetActive(false);
    }


    public void Ping()
    {
        SendMessageToNetwork("connected to" + oppenetId, 5);
    }

    void createBattle(string userOne = null, string userTwo = null, string u_one_id = null, string u_two_id = null, string packMetaId = null, string Brand = null)
    {
        // Asks the API to create the battle, with this side as user one. A bot game sends bot 1
        // instead of the opponent's pack and user ids. On success with a non-empty id it stores
        // the id, shares it on channel 7 with a real opponent and fetches the cards; on failure it
        // returns to the battle screen with an alert.
        JSONObject userRequestData = new JSONObject();

        JSONObject attributesJson = new JSONObject();

        attributesJson.AddField("uopid", userOne);
        attributesJson.AddField("uoid", u_one_id);
        attributesJson.AddField("pmid", packMetaId);
        attributesJson.AddField("bnd", Brand);
        if (isBotPlaying)
        {
            attributesJson.AddField("bot", 1);
        }
        else
        {
            attributesJson.AddField("utpid", userTwo);
            attributesJson.AddField("utid", u_two_id);
        }



        userRequestData.AddField(UserRequestKeys.attributes, attributesJson);

        try
        {
            GameManager.getInstance().apiHandler.createbattle(true, userRequestData, (_isSuccess, data) =>
            {
                // The callback moves to the main thread because Unity objects may only be used
                // there, and this != null is false once the component has been destroyed.
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (this != null)
                    {
                        if (_isSuccess)
                        {
                            if (data != null)
                            {
                                if (data.data != null)
                                {
                                    if (data.data.battle_info._id.Length > 0)
                                    {
                                        battleID = data.data.battle_info._id;

                                        // The id stays in PlayerPrefs under Bid_packWar until
                                        // BattleSummary deletes it.
                                        PlayerPrefs.SetString("Bid_packWar", battleID);

                                        if (!isBotPlaying)
                                        {
                                            SendMessageToNetwork(battleID, 7);
                                        }
                                        FetchCards(battleID);
                                    }
                                }
                            }
                        }
                        else
                        {
                            backToBattleScreen(LocalizationManager.Instance.GetText("BattleCreationFailed") + LocalizationManager.Instance.GetText("YourPackMovedToInventory "));
                        }
                    }
                });
            });
        }
        catch (Exception)
        {
        }
    }

    private void backToBattleScreen(string reason = "")
    {
        // Abandons the battle. It shows the home tab, closes the match, resets all state and shows
        // an alert whose OK button switches to the home scene.
        this.tabs[0].SetActive(true);
        this.tabs[1].SetActive(false);
        ConnectionSetup.Getinstance().DestroyPreviousMatch();
        PackwarsViewController.instance.transform.Find("TabBar_Buttons_Panel").gameObject.SetActive(true);
        ResetData(true);
        AlertModel model = new AlertModel();
        model.alertType = AlertType.Information;
        model.buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
        model.buttonTapped = (bool isOKButtonPressed) =>
        {
            if (isOKButtonPressed)
            {
                UIManager.Instance.DismissAllSubviews();
                GameManager.getInstance().sceneController.SwitchScene(SceneType.HomeScene);
            }
        };

        model.description = reason;
        model.title = LocalizationManager.Instance.GetText("Alert");
        model.path = "Prefabs/Alerts/AlertView";
        UIManager.Instance.alertViewController.CreateAlert(model);
    }

    void FetchCards(string battleId)
    {

        // Loads both hands for the battle. It replaces the card catalogue with both users' cards
        // and sorts them into the local and opposing hands by u_id. It sets the opponent's name
        // and picture from whichever user entry is not the local user, copies the hands for the
        // round projection, and starts startBattle or BotPlay.
        userCards.Clear();
        opponentCards.Clear();
        // The opponent strip starts at x 0, so the shifts from ShiftContentOfOpponent count from
        // there.
        tmpContentPosition = Vector2.zero;
        PackwarsViewController.instance.runningViewPanel.oppoentContent.anchoredPosition = tmpContentPosition;
        GameManager.getInstance().apiHandler.fetchcardsinbattle(true, battleId, (_isSuccess, data) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {

                if (this != null)
                {
                    if (_isSuccess)
                    {
                        cards.data.cards.Clear();
                        cards.data.cards.AddRange(data.data.cards.user_one_cards);
                        cards.data.cards.AddRange(data.data.cards.user_two_cards);


                        UserDetailsResponseModel model = GameManager.getInstance().dataHandler.GetLatestUserDetails();
                        Playername = model.nick_name;
                        // user_two_info describes the opponent unless its user id matches the
                        // local user, in which case user_one_info does.
                        if (data.data.user_two_info.user_id != model.user_id)
                        {
                            if (data.data.user_two_info.nick_name != null)
                            {
                                PackwarsViewController.instance.runningViewPanel.SetOpponentName(data.data.user_two_info.nick_name);
                            }
                            if (data.data.user_two_info.profile_picture != null)
                            {
                                PackwarsViewController.instance.runningViewPanel.SetOpponentPic(data.data.user_two_info.profile_picture);
                            }
                        }
                        else
                        {
                            if (data.data.user_one_info.nick_name != null)
                            {
                                PackwarsViewController.instance.runningViewPanel.SetOpponentName(data.data.user_one_info.nick_name);
                            }
                            if (data.data.user_one_info.profile_picture != null)
                            {
                                PackwarsViewController.instance.runningViewPanel.SetOpponentPic(data.data.user_one_info.profile_picture);
                            }
                        }


                        playerCards.Cards.Clear();
                        opponetCards.Cards.Clear();
                        for (int i = 0; i < cards.data.cards.Count; i++)
                        {
                            // A card joins the local hand only when its u_id equals the local user
                            // id; every other card goes to the opponent.
                            if (model.user_id == cards.data.cards[i].u_id)
                            {
                                playerCards.Cards.Add(cards.data.cards[i].c_id);
                                userCards.Add(cards.data.cards[i]);
                            }
                            else
                            {
                                opponetCards.Cards.Add(cards.data.cards[i].c_id);
                                opponentCards.Add(cards.data.cards[i]);
                            }
                        }

                        // These copies shrink in ExchangeCards as the rounds are played.
                        temp_PlayerCards.Cards.Clear();
                        temp_OpponentCards.Cards.Clear();

                        temp_PlayerCards.Cards.AddRange(playerCards.Cards);
                        temp_OpponentCards.Cards.AddRange(opponetCards.Cards);

                        PackwarsViewController.instance.runningViewPanel.userRoundWin.text = "- /";
                        PackwarsViewController.instance.runningViewPanel.opponentRoundWin.text = "- /";

                        PackwarsViewController.instance.runningViewPanel.playerTotalCards.text = userCards.Count.ToString();

                        PackwarsViewController.instance.runningViewPanel.opponentTotalCards.text = opponentCards.Count.ToString();
                        // playedWith goes into the analytics events as User or BOT.
                        if (!isBotPlaying)
                        {
                            playedWith = "User";
                            StartCoroutine(startBattle());
                        }
                        else
                        {
                            playedWith = "BOT";
                            StartCoroutine(BotPlay());
                        }
                    }
                    else
                    {
                        backToBattleScreen(LocalizationManager.Instance.GetText("LostInternet"));
                    }
                }
            });
        });
    }

    void UpdateBattle(string batleId, string Status)
    {
        // Sends a status for the battle to the API; GameComplete sends ended.
        GameManager.getInstance().apiHandler.updatebattle(true, batleId, Status, (_isSuccess, data) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (_isSuccess)
                {
                }
            });
        });
    }

    void ExchangeCards(string batleId, string bStatus, Card carddOne, Card cardTwo, string attr1, string attr2, string winnerID, bool isOpponent, BattleStatus battlestatus)
    {
        // Posts a finished round for the server side. It drops the two played cards from the
        // copied hands, projects each remaining round by pairing the best cards left on each side,
        // and sends the round with that projection as JSON. On success it relays the result on
        // channel 8 and starts the next round; on failure it abandons the battle.
        temp_PlayerCards.Cards.Remove(carddOne.c_id);
        temp_OpponentCards.Cards.Remove(cardTwo.c_id);

        bestPlayerCards.Cards.Clear();
        bestOpponentCards.Cards.Clear();

        bestPlayerCards.Cards.AddRange(temp_PlayerCards.Cards);
        bestOpponentCards.Cards.AddRange(temp_OpponentCards.Cards);

        BattleExchange exchnagecards = new BattleExchange();

        BattleAtt batlead = new BattleAtt();

        var summaryData = new List<BPlacedCards>();


        batlead.uocid = carddOne.c_id;
        batlead.utcid = cardTwo.c_id;

        batlead.uoid = carddOne.u_id;
        batlead.utid = cardTwo.u_id;

        batlead.aone = attr1.ToLower();
        batlead.atwo = attr2.ToLower();
        batlead.wid = winnerID;

        // The count is read once into i. With five cards in the copied hand, removing the played
        // one leaves four, so four projected rounds are added even though
        // GetBestCardFromPlacedCards shrinks the lists.
        for (int i = temp_PlayerCards.Cards.Count, j = 0; j < i; j++)
        {
            var cardData = GetBestCardFromPlacedCards();
            summaryData.Add(cardData);
        }

        batlead.bstatus = bStatus;
        batlead.summary = summaryData;
        exchnagecards.attributes = batlead;
        string json = JsonUtility.ToJson(exchnagecards);

        GameManager.getInstance().apiHandler.exchangecards(true, batleId, json, (_isSuccess) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (_isSuccess)
                {
                    // The status sent is from this side's view; the client swaps Won and Loss when
                    // it arrives.
                    SendMessageToNetwork(battlestatus.ToString(), 8);
                    ExchangeCardsAfterResponse(battlestatus);
                }
                else
                {
                    backToBattleScreen(LocalizationManager.Instance.GetText("LostInternet"));
                }
            });
        });
    }

    public void ExchangeCardsAfterResponse(BattleStatus battlestatus)
    {
        // Finishes the round on the server side. It refreshes both totals, removes the played ids
        // from both hands, destroys the local card button and starts the next round.
        UpdateLeftCardResultText();
        UpdateRightCardResultText();
        Destroy(PackwarsViewController.instance.vs, 2);
        playerCards.Cards.Remove(playerCard.c_id);
        opponetCards.Cards.Remove(opponentCard.c_id);
        Removecard(playerCard.c_id);
        StartCoroutine(StartNewRound(battlestatus));
        Destroy(PackwarsViewController.instance.vs, 2);
    }

    public void ExchangeCardsAfterResponseForOpponent(string Won)
    {
        // Finishes the round on the client side from a channel 8 status. The status is from the
        // server's view, so Won becomes Loss and Loss becomes Won while Draw stays; Enum.Parse
        // throws if the payload is not a BattleStatus name.
        BattleStatus battlestatus = (BattleStatus)Enum.Parse(typeof(BattleStatus), Won);
        if (battlestatus == BattleStatus.Won)
        {
            battlestatus = BattleStatus.Loss;
        }
        else if (battlestatus == BattleStatus.Loss)
        {
            battlestatus = BattleStatus.Won;
        }
        UpdateLeftCardResultText();
        UpdateRightCardResultText();
        playerCards.Cards.Remove(playerCard.c_id);
        opponetCards.Cards.Remove(opponentCard.c_id);
        Removecard(playerCard.c_id);
        Removecard(opponentCard.c_id);

        StartCoroutine(StartNewRound(battlestatus));
        Destroy(PackwarsViewController.instance.vs, 2);
    }

    BPlacedCards GetBestCardFromPlacedCards()
    {
        // Builds one projected round from each side's best remaining card chosen by PickCard. Both
        // PickCard calls write one and two, so the values from the player-side call score both
        // cards. The winner id is DRAW on a tie and otherwise the owner of the higher card, and
        // both cards then leave the scratch lists.
        string bestplayercard;
        string bestopponentCard;
        // These locals hide the fields of the same names, so the round's real parameters are not
        // changed here.
        CardParameter one;
        CardParameter two;

        PickCard(bestOpponentCards, out bestopponentCard, out one, out two);
        PickCard(bestPlayerCards, out bestplayercard, out one, out two);

        Card bestplayer = GetCardFromId(bestplayercard);
        Card bestOpponent = GetCardFromId(bestopponentCard);

        int valueCard1 = Getvalue(one, bestplayer) + Getvalue(two, bestplayer);
        int valueCard2 = Getvalue(one, bestOpponent) + Getvalue(two, bestOpponent);

        string winnerId = "DRAW";

        if (valueCard1 == valueCard2)
        {
            winnerId = "DRAW";
        }
        else if (valueCard1 > valueCard2)
        {

            winnerId = bestplayer.u_id;
        }
        else
        {
            winnerId = bestOpponent.u_id;
        }

        BPlacedCards crd = new BPlacedCards();

        crd.uocid = bestplayer.c_id;
        crd.utcid = bestOpponent.c_id;

        crd.uoid = bestplayer.u_id;
        crd.utid = bestOpponent.u_id;

        crd.aone = one.ToString().ToLower();
        crd.atwo = two.ToString().ToLower();
        crd.wid = winnerId;

        bestOpponentCards.Cards.Remove(bestopponentCard);
        bestPlayerCards.Cards.Remove(bestplayercard);


        return crd;
    }

    void OnDestroy()
    {
        // Disconnects from the match when this component is destroyed.
        ConnectionSetup.Getinstance().Disconnect();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Outside the Editor and the tutorial, the match is closed and all battle state is reset.
        // pauseStatus is not read, so this runs on both pause and resume.
        if (Application.isEditor)
        {
            return;
        }
        if (!tutorial.ShowTutorialPackBattle())
        {
            ConnectionSetup.Getinstance().DestroyPreviousMatch();
            this.ClearRound();
            ResetData(false);
            battlecomplete = true;
            if (isBattleStarted)
            {
                UIManager.Instance.UINatigationController.DismissAllSubviews(null);
                isBattleStarted = false;
            }
        }
    }
}

/// <summary>
/// Stage of a round: Firstcard opens it and fixes the parameters, and SecoundCard answers it and
/// triggers scoring. None has the value 0.
/// </summary>
public enum CardState
{
    None,
    Firstcard = 1,
    SecoundCard = 2,
    Winner = 3
}

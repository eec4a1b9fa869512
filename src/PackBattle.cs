/*
 * Runs a round-based card battle between the local player and a bot opponent, from dealing the
 * hands to reporting the result. Init fills both hands and calls ResetTurn, which flips myTurn so
 * the player leads first. Each ResetTurn starts two timers: a 25-second turn timer that auto-plays
 * for the player (PlayMyTurn), and a 2–4 second bot timer that plays for the opponent
 * (PlayOpponentTurn) only when it is not the player's turn. The leader places a card and fixes two
 * parameters in the shared fields one and two, and CalculateScore compares the reply card on those
 * same parameters. StartNewRound then animates the outcome and gives the lead to whoever replied.
 * When the player's hand is empty, GameComplete reports warDetails to Arena_Manger and tears the
 * battle down 15 seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PackBattle : MonoBehaviour {
    /// <summary>
    /// Reassigned from this GameObject in Awake, so any Inspector value is replaced.
    /// </summary>
    public RunningViewPanel runningViewPanel;
    public bool battlecomplete = false;
    GameObject turnArrow;
    /// <summary>
    /// Per-turn countdown, replaced by ResetTurn. Update reads its currenttime, and OnCardSelected
    /// rejects clicks when less than 2 seconds remain.
    /// </summary>
    public Timer battleTime;
    /// <summary>
    /// Recreated on every turn and fires PlayOpponentTurn, which ignores the call on the player's
    /// turn.
    /// </summary>
    public Timer botruntime;
    public Timer botassigntime;
   
    ArenaBattle m_battle;
    /// <summary>
    /// True while the player acts. ResetTurn toggles it, and StartNewRound toggles it once more
    /// before calling ResetTurn.
    /// </summary>
    private bool myTurn;

    /// <summary>
    /// The cards on the table this round; both are set to null by ClearRound. A null opponentCard
    /// tells OnCardSelected and PlayMyTurn that the player is leading.
    /// </summary>
    private Card playerCard;
    Card opponentCard;
    /// <summary>
    /// Firstcard while the round's leading card is placed, SecoundCard for the reply; setting the
    /// reply with SecoundCard triggers scoring.
    /// </summary>
    CardState currentstate;

    /// <summary>
    /// Ids still in each hand. The pick methods choose from these lists, and CalculateScore removes
    /// played ids.
    /// </summary>
    public PlayersCards playerCards;
    public PlayersCards opponetCards;


    public WarDetails warDetails;

    [Header("Hand Ref")]
    public GameObject cardPrefab;
    public GameObject playercardcontent;
    public GameObject userCard;
    public GameObject oppoentcard;
    public GameObject CardConfimed;
    public GameObject Carddetailsmask;
    public GameObject leftCard_totalScore;
    public Text leftCard_TotalText;
    public GameObject rightCard_totalScore;
    public Text rightCard_TotalText;
    public Text oppoentCardText;
    public Text resultText;
    public Text winCardText;
    public Text lostCardText;
    public Text matchMakingInfo;
    public GameObject LoadingTimer;
    public Sprite defaultImage;
    public Sprite[] cardDetails;
    public GameObject battleScreen;
    public Text infotex;
    public Text time;
    public Transform OppoentContent;

    [Header("Image Ref")]
    public Image timecolor;
    public Image userTeamLogo;
    public Image opponentTeamLogo;

    /// <summary>
    /// Every card of both sides. GetCardFromId and CreateCard search it, so ids must be added here
    /// before they are looked up.
    /// </summary>
    public List<Card> totalcards = new List<Card>();
    public PackWarsTutorial tutorial;

    /// <summary>
    /// Holds the list passed to Init itself, not a copy, so the Clear calls in ResetData and
    /// ClearData also empty the caller's list.
    /// </summary>
    private List<Card> userCards = new List<Card>();
    /// <summary>
    /// Holds battle.data.o_cards itself, so clearing it also clears that list.
    /// </summary>
    private List<Card> opponentCards = new List<Card>();

    /// <summary>
    /// Length of each turn timer in seconds, also the divisor for the timer colour in Update.
    /// </summary>
    private float turnTime = 25f;

    /// <summary>
    /// Maps each parameter row under Carddetailsmask to the parameter selected on it, or None when
    /// unselected. Enumeration order decides which selection becomes one and which becomes two.
    /// </summary>
    private Dictionary<GameObject, CardParameter> cardParamters =new Dictionary<GameObject, CardParameter>();
    /// <summary>
    /// The two parameters the current round is scored on. They are written by the leader's pick and
    /// rebuilt from cardParamters whenever UpdateScoreText runs.
    /// </summary>
    private CardParameter one = CardParameter.None;
    private CardParameter two = CardParameter.None;
  
   
    public float duration = 1.0f;

    /// <summary>
    /// Local target of the flying card clone in CardMovingAnimation.
    /// </summary>
    private Vector2 cardEndPos = new Vector2(-475f, -75f);
    
    public Animator anim;

    private Color timer_color;
    public Image timeBackgroundColor;

    /// <summary>
    /// SelectButton sizes for unselected and selected parameter rows in UpdateParameter.
    /// </summary>
    private Vector2 inactiveImageSize = new Vector2(370,62);
    private Vector2 activeImageSize = new Vector2(370,128);

    public Animator oppoentcardanim;

    UserDetailsResponseModel userDetail; 
    private AudioSource backgroudMusic;

    public bool inTutorial;

    /// <summary>
    /// Builds cardParamters fresh: for each enum value, a Carddetailsmask child with the same name
    /// becomes a key mapped to None. Init and StartNewRound call this again, so every call drops
    /// all parameter selections and re-reads the latest user details.
    /// </summary>
    void Awake() {
        runningViewPanel = GetComponent<RunningViewPanel>();
        cardParamters.Clear();
     
        foreach (CardParameter item in Enum.GetValues(typeof(CardParameter)))
        {
            if (Carddetailsmask.transform.Find(item.ToString()))
            {
                cardParamters.Add(Carddetailsmask.transform.Find(item.ToString()).gameObject, CardParameter.None);
            }
     
        }
      
        userDetail = GameManager.getInstance().dataHandler.GetLatestUserDetails();
    }

    /// <summary>
    /// Full teardown after a finished battle, called from GameComplete. Unlike ResetData it also
    /// empties totalcards and stops this component's coroutines.
    /// </summary>
    public void ClearData()
    {
        totalcards.Clear();
        userCards.Clear();
        opponentCards.Clear();

        playerCards.Cards.Clear();
        opponetCards.Cards.Clear();

        ResetBothCards();

        if (battleTime!=null) {
            battleTime.DestroyTime(); 
        }
        if (botruntime != null)
        {
            botruntime.DestroyTime();
        }

        if(timer_audio!=null)
        {
            Destroy(timer_audio.gameObject);
        }

        if (backgroudMusic != null)
            Destroy(backgroudMusic.gameObject);

        // Stops only coroutines started on this component, such as StartNewRound and fadeGroup.
        // ShowTutorial runs on Arena_Manger and keeps running.
        StopAllCoroutines();
    }

    void OnEnable()
    {
        anim.SetTrigger("show");

       
    }

    /// <summary>
    /// Returns the board to an empty state: hands, hand buttons, all timers and looping audio,
    /// score labels, card positions and parameter selections. Init calls it before dealing, so each
    /// battle starts from this state.
    /// </summary>
    public void ResetData(bool disabletutorial = true) {
        battlecomplete = true;

    
        playerCards.Cards.Clear();
        opponetCards.Cards.Clear();

        userCards.Clear();
        opponentCards.Clear();

        foreach (Transform child in playercardcontent.transform){
            Destroy(child.gameObject);
        }

        if (battleTime != null)
        {
            battleTime.DestroyTime(); 
        }
        if (botassigntime != null)
        {
            botassigntime.DestroyTime();
        }
        if (botruntime != null)
        {
            botruntime.DestroyTime();
        }
    
        if(backgroudMusic!=null)
            Destroy(backgroudMusic.gameObject);

        if (timer_audio != null)
        {
            Destroy(timer_audio.gameObject);
        }

        // All-empty strings move both skill labels and the Total label to y 50, as worked out in
        // ShowScoreOnCard.
        ShowScoreOnCard(oppoentcard,string.Empty,string.Empty,string.Empty,string.Empty);
        ShowScoreOnCard(userCard,string.Empty,string.Empty,string.Empty,string.Empty);

        runningViewPanel.LoadingTimer.SetActive(false);
     
        HidecardDetails();

        // isout true slides the left card to x -500 and the right card to +500, off the board.
        TweenLeftCard(true,true);

        TweenRightCard(true,true);

        CardConfimed.SetActive(false);

        ClearRound();


        // Keys are gathered first and reset in a second loop, so the dictionary is not written
        // while its Keys are being enumerated.
        List<GameObject> keylist = new List<GameObject>();
        foreach (var item in cardParamters.Keys)
		{
            if(cardParamters[item] != CardParameter.None){
                keylist.Add(item);
            }
        }

		for (int i = 0; i < keylist.Count; i++)
		{
            cardParamters[keylist[i]] = CardParameter.None;
		}

        // Redraws all rows as unselected, disables OK and, through UpdateScoreText, sets one and
        // two to None.
        UpdateParameter();


    }
    /// <summary>
    /// Starts a battle with the player hand from playercards and the opponent hand from
    /// battle.data.o_cards. Awake and ResetData run before the lists are assigned, so the reset
    /// cannot wipe the new hands. totalcards is filled before CreateCard, which looks each card up
    /// there.
    /// </summary>
    public void Init(List<Card> playercards,ArenaBattle battle)
    {


        // Rebuilds cardParamters and refreshes userDetail, which the name, picture and logo lines
        // below read.
        Awake();
        
        warDetails.ClearGameStatus();

        infotex.text = "YOUR TURN TO PLACE A CARD";

        runningViewPanel.userName.text = userDetail.nick_name.ToUpper();
        runningViewPanel.opponentName.text = battle.data.o_name.ToUpper();

        GetProfilePics(userDetail.profile_picture, battle.data.o_profile_pic);
        GetTeamLogo(userDetail.team_id, battle.data.o_team_id.ToString());



        ResetData();

        userCards = playercards;
        totalcards.AddRange(userCards);

        m_battle = battle;

        totalcards.AddRange(battle.data.o_cards);
        opponentCards = battle.data.o_cards;


        for (int i = 0; i < userCards.Count; i++)
        {
            CreateCard(userCards[i].c_id, playercardcontent.transform);
            playerCards.Cards.Add(userCards[i].c_id);
        }


        // myTurn is set to false so that the flip in ResetTurn hands the first turn to the player,
        // with a fresh 25-second timer.
        currentstate = CardState.Firstcard;
        myTurn = false;
        ResetTurn();


        for (int i = 0; i < battle.data.o_cards.Count; i++)
        {
            opponetCards.Cards.Add(battle.data.o_cards[i].c_id);
        }

        // Removecard disables this animator after the first round, so it is turned back on for a
        // new battle.
        oppoentcardanim.enabled = true;

        // The hand is full, so every opponent back-card placeholder is shown.
        foreach (Transform child in OppoentContent)
        {
            child.gameObject.SetActive(true);
        }

        // need to download sprite of all received cards
        DownloadAllcards();
        AudioClip clip = Resources.Load<AudioClip>("Audio/music_blitz_arena_loop");
        backgroudMusic = ATSoundManager.Instance.PlaySound(null, clip, true);


        lockcard = false;
      

        // Started on Arena_Manger, so StopAllCoroutines on this component does not cancel it.
        Arena_Manger.instance.StartCoroutine(ShowTutorial());

      
        inTutorial = false;

        // The timer is paused at once when the tutorial applies, and ShowTutorial pauses it again
        // after its 2-second delay.
        if(tutorial.ShowTutorial()){

            inTutorial = true;

            if (battleTime != null)
                battleTime.Pausetime();

        }
    }
    /// <summary>
    /// After 2 seconds, opens the CardSelect tutorial step and pauses the turn timer if the
    /// tutorial still applies.
    /// </summary>
    IEnumerator ShowTutorial()
    {
		yield return new WaitForSeconds(2.0f);

        if(tutorial.ShowTutorial()) 
		{
			tutorial.ShowTutorial(TutorialState.CardSelect);

            if (battleTime != null)
                battleTime.Pausetime();
		}
    
    }
    /// <summary>
    /// Requests every card thumbnail of both sides into temporaryCachePath/Cards. The callback
    /// ignores the sprite, so the only effect is the download request.
    /// </summary>
    private void DownloadAllcards()
    {
        for (int x = 0; x < totalcards.Count; x++)
        {
            Card c = totalcards[x];
            string file = Path.GetFileName(c.thmb_img);
            GameManager.getInstance().DownloadFile(c.thmb_img, Application.temporaryCachePath + "/Cards", file, QueuePriority.Medium, null,
            (Sprite sprite) =>
            {
            });
        }
    }

    /// <summary>
    /// Loads both profile pictures. Each callback checks both the sprite and the target image, so a
    /// failed download leaves the current picture in place.
    /// </summary>
    void GetProfilePics(string user_pic, string opp_pic)
    {
        string file_user = Path.GetFileName(user_pic);
        string file_opp = Path.GetFileName(opp_pic);
        GameManager.getInstance().DownloadFile(user_pic, Application.temporaryCachePath + "/Cards", file_user, QueuePriority.Medium, null,
          (Sprite sprite) =>
          {
              if (sprite != null && runningViewPanel.playerProfileImage != null)            
              {
                  runningViewPanel.playerProfileImage.sprite = sprite; 
              }
          });

        GameManager.getInstance().DownloadFile(opp_pic, Application.temporaryCachePath + "/Cards", file_opp, QueuePriority.Medium, null,
         (Sprite sprite) =>
         {
             if (sprite != null && runningViewPanel.opponentProfileImage != null)
             {
                 runningViewPanel.opponentProfileImage.sprite = sprite;
             }
         });
    }

    /// <summary>
    /// Loads both team logos; a null sprite keeps the existing logo.
    /// </summary>
    public void GetTeamLogo(string userTeamId, string oppTeamID)
    {
        GameManager.getInstance().GetTeamLogo(userTeamId.ToString(), (Sprite sprite) =>
         {
             if (sprite != null)
                 userTeamLogo.sprite = sprite;
         });

        GameManager.getInstance().GetTeamLogo(oppTeamID.ToString(), (Sprite sprite) =>
         {
             if (sprite != null)
                 opponentTeamLogo.sprite = sprite;
         });
    }

    /// <summary>
    /// Builds one hand button for id under conent. If id is not in totalcards, the instance stays
    /// without a name, image or click handler. isPlayer false makes the button non-interactable and
    /// skips the thumbnail download.
    /// </summary>
    public void CreateCard(string id,Transform conent,bool isPlayer=true) {
        battleScreen.SetActive(true);
        GameObject cardItem = Instantiate(cardPrefab, conent, false);
       
        // players generated card should not have CardInfo script attached
        Destroy(cardItem.GetComponent<CardsInfo>());

        Card card = totalcards.Find(x => x.c_id == id);

        if (card == null) {
            card = totalcards.Find(x => x.c_id == id);
        }

        if (card == null)
        {
            return;
        }

        cardItem.name = card.c_id;

        // if card is opponent card then images should not been fetch from server
        if (isPlayer)
        {
            string file = Path.GetFileName(card.thmb_img);
            GameManager.getInstance().DownloadFile(card.thmb_img, Application.temporaryCachePath + "/Cards", file, QueuePriority.Medium, null,
            (Sprite sprite) =>
            {
                if (sprite != null && cardItem != null)
                {
                    cardItem.GetComponent<Image>().sprite = sprite;
                }
            });
        }


        // Destroy takes effect at the end of the frame, so the CardsInfo removed above is still
        // found here and receives the id.
        cardItem.GetComponent<CardsInfo>().cardId = id;

        cardItem.GetComponent<Button>().interactable = isPlayer;

        // The listener captures this id and this button, so each hand button reports its own card.
        cardItem.GetComponent<Button>().onClick.AddListener(() =>
        {
            OnCardSelected(id,cardItem);
        });
    }


    /// <summary>
    /// Handles a click on a hand card. The click is ignored on the opponent's turn, once the card
    /// is confirmed (lockcard), with under 2 seconds left, during tutorial steps other than
    /// CardSelect, and when the card is already selected. Otherwise the card becomes playerCard and
    /// is shown on the left.
    /// </summary>
    private void OnCardSelected(string id,GameObject card)
    {
        //myturn btn status check
        //current turn
        if (myTurn == false)
        {
            return;
        }

        if(lockcard)
            return;   
        
        if(tutorial.currentstate == TutorialState.SecoundCardConfirm) {
            
			tutorial.DisableTutorial();

        }
        if (battleTime != null)
        {
            if (battleTime.currenttime < 2)
                return;
        }

        if (tutorial.ShowTutorial() && tutorial.currentstate != TutorialState.CardSelect) {
            return;
        }

        Card selected_card = GetCardFromId(id);
        // if same card is clicked again
        if (playerCard == selected_card)
        {
            return;
        }

        playerCard = selected_card;

        //set card to left for first card only
        bool tweenToLeft = false;
        // No opponent card means the player leads and still has to pick parameters. When replying,
        // one and two are already fixed by the opponent, so OK is enabled at once.
        if (opponentCard == null)
        {
            currentstate = CardState.Firstcard;
            tweenToLeft = true;
        }
        else
        {
            currentstate = CardState.SecoundCard;

            CardConfimed.transform.Find("OkButton")
            .GetComponent<Button>().interactable = true;
        }


        StartCoroutine(CardMovingAnimation(card));
        // tweenToLeft is passed as showScore: true slides the parameter rows in through
        // ScoreAnimaiton, false hides them.
        ApplyLeftCard(selected_card, string.Empty, tweenToLeft);

   

        CardConfimed.SetActive(true);
        UpdateLeftCardResultText();
  
        infotex.text = string.Empty;

        if (tutorial.ShowTutorialareana())
        {
            tutorial.ShowTutorial(TutorialState.ParamterSelect);

            battleTime.Pausetime();


        }

        AudioClip clip = Resources.Load<AudioClip>("Audio/sfx_select_card");
        ATSoundManager.Instance.PlaySound(Arena_Manger.instance.commonAudioSource, clip);

    }

    /// <summary>
    /// After 0.3 seconds, clones the clicked button under the panel at the same world position. The
    /// clone is tweened to cardEndPos and scale 1.579 over 0.6 seconds and destroyed after 1.5
    /// seconds. The original button stays in the hand until Removecard.
    /// </summary>
    private IEnumerator CardMovingAnimation(GameObject card)
    {
        float speed = 0.6f;   
        yield return new WaitForSeconds(0.3f);

        GameObject cardItem = Instantiate(card, runningViewPanel.transform);
		cardItem.transform.SetAsLastSibling();

        cardItem.transform.position = card.transform.position;
        cardItem.transform
                        .DOLocalMove(cardEndPos, speed);


        cardItem.GetComponent<RectTransform>()
                        .DOScale(new Vector3(1.579f, 1.579f, 1), speed);
		
        Destroy(cardItem, 1.5f);

        yield return new WaitForSeconds(0.3f); 
    }

    /// <summary>
    /// Passes the turn to the other side. Replaces the turn timer with a new turnTime countdown
    /// that ends in TimeComplete, flips myTurn, and starts a new 2–4 second bot timer. Both timers
    /// run every turn; PlayOpponentTurn and PlayMyTurn each return early when the turn is not
    /// theirs.
    /// </summary>
    private void ResetTurn() {
       

        if (battleTime != null) {
            battleTime.DestroyTime(); 
        }

        battleTime = Timer.Createtimer(turnTime, TimeComplete);
     

        // Gives the turn to the other side only if myTurn still names the previous holder. Init
        // sets it to false beforehand, and StartNewRound pre-flips it.
        myTurn = !myTurn;
        runningViewPanel.opponentPlaceHolderCardImage.transform.Find("Image").gameObject.SetActive(true);
        runningViewPanel.userPlaceHolderCardImage.transform.Find("Image").gameObject.SetActive(true);

        runningViewPanel.playerCardShine.SetActive(false);
        runningViewPanel.opponentCardShine.SetActive(false);

        runningViewPanel.UpdateTimerPosition(myTurn);
        SetPositionForHeader();
        SetBarsColor();

        LoadingTimer.SetActive(true);

        // if active turn is opponents
        // play bot after some seconds
        float randomtime = Random.Range(2f, 4f);

        if (botruntime != null)
        {
            botruntime.DestroyTime(); 
        }

        botruntime = Timer.Createtimer(randomtime, PlayOpponentTurn,"bot");
      
        CardConfimed.SetActive(false);

        // Stops the tick sound. Update starts a new one when this turn's timer reaches 10 seconds.
        if(timer_audio != null)
        {
            Destroy(timer_audio.gameObject);
        }
    }

    /// <summary>
    /// Chooses the reply card. It adds each card's values on c1 and c2 and keeps the first card
    /// with a strictly higher sum. For example, on speed and pow, cards with (6, 8) and (9, 5) both
    /// total 14, and the one listed first wins. It returns "id|c1|c2" with enum integers, but
    /// PlayOpponentTurn uses only the out value.
    /// </summary>
    string PickBestCard(PlayersCards SelectedCards, out string bestcard,CardParameter c1,CardParameter c2)
    {

        string detail = string.Empty;
        bestcard = string.Empty;

        Card card = null;
        int x = -1;
        for (int i = 0; i < SelectedCards.Cards.Count; i++)
        {
            card = GetCardFromId(SelectedCards.Cards[i]);
            int best_card = Getvalue(c1,card) + Getvalue(c2, card);
            if (best_card > x)
            {
                x = best_card;
                bestcard = SelectedCards.Cards[i];
            }
        }
     
        detail = bestcard + "|" + (int)c1 + "|" + (int)c2;

        return detail;
    }
    /// <summary>
    /// The bot's move, fired by botruntime, and nothing on the player's turn. With no playerCard
    /// the bot leads: PickCard picks a card and its two highest stats, which become one and two,
    /// and the turn passes to the player. Otherwise the bot replies with PickBestCard on the
    /// current one and two, and SetRightCard scores the round.
    /// </summary>
    void PlayOpponentTurn() {

        if (myTurn)
        {
            return;
        }
        if (playerCard == null)
        {
            currentstate = CardState.Firstcard;
        }
        else {
            currentstate = CardState.SecoundCard;
        }


        switch (currentstate) {
            case CardState.Firstcard: 
                {
                CardParameter c1;
                CardParameter c2;
                string nextcard = string.Empty;

                PickCard(opponetCards, out nextcard,out c1,out c2);
                one = c1;
                two = c2;
   
                SetRightCard(nextcard, one, two, currentstate);
                // Passes the turn to the player, with a fresh timer, before the parameter labels
                // are drawn.
                ResetTurn();

                // Both cards show the chosen parameter names with empty scores, which puts the
                // skill labels at y 92 and Total at y 50.
                ShowScoreOnCard(oppoentcard, string.Empty, string.Empty, one.ToString(), two.ToString());
                ShowScoreOnCard(userCard, string.Empty, string.Empty, one.ToString(), two.ToString());



                if(tutorial.ShowTutorialareana()){
                    tutorial.ShowTutorial(TutorialState.SecoundCardConfirm);
                    battleTime.Pausetime();
                }
                }
                break;
            case CardState.SecoundCard:
                {
                string nextcard = string.Empty;
                    PickBestCard(opponetCards, out nextcard, one, two);
                SetRightCard(nextcard, one, two, currentstate, true);
                // Reveals the bot's values on the two parameters now that the round is scored.
                ShowScoreOnCard(oppoentcard, Getvalue(one, opponentCard).ToString(), Getvalue(two, opponentCard).ToString(), one.ToString(), two.ToString());
                }

                break;
        }

        HidecardDetails();
    }
    /// <summary>
    /// Turn-timer callback. PlayMyTurn acts only on the player's turn, so a timer that runs out on
    /// the bot's turn does nothing.
    /// </summary>
    void TimeComplete() {

        PlayMyTurn();
        
    }
    /// <summary>
    /// Auto-plays for the player when the turn timer runs out, always choosing a card by PickCard's
    /// top-two rule and replacing any clicked card. When leading, PickCard's two parameters become
    /// one and two and the turn passes. When replying, those parameters are dropped, the round
    /// keeps the opponent's one and two, and SetLeftCard scores the round.
    /// </summary>
    public void PlayMyTurn() {
		
		if(!myTurn) 
		{
			return;
		}

        if (opponentCard == null)
        {
            currentstate = CardState.Firstcard;
        }
        else
        {
            currentstate = CardState.SecoundCard;
      
        }
  
        CardConfimed.SetActive(false);

        CardParameter card_1 = CardParameter.None;
        CardParameter card_2 = CardParameter.None;
        string nextcard = string.Empty;
        PickCard(playerCards, out nextcard, out card_1, out card_2);
 

        playerCard = GetCardFromId(nextcard);
        switch (currentstate) {
            case CardState.Firstcard:
                {
                   
                    one = card_1;
                    two = card_2;

                    ResetTurn();
                }
                break;
        }
    
     
        CardConfimed.SetActive(false);
        ShowScoreOnCard(userCard, Getvalue(one,playerCard).ToString(), Getvalue(two,playerCard).ToString(), one.ToString(), two.ToString());
   
   
        SetLeftCard(playerCard.c_id, one, two, currentstate, false,true);
        HidecardDetails();


    }

    void SetPositionForHeader() {
        
    }
    void SetBarsColor() {

    }
    /// <summary>
    /// Places the opponent's card with the given parameters and state, and slides both cards in,
    /// with info text on the left card only for a first card. With SecoundCard the round is scored
    /// at once through CalculateScore.
    /// </summary>
    void SetRightCard(string cardId, CardParameter paramter1, CardParameter paramter2, CardState status,bool showtotalscore = false) {


        Card card = GetCardFromId(cardId);
        one = paramter1;
        two = paramter2;



        opponentCard = card;


        currentstate = status;
        UpdateRightCardResultText();

        bool isfirstcard = false;

        if (currentstate == CardState.Firstcard)
        {

            isfirstcard = true;
        }

        if (card != null)
        {
            ApplyRightCard(opponentCard, true);
            if(showtotalscore)
            UpdateRightCardResultText();
        }
      
        TweenRightCard(false, false);
        TweenLeftCard(false, isfirstcard);

        if (currentstate == CardState.SecoundCard)
        {
            CalculateScore();
        }
		infotex.text = string.Empty;
		

	}
    /// <summary>
    /// Mirror of SetRightCard for the player's card. showscorePlanel false hides the parameter rows
    /// through ApplyLeftCard. With SecoundCard it scores the round, then shows the opponent's
    /// values.
    /// </summary>
    void SetLeftCard(string cardId, CardParameter paramter1, CardParameter paramter2, CardState statusBattle,bool showscorePlanel = true,bool showtotalscore = true)
    {
        Card card = GetCardFromId(cardId);
        playerCard = card;
        one = paramter1;
        two = paramter2;


        currentstate = statusBattle;

        // show selected card
        if (card != null)
        {
            ApplyLeftCard(card, "Player",showscorePlanel);
            CardConfimed.SetActive(false);
        }

        // show card which selected
        if (showtotalscore)
        {
            UpdateLeftCardResultText();
        }

        // card 2 has show and result will be calculated   
        if (currentstate == CardState.SecoundCard)
        {
            CalculateScore();

            ShowScoreOnCard(oppoentcard, Getvalue(one, opponentCard).ToString(), Getvalue(two, opponentCard).ToString(), one.ToString(), two.ToString());
        }
        bool isfirstcard = false;

        if (currentstate == CardState.Firstcard)
        {

            isfirstcard = true;
        }
     

		infotex.text = string.Empty;

        // oppoent card should be shown

        TweenRightCard(false, isfirstcard);

	

	}
	
	/// <summary>
	/// Writes the player's values for one and two on the left card; a value of 0 or less shows "0",
	/// and a None parameter shows a blank name. The total appears only when both parameters are
	/// set, for example 7 and 9 give the localized Total text plus " 16".
	/// </summary>
	public void UpdateLeftCardResultText()
    {
        string score1 = "0", score2 = "0";

        string p1 = string.Empty;
        string p2 = string.Empty;

        if (playerCard != null)
        {
            if (Getvalue(one, playerCard) > 0)
            {
                score1 = Getvalue(one, playerCard).ToString();
            }
            if (Getvalue(two, playerCard) > 0)
            {
                score2 = Getvalue(two, playerCard).ToString();
            }

            if (one != CardParameter.None)
            {
                p1 = one.ToString();
            }
            if (two != CardParameter.None)
            {
                p2 = two.ToString();
            }
            ShowScoreOnCard(userCard, score1, score2, p1, p2);
        }


        if (one == CardParameter.None || two == CardParameter.None)
        {
            leftCard_TotalText.text = string.Empty;
        }
        else
        {
            leftCard_TotalText.text = LocalizationManager.Instance.GetText("Total").ToUpper()+" " + (int.Parse(score1)+int.Parse(score2));
        }
    }

    /// <summary>
    /// Returns the first card in totalcards with this c_id. On a miss it calls Debug.Break, which
    /// pauses the Editor, and returns null.
    /// </summary>
    private Card GetCardFromId(string id)
    {
        Card c = totalcards.Find(x => x.c_id == id);

        if (c == null) {
            Debug.Break();
        }

        return c;
    }
    /// <summary>
    /// Picks a leading card. Each card's five stats are sorted descending and the top two added,
    /// and the first card with a strictly higher sum wins. The winner's stats are then ordered
    /// descending; OrderByDescending is stable, so ties keep the speed, strn, hnds, pow, skl order.
    /// For speed 7, strn 9, hnds 3, pow 9, skl 5, the sum is 18, c1 is strn and c2 is pow.
    /// </summary>
    string PickCard(PlayersCards cardsselected, out string bestcard, out CardParameter c1, out CardParameter c2)
    {
        string detail = string.Empty;
        bestcard = string.Empty;
        int card_num = -1;
        Card card = null;

        c1 = CardParameter.None;
        c2 = CardParameter.None;

        List<int> tem = new List<int>();

        if(cardsselected.Cards.Count <= 0 ){
                Debug.Break();
            }

        // reduce to top 2 
        for (int i = 0; i < cardsselected.Cards.Count; i++)
        {
            tem.Clear();
            card = GetCardFromId(cardsselected.Cards[i]);

            tem.Add(card.speed);
            tem.Add(card.strn);
            tem.Add(card.hnds);
            tem.Add(card.pow);
            tem.Add(card.skl);

            // Comparing y to x sorts the five stats from largest to smallest.
            tem.Sort((x, y) => y.CompareTo(x));
            int best_card = tem[0] + tem[1];

            if (best_card > card_num)
            {
                card_num = best_card;
                bestcard = cardsselected.Cards[i];
            }
        }

        card = GetCardFromId(bestcard);
        Dictionary<CardParameter,int> t = new Dictionary<CardParameter, int>();
        t.Add(CardParameter.speed, card.speed);
        t.Add(CardParameter.strn, card.strn);
        t.Add(CardParameter.hnds, card.hnds);
        t.Add(CardParameter.pow, card.pow);
        t.Add(CardParameter.skl, card.skl);

        List<KeyValuePair<CardParameter, int>> v = t.OrderByDescending(x => x.Value).ToList();
      
        // adding first best 2 to send it to server
        for (int i = 0; i < v.Count; i++)
        {
            if (c1 == CardParameter.None)
            {
                c1 = v[i].Key;
            }
            else if (c2 == CardParameter.None)
            {
                c2 = v[i].Key;
                break;
            }
        }

        detail = bestcard + "|" + (int)c1 + "|" + (int)c2;

        return detail;
    }
    
    /// <summary>
    /// Does nothing until an opponent card exists. It then shows the opponent's total on one and
    /// two, where a None parameter adds 0.
    /// </summary>
    private void UpdateRightCardResultText()
    {
        if (opponentCard == null)
        {
            return;
        }
        rightCard_totalScore.SetActive(true);
        int score1 = Getvalue(one,opponentCard);
        int score2 = Getvalue(two, opponentCard);
        rightCard_TotalText.text = LocalizationManager.Instance.GetText("Total").ToUpper()+" "+(score1 + score2);
    }

    /// <summary>
    /// Settles the round. Each card's values on one and two are added, equal totals are a Draw, and
    /// otherwise the higher side wins: player 8+6=14 against opponent 9+4=13 gives Won. Needs both
    /// playerCard and opponentCard. It reports the round to warDetails, removes both ids and the
    /// player's button, starts StartNewRound, and stops the turn timer, bot timer and tick sound.
    /// </summary>
    void CalculateScore() {

        int tempuserResult = 0;
        int tempopponentResult = 0;

        tempuserResult += Getvalue(one,playerCard);

        tempuserResult += Getvalue(two, playerCard);


        tempopponentResult += Getvalue(one, opponentCard);

        tempopponentResult += Getvalue(two, opponentCard);


        HidecardDetails();
        ShowScoreOnCard(userCard, Getvalue(one,playerCard).ToString(), Getvalue(two, playerCard).ToString(),one.ToString(),two.ToString());

        ShowScoreOnCard(userCard, Getvalue(one, playerCard).ToString(), Getvalue(two, playerCard).ToString(), one.ToString(), two.ToString());

       
        runningViewPanel.LoadingTimer.SetActive(false) ;


        BattleStatus result;
       
        if (tempuserResult == tempopponentResult)
        {
           result = BattleStatus.Draw;
        }
        else if (tempuserResult > tempopponentResult)
        {
            result = BattleStatus.Won;
        }
        else
        {
            result = BattleStatus.Loss;
        }
      
        warDetails.RoundStatus(playerCard, opponentCard, one, two, Getvalue(one, playerCard), Getvalue(two, playerCard), Getvalue(one, opponentCard), Getvalue(two, opponentCard), result);


		playerCards.Cards.Remove(playerCard.c_id);
        opponetCards.Cards.Remove(opponentCard.c_id);
        Removecard(playerCard.c_id);   
              
        StartCoroutine(StartNewRound(result));

        if (battleTime != null)
        {
            battleTime.DestroyTime();
        }
        if (botruntime != null)
        {
            botruntime.DestroyTime();
        }

        if (timer_audio != null)
        {
            Destroy(timer_audio.gameObject);
        }

    }


    /// <summary>
    /// Reads the card stat that matches p. None, or any value not listed, gives 0, so an unset
    /// parameter scores nothing.
    /// </summary>
    public int Getvalue(CardParameter p, Card c)
    {
        int k = 0;
        switch (p) {
            case CardParameter.hnds:
                k = c.hnds;
                break;
            case CardParameter.pow:
                k = c.pow;
                break;
            case CardParameter.skl:
                k = c.skl;
                break;
            case CardParameter.speed:
                k = c.speed;
                break;
            case CardParameter.strn:
                k = c.strn;
                break;
        }
        return k;
    }

    /// <summary>
    /// Positions and fills the two skill labels on card. score_1 and parameter_1 go to
    /// SelectedSkill_1 (sk2), and the second pair goes to SelectedSkill_2 (sk1). A label rises to y
    /// 134 with a name and a score, to 92 with only a name, and otherwise to 50. Total moves to
    /// 213.44 after 0.5 seconds only when all four strings are non-empty, else to 50.
    /// </summary>
    public void ShowScoreOnCard(GameObject card, string score_1,string score_2,string parameter_1,string parameter_2)
    {

        if (card == null)
            return;
        RectTransform sk1 = card.transform.Find("SelectedSkill_2").gameObject.GetComponent<RectTransform>();
        RectTransform sk2 = card.transform.Find("SelectedSkill_1").gameObject.GetComponent<RectTransform>();

        float skill_init = 50;
        float total_pos = 50;
        card.transform.Find("Total").gameObject.SetActive(true);

        //moving total ui down
        if (parameter_1 == string.Empty || score_1 == string.Empty ||
            parameter_2 == string.Empty || score_2 == string.Empty  ) {
            card.transform.Find("Total").gameObject.GetComponent<RectTransform>()
                      .DOAnchorPosY(total_pos, duration);
        }
        else {
            card.transform.Find("Total").gameObject.GetComponent<RectTransform>()
                      .DOAnchorPosY(213.44f, duration).SetDelay(0.5f);
        }



        if ((parameter_1 != string.Empty && score_1 != string.Empty)) {
            skill_init = 134;
        }
        if (score_1 == string.Empty && parameter_1 != string.Empty) {
            skill_init = 92;
        }

        sk2.DOAnchorPosY(skill_init, duration);
            // total_pos is reused here as the target height of sk1, not of Total.
            if ((parameter_2 != string.Empty && score_2 != string.Empty)){
            
                total_pos = 134;
            }
        if (score_2 == string.Empty && parameter_2 != string.Empty)
        {
            total_pos = 92;
        }


        sk1.DOAnchorPosY(total_pos, duration);


        sk2.transform.Find("PowerValue").GetComponent<Text>().text = score_1.ToString();
        sk2.transform.Find("Text").GetComponent<Text>().text = Utils.GetShortKeyCardParameter(parameter_1);


        sk1.transform.Find("PowerValue").GetComponent<Text>().text = score_2.ToString();
        sk1.transform.Find("Text").GetComponent<Text>().text = Utils.GetShortKeyCardParameter(parameter_2);
    }

    /// <summary>
    /// Slides every parameter row to x -100 over duration, snapping to whole pixels; ScoreAnimaiton
    /// slides them to 300.
    /// </summary>
    public void HidecardDetails()
    {
        foreach (RectTransform child in Carddetailsmask.transform)
        {
            child.DOAnchorPosX(-100, duration , true);
        }
      
    }
    /// <summary>
    /// With showCardImage, downloads the thumbnail into the opponent placeholder and hides its
    /// "Image" child once the download finishes, even if no sprite arrived. Without it, puts
    /// defaultImage on oppoentcard.
    /// </summary>
    public void ApplyRightCard(Card c,bool showCardImage)
	{

        // download right card image and show

       
        string file = Path.GetFileName(c.thmb_img);

        if (showCardImage)
        {
            GameManager.getInstance().DownloadFile(c.thmb_img, Application.temporaryCachePath + "/Cards", file, QueuePriority.Medium, null,
            (Sprite sprite) =>
            {
                if (sprite != null)
                {
                    runningViewPanel.opponentPlaceHolderCardImage.sprite = sprite;
                }

                runningViewPanel.opponentPlaceHolderCardImage.transform.Find("Image").gameObject.SetActive(false);
            });
        }
        else
        {
            oppoentcard.GetComponent<Image>().sprite = defaultImage;
		}


		

      
       

    }
    /// <summary>
    /// Snaps the left card to y 130 and slides it to x 0, or to -500 when isout, in 0.4 seconds.
    /// showtext toggles its Frame/info child.
    /// </summary>
    public void TweenLeftCard(bool isout,bool showtext) {

        float endpos = 0;

        if (isout) {
            endpos = -500f;
        }
        if (showtext)
        {
            userCard.transform.Find("Frame/info").gameObject.SetActive(true);
        }
        else {
            userCard.transform.Find("Frame/info").gameObject.SetActive(false);
        }


        Vector3 v = userCard.transform.localPosition;
        v.y = 130;
        userCard.transform.localPosition = v;
        userCard.SetActive(true);
        userCard.GetComponent<RectTransform>().DOAnchorPosX(endpos, 0.4f);

    }

    /// <summary>
    /// Mirror of TweenLeftCard for the right card, sliding out to +500.
    /// </summary>
    public void TweenRightCard(bool isout, bool showtext)
    {
        float endpos = 0;
        if (isout)
        {
            endpos = 500f;
        }
        if (showtext)
        {
            oppoentcard.transform.Find("Frame/info").gameObject.SetActive(true);
        }
        else
        {
            oppoentcard.transform.Find("Frame/info").gameObject.SetActive(false);
        }

        Vector3 v = oppoentcard.transform.localPosition;
        v.y = 130;
        oppoentcard.transform.localPosition = v;
        oppoentcard.SetActive(true);
        oppoentcard.GetComponent<RectTransform>().DOAnchorPosX(endpos, 0.4f);
 
        

    }
    /// <summary>
    /// Writes the card's stats into every parameter row, shows the confirm panel and slides the
    /// left card in. When the thumbnail download finishes, the rows slide in through ScoreAnimaiton
    /// if showScore is true, and are hidden otherwise.
    /// </summary>
    public void ApplyLeftCard(Card c, string _playerText,bool showScore = true)
    {


        string file = Path.GetFileName(c.thmb_img);
        foreach (CardParameter _parameter in Enum.GetValues(typeof(CardParameter)))
        {
            if (_parameter != CardParameter.None)
            {
                string path = _parameter + "/ValueBG/value";

                Carddetailsmask.transform.Find(path).GetComponent<Text>().text= Getvalue(_parameter,c).ToString();

            }
        }


        GameManager.getInstance().DownloadFile(c.thmb_img, Application.temporaryCachePath + "/Cards", file, QueuePriority.Medium, null,
        (Sprite sprite) =>
        {
            if (sprite != null && userCard != null)
            {
                runningViewPanel.userPlaceHolderCardImage.sprite = sprite;
            }

            runningViewPanel.userPlaceHolderCardImage.transform.Find("Image").gameObject.SetActive(false);
            if (showScore)
            {
                StartCoroutine(ScoreAnimaiton());
            }
            else {
                HidecardDetails();
            }
        });
        CardConfimed.SetActive(true);


        TweenLeftCard(false,false);
	}





    /// <summary>
    /// Toggles the parameter row p, and during the arena tutorial only in its ParamterSelect step.
    /// Clicking a selected row clears it. Selecting a new row while two are already selected first
    /// clears the first selected row in enumeration order, so at most two stay selected. p must be
    /// a key registered in Awake, and its name must parse as a CardParameter.
    /// </summary>
    public void ParameterSelected(GameObject p)
    {

        if (tutorial.ShowTutorialareana()) {
            if (tutorial.currentstate != TutorialState.ParamterSelect) {
                return;
            }
        
        }


        if (cardParamters[p] != CardParameter.None)
        {
            cardParamters[p] = CardParameter.None;
            UpdateParameter();
        }
        else
        {
            int p1 = 0;
			            // check if there is already 2 selected paremeter
			foreach (var item in cardParamters.Keys)
			{
				if(cardParamters[item] != CardParameter.None) 
				{
					p1++;
				}
			}


			if(p1 >= 2)
			{
				//need to reset the oldest one
				foreach (var item in cardParamters.Keys)
				{
					if(cardParamters[item] != CardParameter.None)
					{
						cardParamters[item] = CardParameter.None;
						break;
					}
				}
			}
			
			
			
            string parameter = p.name;
            CardParameter c_parameter = (CardParameter)Enum.Parse(typeof(CardParameter), parameter);



            cardParamters[p] = c_parameter;
            UpdateParameter();



            GameManager.getInstance().soundManager.PlaySound(ESoundEffect.generic_tab_2);

            AudioClip clip = Resources.Load<AudioClip>("Audio/sfx_card_attributes_select");
            ATSoundManager.Instance.PlaySound(Arena_Manger.instance.commonAudioSource, clip);
        }
    }


    /// <summary>
    /// Slides the parameter rows into view one after another, 0.2 seconds apart.
    /// </summary>
    public IEnumerator ScoreAnimaiton()
    {
        foreach (RectTransform child in Carddetailsmask.transform)
        {
            child.DOAnchorPosX(300, duration, true)

                  .OnComplete(() =>
                  {
                  });
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// OK button handler. When leading, the first two selected parameters in enumeration order
    /// become one and two; with fewer than two it returns and changes nothing, otherwise the turn
    /// passes. When replying, the opponent's values are revealed and SetLeftCard with SecoundCard
    /// scores the round. Afterwards the card is locked.
    /// </summary>
    public void CardConfirmed()
    {

        switch (currentstate)
        {
            case CardState.Firstcard:
               
                    one = CardParameter.None;
                    two = CardParameter.None;
                    foreach (var item in cardParamters.Keys)
                    {
                        if (cardParamters[item] != CardParameter.None)
                        {
                            if (one == CardParameter.None)
                            {
                                one = cardParamters[item];
                                continue;
                            }
                            if (two == CardParameter.None)
                            {
                                two = cardParamters[item];
                                break;
                            }
                        }
                    }
                  

                    if (one == CardParameter.None || two == CardParameter.None)
                    {
                        return;
                    }

          
                    // Passes the turn before SetLeftCard, so myTurn is already false and the bot
                    // timer is armed.
                    ResetTurn();

                break;
            case CardState.SecoundCard:

                ShowScoreOnCard(oppoentcard, Getvalue(one, opponentCard).ToString(), Getvalue(two, opponentCard).ToString(), one.ToString(), two.ToString());


                break;
        }
        SetLeftCard(playerCard.c_id, one, two, currentstate,false,true);


        tutorial.DisableTutorial();
        HidecardDetails();

        AudioClip clip = Resources.Load<AudioClip>("Audio/sfx_confirm_card_selection");
        ATSoundManager.Instance.PlaySound(Arena_Manger.instance.commonAudioSource, clip);

        // lock card
        lockcard = true;

	}

    /// <summary>
    /// True from confirmation until StartNewRound finishes; while set, OnCardSelected ignores
    /// clicks.
    /// </summary>
    bool lockcard = false;
    /// <summary>
    /// Lights the glow on the player's card only for Won, and on the opponent's card for Loss and
    /// Draw. After 2 seconds it plays ShowWonAnimation, and 4 seconds later clears the board, hands
    /// the turn over, and resets parameter selections through Awake and UpdateScoreText.
    /// GameComplete starts if the player's hand is empty.
    /// </summary>
    IEnumerator StartNewRound(BattleStatus statusBattle)
    {
        if (statusBattle == BattleStatus.Won)
        {
            userCard.transform.Find("glow").gameObject.SetActive(true);
        }
        else {
            oppoentcard.transform.Find("glow").gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(2f);

        ShowWonAnimation(statusBattle);

        yield return new WaitForSeconds(4f);
        userCard.transform.Find("glow").gameObject.SetActive(false);
        leftCard_totalScore.transform.Find("glow").gameObject.SetActive(false);

        oppoentcard.transform.Find("glow").gameObject.SetActive(false);
        rightCard_totalScore.transform.Find("glow").gameObject.SetActive(false);

        ClearRound();

        ResetCard();
        HideScoreOnCard(userCard);
        HideScoreOnCard(oppoentcard);


        // This flip plus the flip in ResetTurn leave myTurn unchanged, so the side that replied
        // last round leads the next one.
        myTurn = !myTurn;
        ResetTurn();

        // all ui ui elements should be show at begining
        Awake();

        // update score of both card to "0" since new round
        UpdateScoreText();
        if (myTurn)
        {
            infotex.text = LocalizationManager.Instance.GetText("PlaceACard").ToUpper();  
        }
        else
        {
            infotex.text = LocalizationManager.Instance.GetText("WaitingFor").ToUpper() + " " + runningViewPanel.opponentName.text.ToUpper() + " " + LocalizationManager.Instance.GetText("ToPlaceaCard").ToUpper();
        }


        // The last button was destroyed by Removecard about six seconds earlier, so childCount is
        // already 0 once the hand is empty.
        if (playercardcontent.transform.childCount == 0)
        {
            infotex.text = string.Empty;
            // player has no card left he can't play any more
            StartCoroutine(GameComplete());
        }

        lockcard = false;
    }

    public void ResetCard()
    {
        battleScreen.SetActive(true);
        ResetBothCards();
        HidecardDetails();
        runningViewPanel.ResetScoreView();
    }

    /// <summary>
    /// Puts both skill labels at y 45 at once, without a tween.
    /// </summary>
    public void HideScoreOnCard(GameObject card)
    {
        // move skills below through y axis to hide it
        RectTransform sk1 = card.transform.Find("SelectedSkill_2").gameObject.GetComponent<RectTransform>();
        RectTransform sk2 = card.transform.Find("SelectedSkill_1").gameObject.GetComponent<RectTransform>();
        Vector3 temp = sk1.transform.localPosition;
        temp.y = 45;
        sk1.transform.localPosition = temp;

        temp = sk2.transform.localPosition;
        temp.y = 45;
        sk2.transform.localPosition = temp;


    }

	/// <summary>
	/// Looping tick sound. Update starts at most one per turn because it checks for null.
	/// ResetTurn, CalculateScore, ResetData and ClearData destroy it.
	/// </summary>
	AudioSource timer_audio;
    /// <summary>
    /// Shows the remaining seconds rounded up (9.2 shows 10). The timer tint runs from green when
    /// full to red at zero: 12.5 of 25 seconds gives a Lerp factor of 0.5 and the colour (0.5, 0.5,
    /// 0). The background uses the same colour plus 0.1 per channel, with alpha 0.
    /// </summary>
    void Update()
    {
        
        if (battleTime != null)
        {
            time.text = Mathf.CeilToInt(battleTime.currenttime).ToString();

            timer_color = Color.Lerp(Color.red, Color.green, battleTime.currenttime / turnTime);
            timecolor.color = timer_color;
            timer_color.g += 0.1f;
            timer_color.r += 0.1f;
            timer_color.b += 0.1f;
            timer_color.a = 0;
            timeBackgroundColor.color = timer_color;
            // The tick starts once 10 seconds or less remain.
            if (battleTime.currenttime <= 10 && timer_audio == null)
            {
                AudioClip clip = Resources.Load<AudioClip>("Audio/timer_tick");
                timer_audio = ATSoundManager.Instance.PlaySound(null, clip, true);
            }
        }
		
		// Fades the group by 1 alpha per second while fadeGroup holds it.
		if(fadecard != null)
		{
			fadecard.alpha -= 1*Time.deltaTime;
		}

	}
	
	CanvasGroup fadecard;
	/// <summary>
	/// Fades card for 3 seconds, then restores full alpha. fadecard is a single field, so only one
	/// group fades at a time.
	/// </summary>
	IEnumerator fadeGroup(CanvasGroup card)
	{
		fadecard = card;
		yield return new WaitForSeconds(3);
		fadecard = null;
		card.alpha = 1;
	}
    /// <summary>
    /// On a Draw, the player's card moves down to y -1200 and the opponent's up to 1300. Otherwise
    /// the winner is brought to the front and grown to 1.2, while the loser fades and shrinks to
    /// 0.8. The winner then moves sideways, the loser shrinks to 0, and both fly to outpos: y -600
    /// when the player won, +600 when lost. Finally the winner's list entry gets a punch.
    /// </summary>
    public void ShowWonAnimation(BattleStatus status)
    {


        if (status == BattleStatus.Draw)
        {

            AudioClip clip = Resources.Load<AudioClip>("Audio/music_arena_card_lose");
            ATSoundManager.Instance.PlaySound(Arena_Manger.instance.commonAudioSource, clip);

            userCard.GetComponent<RectTransform>()
            .DOLocalMoveY(-1200, duration);

            oppoentcard.GetComponent<RectTransform>()
            .DOLocalMoveY(1300, duration);
          
            return;
        }

        Vector2 outpos;
        RectTransform wonCard;
        RectTransform lostCard;
        RectTransform wonPlayer;
		
		
		

        if (status == BattleStatus.Won)
        {
            outpos =new Vector2(-450,-600);


            AudioClip clip = Resources.Load<AudioClip>("Audio/music_arena_card_win");
            ATSoundManager.Instance.PlaySound(Arena_Manger.instance.commonAudioSource, clip);

            wonCard = userCard.GetComponent<RectTransform>();
            lostCard = oppoentcard.GetComponent<RectTransform>();
            wonPlayer = battleScreen.transform.parent.Find("UserCardsList/packwarUser").gameObject.GetComponent<RectTransform>();
        }
        else
        {
            outpos = new Vector2(-450, 600);
			
            AudioClip clip = Resources.Load<AudioClip>("Audio/music_arena_card_lose");
            ATSoundManager.Instance.PlaySound(Arena_Manger.instance.commonAudioSource, clip);

            wonCard = oppoentcard.GetComponent<RectTransform>();
            lostCard = userCard.GetComponent<RectTransform>();
            wonPlayer = battleScreen.transform.parent.Find("FriendCardsList/packwarUser").gameObject.GetComponent<RectTransform>();
        }


        runningViewPanel.UpdateCardValue(status, warDetails);

        wonCard.SetAsLastSibling();
		
		StartCoroutine(fadeGroup(lostCard.GetComponent<CanvasGroup>()));
        wonCard.transform.DOScale(Vector3.one*1.2f ,duration);
       
        lostCard.transform.DOScale(Vector3.one * 0.8f, duration)
                    .OnComplete(() =>
                     {
                         if (status == BattleStatus.Won)
                         {
                             userCard.GetComponent<RectTransform>()
                                       .DOLocalMoveX(300, duration);
                         }
                         else
                         {
                             oppoentcard.GetComponent<RectTransform>()
                                        .DOLocalMoveX(-300, duration);
                         }
                         lostCard.transform.DOScale(Vector3.zero, duration)
                                     .OnComplete(() =>
                                                 {
                                                     wonCard.DOAnchorPos(outpos, duration);
                                                     wonCard.transform.DOScale(Vector3.one *0.0f, duration);
                                                     lostCard.DOAnchorPos(outpos, duration)
                                                             .OnComplete(()=>
                                                                               {
                                                                               	wonPlayer.transform.DOPunchScale(Vector3.one * -0.5f, duration,
                                                                                 1, 1);

                                                                               });
                                                 });
                     });
		
    }

    /// <summary>
    /// Rebuilds one and two from cardParamters in enumeration order. Whenever it runs, through
    /// UpdateParameter or StartNewRound, the round's parameters are replaced by the player's
    /// current selection. It then refreshes the left card's totals.
    /// </summary>
    void UpdateScoreText()
    {
        one = CardParameter.None;
        two = CardParameter.None;
        foreach (var item in cardParamters.Keys)
        {
            if (cardParamters[item] != CardParameter.None)
            {
                if (one == CardParameter.None)
                {
                    one = cardParamters[item];
                    continue;
                }
                if (two == CardParameter.None)
                {
                    two = cardParamters[item];
                    break;
                }
            }
        }

        UpdateLeftCardResultText();
    }


    /// <summary>
    /// Clears the table cards and redraws the parameter rows, which also rebuilds one and two.
    /// </summary>
    void ClearRound()
    {
        playerCard = null;
        opponentCard = null;
        UpdateParameter();
    }

    /// <summary>
    /// Redraws every row: selected rows use cardDetails[0], [1] and [4], unselected rows [3], [2]
    /// and [5], so cardDetails needs at least six sprites. OK is enabled only with exactly two rows
    /// selected while leading, and disabled otherwise.
    /// </summary>
    void UpdateParameter()
    {
        int value = 0;
        foreach (var item in cardParamters.Keys)
        {
            if (cardParamters[item] == CardParameter.None)
            {
                item.GetComponent<Image>().sprite = cardDetails[3];
                 item.transform.Find("SelectButton").gameObject.GetComponent<Image>().sprite= cardDetails[2];
                item.transform.Find("SelectButton").gameObject.GetComponent<RectTransform>().sizeDelta = inactiveImageSize;
                 item.transform.Find("SelectImage").gameObject.GetComponent<Image>().sprite= cardDetails[5];
                item.transform.Find("SelectImage/SelectText").gameObject.GetComponent<Text>().text=LocalizationManager.Instance.GetText("keySelect").ToUpper();
                item.transform.Find("SelectImage/SelectText").gameObject.GetComponent<Text>().color = Color.white;
                item.transform.Find("Text").gameObject.GetComponent<Text>().color = new Color32(32,83,169,255);
            }
            else
            {
                item.GetComponent<Image>().sprite=cardDetails[0];
                item.transform.Find("SelectButton").gameObject.GetComponent<Image>().sprite= cardDetails[1];
                item.transform.Find("SelectButton").gameObject.GetComponent<RectTransform>().sizeDelta = activeImageSize;
                item.transform.Find("SelectImage").gameObject.GetComponent<Image>().sprite= cardDetails[4];
                item.transform.Find("SelectImage/SelectText").gameObject.GetComponent<Text>().text=LocalizationManager.Instance.GetText("selected").ToUpper();
                item.transform.Find("SelectImage/SelectText").gameObject.GetComponent<Text>().color = Color.white;
                item.transform.Find("Text").gameObject.GetComponent<Text>().color = new Color32(32, 83, 169, 255);
                value++;

            }
        }

        // enabled confim button if 2 paramter are selected
        if (value == 2 && currentstate == CardState.Firstcard)
        {
            CardConfimed.transform.Find("OkButton")
            .GetComponent<Button>().interactable = true;

			if(tutorial.ShowTutorialareana()) 
			{
					tutorial.ShowTutorial(TutorialState.CardConfirm);

					battleTime.Pausetime();

				
			}
        }
		else {
			CardConfimed.transform.Find("OkButton")
			.GetComponent<Button>().interactable = false;
		}

        UpdateScoreText();
    }

    /// <summary>
    /// Ends the battle: stops the music and timers, marks battlecomplete, and sends warDetails to
    /// Arena_Manger.UpdateBattleResult. After 15 seconds it calls ClearData.
    /// </summary>
    IEnumerator GameComplete()
    {

        if (backgroudMusic != null)
            Destroy(backgroudMusic.gameObject);

        runningViewPanel.ResetTextValue();
        runningViewPanel.LoadingTimer.SetActive(false);
        if (battleTime != null)
        {
            battleTime.DestroyTime();
        }

        battlecomplete = true;

        if (botruntime != null)
        {
            botruntime.DestroyTime();
        }
      
        
        Arena_Manger.instance.UpdateBattleResult(warDetails);
        Destroy(turnArrow);

        yield return new WaitForSeconds(15);

        ClearData();
    }

    /// <summary>
    /// Snaps both cards to their off-board spots at x -500 and +500, y 80, at scale 1. It also
    /// hides the rows, restores the default placeholder images and info text, and hides both
    /// totals.
    /// </summary>
    public void ResetBothCards()
    {
        userCard.transform.localPosition = new Vector3(-500f, 80f, 0f);
        oppoentcard.transform.localPosition = new Vector3(500f, 80f, 0f);

        userCard.transform.localScale = Vector3.one;
        oppoentcard.transform.localScale = Vector3.one;

        HidecardDetails();

        runningViewPanel.userCard.transform.Find("Frame/MaskBG/PlaceHolderCardImage").GetComponent<Image>().sprite = defaultImage;
		runningViewPanel.oppoenentCard.transform.Find("Frame/MaskBG/PlaceHolderCardImage").GetComponent<Image>().sprite = defaultImage;
		
		
		
        userCard.transform.Find("Frame/info").gameObject.SetActive(true);
        oppoentcard.transform.Find("Frame/info").gameObject.SetActive(true);

        leftCard_totalScore.SetActive(false);
        rightCard_totalScore.SetActive(false);
    }


    /// <summary>
    /// Destroys the player's hand button named nameS, which CreateCard names by card id. It then
    /// shows only as many opponent back placeholders as opponent ids remain: with 5 children and 3
    /// ids left, only the first three stay active.
    /// </summary>
    void Removecard(string nameS)
    {
        oppoentcardanim.enabled = false;

        if (playercardcontent.transform.Find(nameS))
        {
            Destroy(playercardcontent.transform.Find(nameS).gameObject);
        }
        int i = 0;
        foreach (Transform child in OppoentContent)
        {
            if (opponetCards.Cards.Count > i)
            {
                child.gameObject.SetActive(true);
            }
            else {
                child.gameObject.SetActive(false);
            }
            i++;
        }

    }

    /// <summary>
    /// Asks for confirmation, with the No title first and Yes second. Yes resets the battle, loads
    /// the store scene and dismisses all subviews.
    /// </summary>
    public void CreateAlertForQuitFromRight()
    {
        AlertModel alert = new AlertModel();
        alert.alertType = AlertType.Confirmation;
        alert.buttonTitles.Add(LocalizationManager.Instance.GetText("No").ToUpper());
        alert.buttonTitles.Add(LocalizationManager.Instance.GetText("Yes").ToUpper());
        alert.buttonTapped = (isYesButtonPressed) =>
        {
            if (isYesButtonPressed)
            {
                QuitAction();
                UIManager.Instance.UINatigationController.topPanel.LoadStoreScene();
                UIManager.Instance.DismissAllSubviews(null);
                
            }
        };
        alert.description = LocalizationManager.Instance.GetText("Quitbattle");
        alert.title = LocalizationManager.Instance.GetText("Warning").ToUpper();
        alert.path = "Prefabs/Alerts/AlertView";
        UIManager.Instance.alertViewController.CreateAlert(alert);
    }

    public void QuitAction()
    {

        ResetData();
        ResetBothCards();

    }


  /// <summary>
  /// When the app is paused mid-battle (hand not empty) and the arena tutorial is not showing, the
  /// battle is abandoned: the UI returns to zone view with Map as the previous state, the board
  /// resets, and Arena_Manger.QuitBattle runs. Resuming does nothing.
  /// </summary>
  void OnApplicationPause(bool pauseStatus)
    {

		 if (Arena_Manger.instance.arenatutorial.ShowTutorial())
        {
            return;
        }
		
        if (pauseStatus && playercardcontent.transform.childCount>0)
        {
            Arena_Manger.instance.Uimanger.SetState(ArenaUiState.ZoneView);
            Arena_Manger.instance.Uimanger.SetPreviousState(ArenaUiState.Map);
            ClearRound();
            ResetData(false);
		   battlecomplete = true;
			Arena_Manger.instance.QuitBattle();
        }
    }

}

/*
 * Runs the pack battle screen. Start borrows its tab views from CardsBattle.instance and takes the
 * battle screen, both cards and the detail panel from the RunningViewPanel on the second tab.
 * After a 2-second delayed Invoke it selects the current tab and fetches the user's battle
 * history; the result is applied on the main thread to the first tab's PackwarUserbattleView. The
 * card methods tween the user card on the left and the opponent card on the right with DOTween,
 * and ResetBothCards parks them at x -500 and +500. A corner trail set up by ShowAnimation is
 * advanced each frame in Update through the shared fields position, index, trailPercentage and
 * startplay. The quit alerts and OnRemoveLastSubView end the match through QuitAction and rebuild
 * the user panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Audio;
using Random = UnityEngine.Random;


/// <summary>
/// Awake publishes the first component to awake through the static instance; CreateUserBattleView
/// and OnRemoveLastSubView go through that reference.
/// </summary>
public class PackwarsViewController : PaniniBase
{

    /// <summary>
    /// Paired with tabViews by index: OnTabAction finds a view with tabs.IndexOf(toggle).
    /// </summary>
    public List<Toggle> tabs;
    /// <summary>
    /// Start replaces whatever the inspector put here with CardsBattle.instance.tabs. Index 1 must
    /// hold a RunningViewPanel.
    /// </summary>
    public List<GameObject> tabViews;

    VIPManager vipManager;

    /// <summary>
    /// Slides along x to the active toggle's local x when a tab is turned on.
    /// </summary>
    public RectTransform glowTrans;
    public GameObject battlePopUpObject;
    public int currentTab = 0;

	public RectTransform imageTrans;

	public static PackwarsViewController instance;

	public RectTransform[] child;

    public GameObject Timer;

    public RunningViewPanel runningViewPanel;
    public GameObject PackWar_UserCell;
    public Transform _parent;

    /// <summary>
    /// The highest corner index the trail may reach before stopping. With 4 corners and percentage
    /// 50 this is 4*50/100 = 2, so the trail visits corners 0, 1 and 2. Integer division truncates,
    /// so 30 gives 1.
    /// </summary>
    private int trailPercentage;
    private float objectPOSX;
    private float objectPOSY;
    public RectTransform tmptrail;
    Vector2 tmp;
    private bool startplay;
    /// <summary>
    /// Overwritten by ShowAnimation's speed argument, then raised by 1 per second in Update, so the
    /// trail speeds up as it goes.
    /// </summary>
    public float trailSpeed = 5f;
    /// <summary>
    /// NonSerialized keeps the inspector from overriding 0.8 seconds. This is the shared length of
    /// most card, detail and silver-line tweens.
    /// </summary>
    [NonSerialized]
    public float duration = 0.8f;
    /// <summary>
    /// Index into position of the corner the trail is heading for.
    /// </summary>
    private int index;

    /// <summary>
    /// Only the most recently switched-to view is tracked, so SwitchTab hides just that one view.
    /// </summary>
    private GameObject previousSelectedTabView;


    [HideInInspector]
    public GameObject userCard;

    [HideInInspector]
    public GameObject oppoenentCard;

    [HideInInspector]
    public GameObject battleScreen;

    [HideInInspector]
    public GameObject cardDetails;

    [HideInInspector]
    public GameObject store;

    [HideInInspector]
    public GameObject vs;

    private GameObject trailObject;

    private Transform userCardPosition;

    private Transform friendCardPosition;
    /// <summary>
    /// The four corners of the rect passed to ShowAnimation, rebuilt on every call.
    /// </summary>
    private List<Vector2> position = new List<Vector2>();


    /// <summary>
    /// Field initializer runs when the component is created, so LocalizationManager.Instance must
    /// already exist then. Both strings are handed to RunningViewPanel and written onto the user
    /// card's info text.
    /// </summary>
    private string playerText = LocalizationManager.Instance.GetText("PlaceACard").ToUpper();
    private string oppoenetText = "WAITING FOR THE OTHERUSER";

    static TweenCallback bbl;

    /// <summary>
    /// The base Awake runs first. Only the first instance is kept; later components leave the
    /// static reference unchanged.
    /// </summary>
    protected override void Awake()
	{
        base.Awake();

        if (instance == null)
        {
            instance = this;
        }
    }

	/// <summary>
	/// The order matters here. tabViews must be filled before tabViews[1] is read, and the card
	/// objects must be assigned before ResetBothCards, which moves them and animates cardDetails
	/// and battleScreen. The loading spinner started here is stopped in the CreateUserBattleView
	/// callback.
	/// </summary>
	protected override void Start()
	{
        base.Start();
        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        UIManager.Instance.UINatigationController.topPanel.titleText.text = LocalizationManager.Instance.GetText("PackBattle").ToUpper();

        UINavigationController.topPanel.titleText.gameObject.SetActive(true);

        SceneHandler.OnSceneLoaded();
        tabViews.Clear();
        tabViews.AddRange(CardsBattle.instance.tabs);

        runningViewPanel = tabViews[1].GetComponent<RunningViewPanel>();

        battleScreen = runningViewPanel.battleScreen;
        userCard = runningViewPanel.userCard;
        oppoenentCard = runningViewPanel.oppoenentCard;
        cardDetails = runningViewPanel.cardDetails;
        battleScreen.SetActive(false);

        Createuserpanel();

        ResetBothCards();

    }

    /// <summary>
    /// Starts the spinner and schedules CreateuserpanelAfterDelay by name after 2 seconds. Renaming
    /// that method breaks the Invoke without any compile error.
    /// </summary>
    public void Createuserpanel()
    {
        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        Invoke("CreateuserpanelAfterDelay", 2f);
    }

    public void CreateuserpanelAfterDelay()
    { 
        SelectTab(currentTab);
        // ShowStore is handed over as the callback argument.
        CreateUserBattleView(Random.Range(1, 100), Random.Range(1, 100), Random.Range(1, 100), this.transform, ShowStore);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// VIPManager holds a single callback slot, so this assignment replaces any earlier handler.
    /// OnDisable clears it again so the manager stops calling into this view while it is disabled.
    /// </summary>
    private void OnEnable()
    {
        vipManager = GameManager.getInstance().vipManager;
        vipManager.buttonVIPUpdate = buttonVIPUpdate;
    }

    private void OnDisable()
    {
        if (vipManager != null)
        {
            vipManager.buttonVIPUpdate = null;
        }
    }

    /// <summary>
    /// Re-applies the manager's current VIP flag.
    /// </summary>
    private void buttonVIPUpdate()
    {
		ConvertToVIP (vipManager.isUserVIPEnabled, true);
	}

    /// <summary>
    /// Indexes at or past tabs.Count are ignored. Setting isOn fires the toggle's onValueChanged
    /// event. If the toggle is already on, nothing happens.
    /// </summary>
    void SelectTab(int index)
    {
        if (index >= tabs.Count)
        {
            return;
        }

        if (!tabs[index].isOn)
        {
            tabs[index].isOn = true;
        }

    }

    /// <summary>
    /// Toggle groups call this for both the toggle turned off and the one turned on. Only a toggle
    /// that is now on and whose view is still hidden goes on to SwitchTab, so reselecting an open
    /// tab does not rerun its setup. The tab sound plays either way.
    /// </summary>
    public void OnTabAction(Toggle obj)
    { 
        GameObject tabView = tabViews[tabs.IndexOf(obj)];
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.generic_tab_2);
        if (obj.isOn && !tabView.activeSelf)
        {
			currentTab = tabs.IndexOf(obj);

			SwitchTab(currentTab);
			tabView.gameObject.SetActive(true);
            glowTrans.DOAnchorPosX(obj.transform.localPosition.x, 0.4f, false);
        }

    }

    /// <summary>
    /// Hides the last shown view and records the new one. Each tab index has its own side effect: 1
    /// (the running battle) hides the tab bar until QuitAction or OnRemoveLastSubView shows it
    /// again; 0 plays the intro clip; 2 clones ten rows of PackWar_UserCell under _parent on every
    /// call.
    /// </summary>
    public void SwitchTab(int currentTab)
    {
        if (previousSelectedTabView != null)
        {
            previousSelectedTabView.SetActive(false);
        }

        previousSelectedTabView = tabViews[currentTab];

        if (currentTab == 1)
        {
            this.transform.Find("TabBar_Buttons_Panel").gameObject.SetActive(false);
        }

        if (currentTab == 0)
        {
            AudioClip sound = Resources.Load<AudioClip>("Audio/battlepack_intro_2");
            ATSoundManager.Instance.PlaySound(CardsBattle.instance.commonAudioSource, sound, false, 0.0f);
        }
		if (currentTab == 2)
		{
			for (int i = 0; i < 10; ++i)
			{
				GameObject rowObject = Instantiate(PackWar_UserCell, _parent);
			}
			PackWar_UserCell.SetActive(false);
		}

		tabViews[currentTab].gameObject.SetActive(true);
    }

    /// <summary>
    /// Clones the popup under this view and fills the win and loss counts through fixed child
    /// paths. For example, winCards 3 gives "3 " plus the localized "win". isWin chooses which
    /// header object is shown and the title text. The close button destroys this particular clone.
    /// </summary>
    private void ShowBattlePopUp(bool isWin, int winCards, int loseCards)
    {
        GameObject tempObject = Instantiate(battlePopUpObject, this.transform, false);
        tempObject.transform.Find("BackGround/UserCardsInfo/BackGround/Win_Cards_Image/WinText").GetComponent<Text>().text = winCards.ToString() + " " + LocalizationManager.Instance.GetText("win");
        tempObject.transform.Find("BackGround/UserCardsInfo/BackGround/Lost_Cards_Image/LostText").GetComponent<Text>().text = loseCards.ToString() + " " + LocalizationManager.Instance.GetText("lost");

        if (isWin)
        {
            tempObject.transform.Find("WinHeaderObject").gameObject.SetActive(true);
            tempObject.transform.Find("BackGround/TitleText").GetComponent<Text>().text = "CONGRATULATIONS YOU WON";
        }
        else
        {
            tempObject.transform.Find("LostHeaderObject").gameObject.SetActive(true);
            tempObject.transform.Find("BackGround/TitleText").GetComponent<Text>().text = "YOU LOST THE BATTLE";
        }

        tempObject.transform.Find("Panel/Close_Button").GetComponent<Button>().onClick.AddListener(() => { OnCloseAction(tempObject); });

    }

    private void OnCloseAction(GameObject obj)
    {
        if (obj.activeSelf && obj != null)
        {
            Destroy(obj);
        }
    }

    /// <summary>
    /// Fires two analytics events, BattleAction with Action=BattleNow and StartPackBattle with
    /// Source=BattleNow, then plays the tap sound.
    /// </summary>
    public void OnBattleNowButtonAction()
    {
        Dictionary<string, object> parameter = new Dictionary<string, object>();
        parameter.Add("Action", "BattleNow");
        AnalyticsManager.FireAnalyticsEvent("BattleAction", parameter);


        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Source", "BattleNow");
        AnalyticsManager.FireAnalyticsEvent("StartPackBattle", parameters);

        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
    }

    public void OnSendInventoryButtonAction()
    {
        Dictionary<string, object> parameter = new Dictionary<string, object>();
        parameter.Add("Action", "SentToInventory");
        AnalyticsManager.FireAnalyticsEvent("BattleAction", parameter);
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);

    }

    /// <summary>
    /// If the trail prefab is missing from Resources, nothing happens and the trail does not start.
    /// Otherwise the trail is cloned under rectTrans and placed at the first of the four corners.
    /// </summary>
    void ShowAnimation(RectTransform rectTrans, int percentage, float speed = 2f)
    {

        RectTransform trail = null;
        string LoadStarsEffectPrefab = "prefabs/views/PackwarTrail";
        GameObject trailPrefab = Resources.Load<GameObject>(LoadStarsEffectPrefab);
        trailSpeed = speed;
        if (trailPrefab != null)
        {


            trailObject = Instantiate(trailPrefab, rectTrans.gameObject.transform, false);
            trail = trailObject.GetComponent<RectTransform>();


            // Half extents give corner offsets from the rect's pivot. For example, a 200x100 rect
            // gives (100,50), (-100,50), (-100,-50) and (100,-50), an anticlockwise path that
            // starts at the top right.
            float xSize = rectTrans.sizeDelta.x / 2;
            float ySize = rectTrans.sizeDelta.y / 2;


            position.Clear();
            position.Add(new Vector2(xSize, ySize));
            position.Add(new Vector2(-xSize, ySize));
            position.Add(new Vector2(-xSize, -ySize));
            position.Add(new Vector2(xSize, -ySize));



            // The trail begins on corner 0, so on the first Update it is already within range and
            // index moves straight on to 1.
            trail.localPosition = position[0];


            tmptrail = trail;
            // Mathf.Abs turns a negative percentage into a positive limit.
            trailPercentage = Mathf.Abs(position.Count * percentage / 100);
            index = 0;
            startplay = true;


        }
    }

    /// <summary>
    /// Runs only while startplay is set by ShowAnimation.
    /// </summary>
    private void Update()
    {

        if (startplay)
        {


            // Lerp by speed*deltaTime closes a fraction of the remaining gap each frame, so the
            // trail slows as it nears a corner and never lands exactly on it. That is why the
            // 10-unit threshold below decides arrival.
            tmptrail.localPosition = Vector2.Lerp(tmptrail.localPosition, position[index], trailSpeed * Time.deltaTime);

            trailSpeed += 1f * Time.deltaTime;

            if (Vector2.Distance(tmptrail.localPosition, position[index]) < 10f)
            {


                index += 1;

                // The trail stops after passing the trailPercentage limit or the last corner,
                // whichever comes first. With percentage 100 the limit is 4, so it stops when
                // index reaches 4 after corner 3.
                if (index > trailPercentage || index >= position.Count)
                {

                    startplay = false;

                    // The trail object is kept for one more second after movement stops, then
                    // destroyed.
                    Destroy(trailObject, 1f);
                }
            }
        }
    }


    public void SetuserDetails()
    {
        runningViewPanel.SetuserDetails();
    }

    public void ResetScoreView(Transform card)
    {
        runningViewPanel.ResetScoreView();

    }

    /// <summary>
    /// Turns the silver line off and tweens its x-scale to 0, so the next ShowCardDetails grows it
    /// from nothing. Each detail child slides to x -100 with pixel snapping.
    /// </summary>
    public void HidecardDetails()
    {
        battleScreen.transform.Find("SilverLine").gameObject.SetActive(false);
        battleScreen.transform.Find("SilverLine").GetComponent<RectTransform>().DOScaleX(0f, duration);

        foreach (RectTransform child in cardDetails.transform)
        {
            child.DOAnchorPosX(-100f, duration, true);

        }
    }

    /// <summary>
    /// Puts both cards back at x -500 and +500 (y 80) at unit scale. It restores the default
    /// placeholder sprite, shows the info overlays, hides both total scores and clears both name
    /// labels.
    /// </summary>
    public void ResetBothCards()
    {

        userCard.transform.localPosition = new Vector3(-500, 80, 0f);
        oppoenentCard.transform.localPosition = new Vector3(500, 80, 0f);

        userCard.transform.localScale = Vector3.one;
        oppoenentCard.transform.localScale = Vector3.one;

        HidecardDetails();

        userCard.transform.Find("Frame/MaskBG/PlaceHolderCardImage").GetComponent<Image>().sprite = CardsBattle.instance.defaultImage;
        oppoenentCard.transform.Find("Frame/MaskBG/PlaceHolderCardImage").GetComponent<Image>().sprite = CardsBattle.instance.defaultImage;

        userCard.transform.Find("Frame/info").gameObject.SetActive(true);
        oppoenentCard.transform.Find("Frame/info").gameObject.SetActive(true);

        CardsBattle.instance.leftCard_totalScore.SetActive(false);
        CardsBattle.instance.rightCard_totalScore.SetActive(false);

        CardsBattle.instance.playerCardNameText.text = String.Empty;
        CardsBattle.instance.OpponentCardNameText.text = String.Empty;


    }

    /// <summary>
    /// Makes the battle screen visible before resetting the cards on it, then resets the score view
    /// on RunningViewPanel.
    /// </summary>
    public void ResetCard(bool isPlayer, Transform card)
    {
        battleScreen.SetActive(true);

        ResetBothCards();

        HidecardDetails();

        ResetScoreView(card);

    }

    /// <summary>
    /// Passes the two prompt strings along so RunningViewPanel can label the cards.
    /// </summary>
    public void ApplyLeftCard(Card c, bool showScore = true)
    {
        
        runningViewPanel.ApplyLeftCard(c, playerText, oppoenetText, showScore);
        
    }

    public void ApplyRightCard(Card c, bool showCardImage)
    {
        
        runningViewPanel.ApplyRightCard(c, showCardImage, playerText, oppoenetText);
        
    }

    /// <summary>
    /// Activates the battle screen and slides the user card to the centre. With value true the
    /// detail panel slides in; with false the opponent card slides to centre instead. Either way
    /// the silver line grows back to full width.
    /// </summary>
    public void ShowCardDetails(bool value)
    {
        battleScreen.SetActive(true);

        userCard.GetComponent<RectTransform>().DOAnchorPosX(0, duration,false).OnComplete(() =>
        {
            return;
        }); 

        CardsBattle.instance.UpdateLeftCardResultText();
        

        if (value)
        {

            cardDetails.GetComponent<RectTransform>().DOAnchorPosX(0, duration, false) ;


        }
        else
        {

            oppoenentCard.GetComponent<RectTransform>().DOAnchorPosX(0, duration, false);


        }

        battleScreen.transform.Find("SilverLine").gameObject.SetActive(true);
        battleScreen.transform.Find("SilverLine").GetComponent<RectTransform>().DOScaleX(1f, duration);




    }

    /// <summary>
    /// isout sends the card to x -500, the parked spot used by ResetBothCards; otherwise it goes to
    /// x 0. The y position snaps to 130 at once, and only x is tweened over 0.4 seconds. showtext
    /// decides whether the info overlay shows playerText or is hidden and cleared.
    /// </summary>
    public void TweenLeftCard(bool isout, bool showtext)
    {
        float destinationPos = 0f;

        if (isout)
        {
            destinationPos = -500;
        }


        if (showtext)
        {

            userCard.transform.Find("Frame/info/Text").GetComponent<Text>().text = playerText;

            userCard.transform.Find("Frame/info").gameObject.SetActive(true);

        }
        else
        {

            userCard.transform.Find("Frame/info/Text").GetComponent<Text>().text = string.Empty;

            userCard.transform.Find("Frame/info").gameObject.SetActive(false);

        }

        Vector3 pos = userCard.transform.localPosition;
        pos.y = 130;
        userCard.transform.localPosition = pos;

        userCard.SetActive(true);
        userCard.GetComponent<RectTransform>().DOAnchorPosX(destinationPos, 0.4f, false);
    }

    /// <summary>
    /// Mirrors TweenLeftCard on the opponent card with a +500 exit. The info text is left as it is;
    /// only the overlay's visibility changes.
    /// </summary>
    public void TweenRightCard(bool isout, bool showtext)
    {
        float destinationPos = 0;

        if (isout)
        {
            destinationPos = 500;
        }
      

        if (showtext)
        {
            
            oppoenentCard.transform.Find("Frame/info").gameObject.SetActive(true);

        }
        else
        {
         
            oppoenentCard.transform.Find("Frame/info").gameObject.SetActive(false);

        }
        Vector3 pos = oppoenentCard.transform.localPosition;
        pos.y = 130;
        oppoenentCard.transform.localPosition = pos;

        oppoenentCard.SetActive(true);
        oppoenentCard.GetComponent<RectTransform>().DOAnchorPosX(destinationPos, 0.4f, false);

    }

    /// <summary>
    /// Moves the chosen image in world space onto the user card's placeholder. The lookup path is
    /// relative to this view's transform.
    /// </summary>
    public void OnUserCardSelect(Image userSelectedCard)
    {
        userCardPosition = transform.Find("RunningViewPanel/CardsSelectionArea/UserCard/Frame/PlaceHolderCardImage");

        userSelectedCard.gameObject.GetComponent<RectTransform>().DOMove(userCardPosition.position, duration);

    }

    /// <summary>
    /// A null card is ignored. Total drops to y 75 at once unless all four strings are non-empty;
    /// in that case it rises to y 218 after a 0.5 second delay. Each skill sits at y 134 when both
    /// its parameter and score are given and at 93 otherwise. For example, parameter_1 "A" with
    /// score_1 empty gives y1 93 and Total at 75.
    /// </summary>
    public void ShowScoreOnCard(GameObject card, string score_1, string score_2, string parameter_1, string parameter_2)
    {
        if (card == null)
        {
            return;
        }

        RectTransform skill_2 = card.transform.Find("SelectedSkill_2").gameObject.GetComponent<RectTransform>();
        RectTransform skill_1 = card.transform.Find("SelectedSkill_1").gameObject.GetComponent<RectTransform>();

        float y1 = 93f;
        float y2 = 93f;

        card.transform.Find("Total").gameObject.SetActive(true);


        if (parameter_1 == string.Empty || score_1 == string.Empty || parameter_2 == string.Empty || score_2 == string.Empty)
        {
            card.transform.Find("Total").gameObject.GetComponent<RectTransform>().DOAnchorPosY(75, duration, false);
        }
        else
        {
            card.transform.Find("Total").gameObject.GetComponent<RectTransform>().DOAnchorPosY(218, duration, false).SetDelay(0.5f);
        }


        if (parameter_1 != string.Empty && score_1 != string.Empty)
        {
            y1 = 134;
        }

        if (score_1 == string.Empty && parameter_1 != string.Empty)
        {
            y1 = 93;
        }

        skill_1.DOAnchorPosY(y1, duration, false);


        if (parameter_2 != string.Empty && score_2 != string.Empty)
        {
            y2 = 134;
        }

        if (score_2 == string.Empty && parameter_2 != string.Empty)
        {
            y2 = 93;
        }
        skill_2.DOAnchorPosY(y2, duration, false);


        skill_1.transform.Find("PowerValue").GetComponent<Text>().text = score_1.ToString();
        skill_1.transform.Find("Text").GetComponent<Text>().text = CardsBattle.instance.GetShortKeyCardParameter(parameter_1);

        skill_2.transform.Find("PowerValue").GetComponent<Text>().text = score_2.ToString();
        skill_2.transform.Find("Text").GetComponent<Text>().text = CardsBattle.instance.GetShortKeyCardParameter(parameter_2);
    }

    /// <summary>
    /// Snaps both skill badges to y 92 with no tween.
    /// </summary>
    public void HideScoreOnCard(GameObject card)
    {

        RectTransform skill_2 = card.transform.Find("SelectedSkill_2").gameObject.GetComponent<RectTransform>();
        RectTransform skill_1 = card.transform.Find("SelectedSkill_1").gameObject.GetComponent<RectTransform>();

        Vector3 pos = skill_2.transform.localPosition;
        pos.y = 92f;
        skill_2.transform.localPosition = pos;

        pos = skill_1.transform.localPosition;
        pos.y = 92f;
        skill_1.transform.localPosition = pos;

    }

    /// <summary>
    /// A coroutine, so it needs StartCoroutine. It grows the silver line and then slides each
    /// detail child to x 316, starting one child every 0.2 seconds. With three children the last
    /// slide starts at 0.4 seconds and the routine ends at 0.6 seconds.
    /// </summary>
    public IEnumerator ScoreAnimaiton()
    {


        battleScreen.transform.Find("SilverLine").gameObject.SetActive(true);
        battleScreen.transform.Find("SilverLine").GetComponent<RectTransform>().DOScaleX(1f, duration);

        foreach (RectTransform child in cardDetails.transform)
        {
            child.DOAnchorPosX(316f, duration, true).OnComplete(() =>
            {
                return;
            });
            yield return new WaitForSeconds(0.2f);

        }
    }

    /// <summary>
    /// On the running tab, slides the detail panel out to x -456.6 and brings the friend card to
    /// the centre.
    /// </summary>
    public void OnClickOkButton()
    {
        Transform tab = tabViews[1].transform;
        tab.Find("CardsSelectionArea/CardDetailsMask/CardDetails").gameObject.GetComponent<RectTransform>().DOAnchorPosX(-456.6f, duration, false);
        tab.Find("CardsSelectionArea/FriendCard").gameObject.GetComponent<RectTransform>().DOAnchorPosX(0f, duration, false);
    }

    /// <summary>
    /// The API callback is queued onto the main thread through UnityMainThreadDispatcher before any
    /// Unity objects are touched. The this != null check uses Unity's overloaded equality, so a
    /// view destroyed while the request was in flight is skipped. Losses are b_cnt minus wins; for
    /// example, 10 battles with 6 wins gives 4. A failed request shows zeros. The spinner stops in
    /// both cases.
    /// </summary>
    public void CreateUserBattleView(int rank,int battleWon,int battleLost,Transform parent, UnityAction callback)
    {
        GameManager.getInstance().apiHandler.userbattlesHistory(true, (bool isSuccess, API.BattleHistory data) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (this != null)
                {
                    GameObject tempObj = instance.tabViews[0];

                    if (isSuccess)
                    {
                        tempObj.GetComponent<PackwarUserbattleView>().SetData(data.data.battle.rnk, data.data.battle.wins, (data.data.battle.b_cnt - data.data.battle.wins), data.data.battle.d_cnt, this);
                        GameManager.getInstance().stopLoadingSpinner();
                    }
                    else
                    {
                        tempObj.GetComponent<PackwarUserbattleView>().SetData(0, 0, 0, 0, this);
                        GameManager.getInstance().stopLoadingSpinner();
                    }

                    // Moves the first tab view to the end of its sibling list so it draws above
                    // its siblings.
                    tempObj.transform.SetAsLastSibling();
                }
            });
        });
    }

    /// <summary>
    /// Both opponent methods drive the same "show" animator bool on CardsBattle;
    /// PlayOpponentAnimation also plays the card-spread clip.
    /// </summary>
    public void HideOpponent()
    {
        CardsBattle.instance.anim.SetBool("show", false);

    }

    public void PlayOpponentAnimation()
    {
        CardsBattle.instance.anim.SetBool("show", true);
        AudioClip sound = Resources.Load<AudioClip>("Audio/opponent_cards_spread");
        ATSoundManager.Instance.PlaySound(CardsBattle.instance.commonAudioSource, sound, false, 0.0f);
    }

    /// <summary>
    /// Creates the store subview and gives it the first CardsBattle tab as its data. It places the
    /// store on top, and hides both the tab bar and the first tab view.
    /// </summary>
    public void ShowStore()
    {

        string prefabPath = "prefabs/views/PackWarStoreViewPanel";

        store = GameManager.getInstance().CreateSubView(prefabPath, 0);

        this.transform.Find("TabBar_Buttons_Panel").gameObject.SetActive(false);
        GameObject parent = CardsBattle.instance.tabs[0];

        store.GetComponent<PackwarStoreView>().SetData(parent);
        store.transform.SetAsLastSibling();

        tabViews[0].SetActive(false);
    }

    /// <summary>
    /// A draw only plays the lose clip and sends the user card down and the opponent card up off
    /// screen. Won uses the user card as winner; any other status makes the opponent the winner.
    /// Both cards later fly to previousPosForLostCard, which has y -600 on a win and y +600
    /// otherwise.
    /// </summary>
    public void ShowWonAnimation(BattleStatus status)
    {
        RectTransform wonCard;
        RectTransform lostCard;
        RectTransform wonPlayer;

        Vector2 previousPosForLostCard;

        

        if (status == BattleStatus.Draw)
        {
            AudioClip sound = Resources.Load<AudioClip>("Audio/battlepack_lose"); ;
            ATSoundManager.Instance.PlaySound(CardsBattle.instance.commonAudioSource, sound, false, 0.0f);

            userCard.GetComponent<RectTransform>().DOLocalMoveY(-1200, duration);

            oppoenentCard.GetComponent<RectTransform>().DOLocalMoveY(1300, duration);
            return;
        }

        else if (status == BattleStatus.Won)
        {

            previousPosForLostCard = new Vector2(-450f, -600f);
            AudioClip sound = Resources.Load<AudioClip>("Audio/battlepack_win");
            ATSoundManager.Instance.PlaySound(CardsBattle.instance.commonAudioSource, sound, false, 0.0f);

            wonCard = userCard.GetComponent<RectTransform>();
            lostCard = oppoenentCard.GetComponent<RectTransform>();
            wonPlayer = battleScreen.transform.parent.Find("UserCardsList/packwarUser").gameObject.GetComponent<RectTransform>();
        }
        else 
        {

            previousPosForLostCard = new Vector2(-450f, 600f);
            AudioClip sound = Resources.Load<AudioClip>("Audio/battlepack_lose");
            ATSoundManager.Instance.PlaySound(CardsBattle.instance.commonAudioSource, sound, false, 0.0f);

            wonCard = oppoenentCard.GetComponent<RectTransform>();
            lostCard = userCard.GetComponent<RectTransform>();
            wonPlayer = battleScreen.transform.parent.Find("FriendCardsList/packwarUser").gameObject.GetComponent<RectTransform>();
        }
        // Putting the winning card last among its siblings draws it over the loser while the two
        // grow to 1.2 and shrink to 0.8.
        wonCard.transform.SetAsLastSibling();

        wonCard.DOScale(Vector3.one * 1.2f, duration);


        // Each step starts from the previous tween's OnComplete. The cards swap sides at x 300 and
        // -300 and the winner's shine turns on. Both cards then fly to the same point and shrink
        // to 0, the winning player's icon gets a punch-scale, and finally the card values are
        // updated.
        lostCard.DOScale(Vector3.one * 0.8f, duration).OnComplete(delegate ()
        {
            userCard.GetComponent<RectTransform>().DOLocalMoveX(300, duration,false);
            if (status == BattleStatus.Won) { runningViewPanel.playerCardShine.SetActive(true); }
            else { runningViewPanel.opponentCardShine.SetActive(true); }
            oppoenentCard.GetComponent<RectTransform>().DOLocalMoveX(-300, duration,false).OnComplete(delegate ()
            {
                wonCard.DOAnchorPos(previousPosForLostCard, duration);
                lostCard.DOAnchorPos(previousPosForLostCard, duration);

                lostCard.DOScale(Vector3.one * 0f, duration); ;
                wonCard.DOScale(Vector3.one * 0f, duration).OnComplete(delegate ()
                {
                    // The FriendCardsList animator is off during the punch so it cannot overwrite
                    // the scale tween. It is turned back on once the punch completes.
                    battleScreen.transform.parent.Find("FriendCardsList").gameObject.GetComponent<Animator>().enabled = false;

                    wonPlayer.DOPunchScale(Vector3.one * -0.5f, duration, 1, 1f).OnComplete(() => 
                    {
                        battleScreen.transform.parent.Find("FriendCardsList").gameObject.GetComponent<Animator>().enabled = true;
                        runningViewPanel.UpdateCardValue(status, CardsBattle.instance.warDetails);
                    });

                    
                });
            });
        });
    }

    /// <summary>
    /// Each call creates a new VS icon at (0,-130); vs points only to the latest one.
    /// </summary>
    public void LoadVsAnimation()
    {
        string vsPrefab = "prefabs/views/VS_Icon";
        GameObject prefab = Resources.Load(vsPrefab) as GameObject;
        vs = Instantiate(prefab, this.transform,false);
        vs.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -130);
    }

    /// <summary>
    /// Does nothing while the pack battle tutorial reports it is showing. On Yes the sub-screen
    /// stack is cleared and the match is ended. The user panel then reloads through the delayed
    /// Createuserpanel, the top bar's left button becomes the Home image, and the current view
    /// drops its last subview.
    /// </summary>
    public void CreateAlertForQuitFromLeft()
    {

        if (CardsBattle.instance.tutorial.ShowTutorialPackBattle())
        {
            return;
        }

        AlertModel alertModel = new AlertModel();
        alertModel.alertType = AlertType.Confirmation;
        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("No").ToUpper());
        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Yes").ToUpper());
        alertModel.buttonTapped = (isYesButtonPressed) =>
        {

            if (isYesButtonPressed)
            {
                UIManager.Instance.UINatigationController._subScreenViewStack.Clear();

                QuitAction();

                Createuserpanel();

                if (UIManager.Instance.UINatigationController.currentView != null)
                {
                    if (UIManager.Instance.UINatigationController.topPanel != null)
                    {
                        UIManager.Instance.UINatigationController.topPanel.SetImage(ButtonSide.Left, TopBarImages.Home);
                    }
                    
                    UIManager.Instance.UINatigationController.currentView.OnRemoveLastSubView();
                } 
            }
        };
        alertModel.description = LocalizationManager.Instance.GetText("SystemWillContinueOnBehalfOfYou");
        alertModel.title = LocalizationManager.Instance.GetText("Warning").ToUpper();
        alertModel.path = "Prefabs/Alerts/AlertView";

        UIManager.Instance.alertViewController.CreateAlert(alertModel);
    }
    /// <summary>
    /// Uses the same tutorial guard and confirmation alert as the left version, but Yes ends the
    /// match, loads the store scene and dismisses all subviews.
    /// </summary>
    public void CreateAlertForQuitFromRight()
    {

        if (CardsBattle.instance.tutorial.ShowTutorialPackBattle())
        {
            return;
        }

        AlertModel alertModel = new AlertModel();
        alertModel.alertType = AlertType.Confirmation;
        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("No").ToUpper());
        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Yes").ToUpper());
        alertModel.buttonTapped = (isYesButtonPressed) =>
        {

            if (isYesButtonPressed)
            {
                QuitAction();
                UIManager.Instance.UINatigationController.topPanel.LoadStoreScene();
                UIManager.Instance.DismissAllSubviews();
            }           
        };
        alertModel.description = LocalizationManager.Instance.GetText("SystemWillContinueOnBehalfOfYou");
        alertModel.title = LocalizationManager.Instance.GetText("Warning").ToUpper();
        alertModel.path = "Prefabs/Alerts/AlertView";

        UIManager.Instance.alertViewController.CreateAlert(alertModel);
    }

    /// <summary>
    /// Acts only when both singletons exist. It destroys the current match, hides the running tab,
    /// resets CardsBattle data and both cards, and destroys the battle timer if there is one. It
    /// then clears the started flag, hides the loading timer and shows the tab bar again.
    /// </summary>
    public void QuitAction()
    {
        if (instance != null && CardsBattle.instance != null)
        {
            ConnectionSetup.Getinstance().DestroyPreviousMatch();

            CardsBattle.instance.tabs[1].SetActive(false);

            CardsBattle.instance.ResetData(true);

            ResetBothCards();

            if (CardsBattle.instance.battleTime != null)
            {
                CardsBattle.instance.battleTime.DestroyTime();
            }

            CardsBattle.instance.isBattleStarted = false;

            runningViewPanel.LoadingTimer.SetActive(false);

            this.transform.Find("TabBar_Buttons_Panel").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Ignored while the tutorial is showing. Otherwise it restores the tab bar, runs the base
    /// removal, switches back to tab 0 and reloads the user panel through the static instance.
    /// </summary>
    public override void OnRemoveLastSubView()
    {
        if (CardsBattle.instance.tutorial.ShowTutorialPackBattle())
        {
            return;
        }


        this.transform.Find("TabBar_Buttons_Panel").gameObject.SetActive(true);

        base.OnRemoveLastSubView();

        SwitchTab(0);
        instance.Createuserpanel();
    }
}

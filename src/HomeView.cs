/*
 * Drives the home screen. It shows the player's cached profile, coins, cards, trades, friends,
 * level ring and team logo at once, then refreshes them from the server and redraws them through
 * the same UpdateUserDetails path. After the refresh it decides whether to lock the UI and spawn
 * the onboarding overlay, or to show a one-time sign-up popup. Later score changes arrive through
 * the data handler's OnScoreUpdate event and patch single fields in UpdateScore; OnDestroy removes
 * that subscription. A chain of timed Invoke calls plays the launch animations, loads the banner
 * ads panel and then turns on its scrolling.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
public class HomeView : EldalixBase
{
    [Header ("Hand Ref")]
    public Text levelNumber;
    public Text playerNameText;
    public Text teamNameText;
    public Text coinsText;
    public Text friendsCountText;
    public Text tradesCountText;
    public Text cardsCountText;
    public Image levelImage;
    public Image teamLogo;
    public Image teamLogoMask;
	public GameObject eldalixLogos;
    public Image profilePic;
    public TeamDetailsModel team;
    public RewardData dailyRewardPanel;
    public HomeTradeViewController homeTradeViewControllerObj;
    public HomeInsertViewController homeInsertViewControllerObj;
    public GameObject middleSection;
    public Animator animatorComponent;
    public Animator logoAnimator;
	
    /// <summary>
    /// Instantiated under the top canvas rather than under this view, so OnDestroy destroys it
    /// explicitly. It stays null until the prefab load in PlayLaunchAnimations completes.
    /// </summary>
    private GameObject bannerAdsPanel;
	/// <summary>
	/// Cached in Start. The callbacks and the later methods use it, so it is null before Start has
	/// run.
	/// </summary>
	private GameManager gameManager;

	protected override void Awake()
	{
        base.Awake();
	}

	/// <summary>
	/// Joins the bytes as decimal numbers separated by commas, so {1, 20, 3} gives "1,20,3". An
	/// empty array gives an empty string.
	/// </summary>
	private string ConvertByteToString(byte[] val){
		string byteString = string.Empty;
		for (int i = 0; i < val.Length; i++) {
			if (i != 0) {
				byteString = byteString + ",";	
			}
			byteString = byteString + val [i].ToString();
		}
		return byteString;
	}

	/// <summary>
	/// Fetches the card hunter settings and stores the returned key and map style in PlayerPrefs,
	/// under key names held by GameManager. On failure nothing is written, so values stored earlier
	/// remain.
	/// </summary>
	public void DownloadCardHunterSettings(){
		GameManager.getInstance().apiHandler.GetCardHunterSettings (true, (bool status, CardhunterSettings data) => {
			// Unity overloads the null comparison for components, so this check is false once the
			// view has been destroyed, and a late response is then ignored.
			if (status && this != null)
			{
				PlayerPrefs.SetString(GameManager.getInstance().cardHunterSettingsKey,data.data.key);	
				PlayerPrefs.SetString(GameManager.getInstance().cardHunterMapStyle,data.data.style);	
			}
		});
	}

	protected override void Start()
	{
        base.Start();
		AnalyticsManager.FirePage("HOME");
		Dictionary<string,object> dict = new Dictionary<string,object>();
		dict.Add ("ScreenName","Home");
		AnalyticsManager.FireAnalyticsEvent ("ScreenEvent",dict);

        // When the navigation controller has no top panel, one is searched for in the scene and
        // registered, so topBar is usable further down.
        TopPanel topBar = UIManager.Instance.UINatigationController.topPanel;
        if (topBar == null)
        {
            topBar = FindObjectOfType<TopPanel>();
            UIManager.Instance.SetNavigationalTopPanel(topBar);
        }

        gameManager = GameManager.getInstance();

		// Any running spinner is stopped before a new one starts on the current view's top canvas.
		// The refresh callback below stops the new one when the response comes back.
		gameManager.stopLoadingSpinner();
        // Paired with the removal in OnDestroy, so the event does not keep calling into a
        // destroyed view.
        gameManager.dataHandler.OnScoreUpdate += UpdateScore;

        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);

        // The reward status GameManager fetched earlier may still be null here, and in that case
        // the reward panel is left untouched.
        if (gameManager.dailyRewardStatus != null)
        { 
			SetRewardsPanel (gameManager.dailyRewardStatus);
		} 

        gameManager.vipManager.CheckUserVIP();
        gameManager.CallDailyBonusRemainingTimeAPI();

		// Cached details are drawn first, so the screen is filled before the network refresh in
		// the callback below returns.
		UserDetailsResponseModel userdetails = gameManager.dataHandler.GetLatestUserDetails();
		UpdateUserDetails (userdetails);

		GameManager.getInstance().DownloadAvatarImages();	

		gameManager.dataHandler.GetUpdatedUserDetails (true,(UserDetailsResponseModel userDetail) => {
			
			// Returns early if the home view was destroyed before the response arrived, which also
			// skips LoadOnboardingView.
			if (this == null)
			{return;}
			GameManager.getInstance().stopLoadingSpinner();
			// On a null response the cached details stay on screen, but onboarding is still
			// evaluated below.
			if (userDetail != null)
			{
				gameManager.dataHandler.SetLocalUserDetails(userDetail);
				UpdateUserDetails (userDetail);
				// An on_boarding value of 0 means onboarding is unfinished. The home canvas and
				// the top panel are made non-interactable so only the onboarding overlay takes
				// input, and at stage 3 the no-trades placeholder is hidden again.
				if (userDetail.on_boarding.Equals (0)) {
					homeTradeViewControllerObj.noTradesObject.SetActive(true);
					transform.parent.GetComponent<CanvasGroup>().interactable = false;
					UIManager.Instance.UINatigationController.topPanel.GetComponent<CanvasGroup>().interactable = false;
					if (userDetail.on_boarding_stage.Equals (3)) {
						homeTradeViewControllerObj.noTradesObject.SetActive (false);
					}
				}
				// Trade alerts load only when on_boarding is 1, while insert alerts load for every
				// non-null response.
				if (userDetail.on_boarding.Equals (1)) {
					homeTradeViewControllerObj.LoadTradeAlerts (userDetail);
				}
				homeInsertViewControllerObj.LoadInsertAlerts (userDetail);
				NotificationManager.Instance.UploadDeviceTokenToServer ();
				AnalyticsManager.FireUserInfo (userDetail,NotificationManager.Instance.deviceToken,gameManager.vipManager.isUserVIPEnabled,gameManager.IsRegisteredUser(),false,LocalizationManager.Instance.GetServerLanguage());
		
			}
			LoadOnboardingView ();
		});
		 
		// Starts the timed chain: the middle section shows now, PlayLaunchAnimations runs 0.4s
		// later, the helmet animation starts 4s after the banner prefab loads, and the banner is
		// shown 2s after that.
		ActivateMiddleSection ();
		SceneHandler.topPanel.go_TextScroll.SetActive (true);
		topBar.topLeftImage.SetActive (true);
		topBar.topRightImage.SetActive (true);
		animatorComponent.SetTrigger ("Launch");
		logoAnimator.SetTrigger ("Launch");

		DownloadCardHunterSettings ();
	}

	/// <summary>
	/// Writes each counter and name from the given details into the UI, and asynchronously fetches
	/// the profile picture, team logo and level data. Null details leave the UI unchanged.
	/// </summary>
	private void UpdateUserDetails(UserDetailsResponseModel userDetails)
	{
		if (userDetails != null)
		{
			string url = userDetails.profile_picture;
			if (!string.IsNullOrEmpty (url)) {
				// The sprite callback checks profilePic because it can arrive after the view is
				// gone.
				GameManager.getInstance ().GetProfilePic (url,true, (Sprite sprite) =>{
					if (profilePic != null)
						profilePic.sprite = sprite;
				});
			}
			cardsCountText.text = userDetails.score.cards.ToString();
			int coins = userDetails.score.coins;
			// Above one million, coins are shown in millions with one decimal, so 2,500,000 prints
			// "2.5M". Exactly 1,000,000 still prints in full.
			if (coins > 1000000)
				coinsText.text = string.Format ("{0:0.0}M", coins / 1000000.0f);
			else
				coinsText.text = coins.ToString();

			if ((!string.IsNullOrEmpty(userDetails.nick_name)) && (playerNameText != null))
			{
				playerNameText.text = userDetails.nick_name.ToUpper();
			}
			// An empty team name clears the label rather than leaving earlier text in place.
			if (!string.IsNullOrEmpty(userDetails.fav_team))
			{
                teamNameText.text = userDetails.fav_team.ToUpper();
			}
			else
			{
				teamNameText.text = string.Empty;
			}
            levelNumber.text = userDetails.score.level.ToString();
            tradesCountText.text = userDetails.score.trades.ToString();
            friendsCountText.text = userDetails.friends.ToString();
            this.SetTeamHelmet(userDetails.team_id);

			// The ring fill is current XP divided by the level's end XP, so 450 of 1000 gives
			// 0.45. The ring colour is parsed from the level's HTML colour string.
			gameManager.dataHandler.GetLevelDetails (userDetails.score.level, (LevelsDetail levelDetails) => {
				if (levelDetails != null && levelImage != null && userDetails != null) {
					levelImage.fillAmount = userDetails.score.xp_points / (float)levelDetails.end_xp;
					Color levelColor = new Color ();
					ColorUtility.TryParseHtmlString (levelDetails.clr, out levelColor);
					levelImage.color = levelColor;
				}
			});
		}
	}

	/// <summary>
	/// Fires the launch triggers again once the loading animation finishes, in addition to the
	/// triggers fired at the end of Start.
	/// </summary>
	public override void LoadingAnimationCompleted()
	{
        base.LoadingAnimationCompleted();
		animatorComponent.SetTrigger ("Launch");
		logoAnimator.SetTrigger ("Launch");
	}

	private void LoadOnboardingView ()
	{
		// Reads the latest cached details, which the refresh callback has just replaced if the
		// server responded.
		UserDetailsResponseModel userdetails = GameManager.getInstance().dataHandler.GetLatestUserDetails();
		// The FindObjectOfType check stops a second onboarding overlay from being created while
		// one is already in the scene.
		if (userdetails.on_boarding.Equals (0) && FindObjectOfType<OnBoardingView> () == null) {
			
			gameManager.LoadPrefabAsync ("Prefabs/Views/OnBoardingView", (GameObject obj) => {
				GameObject _onBoardingObj = Instantiate (obj, SceneHandler.topCanvas.transform);
				OnBoardingView _onBoardingToturialView = _onBoardingObj.GetComponent<OnBoardingView>();
				int statgeCount = userdetails.on_boarding_stage;
				int stepCount = userdetails.on_boarding_step_count;
				// Only two resume points start a coroutine: stage 1 step 1 shows the store button,
				// and stage 3 step 0 starts the bot trade. Any other stage only instantiates the
				// overlay.
				if (statgeCount.Equals (1) && stepCount.Equals (1)) {
					StartCoroutine(_onBoardingToturialView.ShowStoreButton (false));
				} else if (statgeCount.Equals (3) && stepCount.Equals (0)) {
					StartCoroutine (_onBoardingToturialView.ShowBotTrade ());
				}
			});
		} else if (!gameManager.IsRegisteredUser () && PlayerPrefs.HasKey ("ONBOARDPOPUP")) {
			int iCheckOnboardPopup = PlayerPrefs.GetInt ("ONBOARDPOPUP");
			if (iCheckOnboardPopup.Equals (0)) {
				PlayerPrefs.SetInt ("ONBOARDPOPUP", 1);
				string signUpMessage = LocalizationManager.Instance.GetText("SignUpTo5000Coins").ToUpper();
				// The "@" placeholder in the localized message is replaced by the sign-up coin
				// amount.
				signUpMessage = signUpMessage.Replace("@",GameManager.getInstance().SignUpCoins.ToString());
				GameManager.getInstance ().CreateOnboardingAlert (LocalizationManager.Instance.GetText("Congratulations").ToUpper(), signUpMessage, true);
			}
		}
	}

	public void SetRewardsPanel(DailyRewardsStatus status)
	{
		dailyRewardPanel.SetView (status);
	}

	/// <summary>
	/// Runs 0.4s after ActivateMiddleSection through Invoke by name, so renaming this method breaks
	/// the chain without any compile error.
	/// </summary>
	private void PlayLaunchAnimations()
	{
        SceneHandler.OnSceneLoaded();
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.home_launch);

		gameManager.LoadPrefabAsync ("Prefabs/Home/BannerAdsPanel", (GameObject obj) => {
			bannerAdsPanel = Instantiate (obj, SceneHandler.topCanvas.transform,false);
			// Making it the first sibling draws the banner panel behind the other children of the
			// top canvas.
			bannerAdsPanel.transform.SetAsFirstSibling();
			//we will be calling start helmet animation after 4 secs.
			Invoke("StartHelmetMovingAnimation",4);
		});
	}

	private void ActivateMiddleSection()
	{
		middleSection.SetActive (true);
		Invoke ("PlayLaunchAnimations", 0.4f);
	}

	public void OpenStore()
	{
		Dictionary<string,object> dict = new Dictionary<string, object>();
		dict.Add("VisitThrough", "ClickOnStore");
		AnalyticsManager.FireAnalyticsEvent ("VisitStore", dict);
        gameManager.storeDriven = "ClickOnStore";
        gameManager.sceneController.SwitchScene (SceneType.StoreScene);
	}

	/// <summary>
	/// The logo and its mask both get the same sprite. A null sprite leaves the previous logo in
	/// place.
	/// </summary>
	public void SetTeamHelmet(string _TeamID)
	{
		GameManager.getInstance().GetTeamLogo(_TeamID,(Sprite sprite) =>
		{
			if (sprite != null)
			{
				teamLogoMask.sprite = sprite;
                //Has to set logos sprite as well
                teamLogo.sprite = sprite;
            }
		});

    }

	/// <summary>
	/// Invoked by name 4s after the banner panel loads. It logs the home activity and schedules
	/// StartHelmetEndAnimation 2s later.
	/// </summary>
	private void StartHelmetMovingAnimation()
	{
		AnalyticsManager.FireActivity ("home");
		Invoke ("StartHelmetEndAnimation", 2f);
	}

	/// <summary>
	/// Relies on bannerAdsPanel being assigned. This holds because it is scheduled only from the
	/// chain that starts in the banner load callback.
	/// </summary>
	private void StartHelmetEndAnimation()
	{
		bannerAdsPanel.SetActive (true);
		bannerAdsPanel.GetComponent<ADSBannersView>().isEnableAllowed = true;
		bannerAdsPanel.GetComponent<ADSBannersView> ().OnEnableBannerScroll ();
	}
	public void OpenProfileView()
	{
		Dictionary<string,object> dict = new Dictionary<string, object> ();
		dict.Add ("Action","Profile");
		AnalyticsManager.FireAnalyticsEvent ("TapInHome", dict);
		gameManager.sceneController.SwitchScene (SceneType.ProfileScene);
	}

	/// <summary>
	/// Handler for the data handler's OnScoreUpdate event. Each case updates one field, and
	/// canDestroyAfterAnimation is not read here.
	/// </summary>
	public void UpdateScore(ScoreType type, int value, bool canDestroyAfterAnimation)
    {
		switch (type)
        {
			case ScoreType.Level:
				if (levelNumber != null) {
					levelNumber.text = value.ToString ();
				}
                break;

            case ScoreType.Cards:
				if (cardsCountText != null) {
					cardsCountText.text = value.ToString ();
				}
                break;

            case ScoreType.Coins:
			// Uses the same million formatting as UpdateUserDetails.
			if (value > 1000000)
				coinsText.text = string.Format ("{0:0.0}M", value / 1000000.0f);
			else
				coinsText.text = value.ToString ();
            break;

            // XP updates ignore value. They recompute the ring from the latest cached details and
            // fetch the level data asynchronously.
            case ScoreType.Xp:
                DataHandler dataHandler = GameManager.getInstance().dataHandler;
                UserDetailsResponseModel userDetails = dataHandler.GetLatestUserDetails();
                dataHandler.GetLevelDetails(userDetails.score.level, (LevelsDetail levelDetails) => {
                    if (levelDetails != null && levelImage != null && userDetails != null)
                    {
                        levelImage.fillAmount = userDetails.score.xp_points / (float)levelDetails.end_xp;
				      	Color levelColor = new Color ();
						ColorUtility.TryParseHtmlString (levelDetails.clr, out levelColor);
						levelImage.color = levelColor;
                    }
                });
				break;
        }
    }

	/// <summary>
	/// Destroys the banner panel, which lives under the top canvas and would otherwise outlive this
	/// view. It then unsubscribes from score updates if GameManager still exists.
	/// </summary>
	protected override void OnDestroy()
	{
		Destroy(bannerAdsPanel);
		GameManager gameManager = GameManager.getInstance();
        if (gameManager != null)
            gameManager.dataHandler.OnScoreUpdate -= UpdateScore;
        base.OnDestroy();
	}
}

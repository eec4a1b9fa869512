// The game's manager: the singleton kept across scenes that starts the launch, holds the API and
// data handlers, the scene controller and the game-wide state, and decides where the launch goes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using API;
using UnityEngine;

public class GameManager : MonoBehaviour
{
	static GameManager instance;

	#region Handlers
	/// <summary>
	/// The API handler, on this object (or on a child the scene gives it).
	/// </summary>
	public APIHandler apiHandler;
	public VIPManager vipManager;
	public PlaySoundManager soundManager;
	[NonSerialized] public DataHandler dataHandler;
	[NonSerialized] public SceneController sceneController;
	/// <summary>
	/// The scene handler of the scene shown now; each scene's handler registers itself on Start.
	/// </summary>
	[NonSerialized] public SceneHandler sceneHandler;
	[NonSerialized] public DeepLinkManager deepLinkManager;
	[NonSerialized] public HTTPRequestHandler requestHandler;

	AchievementController _achievementController;

	/// <summary>
	/// Made on first use, which starts the fetch of the achievements; its cell is the AchievementCell prefab.
	/// </summary>
	public AchievementController achievementController {
		get {
			if (_achievementController == null) {
				_achievementController = new AchievementController (this);
				_achievementController.achiementCellObject = Resources.Load<GameObject> ("Prefabs/User_Profile/AchievementCell");
			}
			return _achievementController;
		}
	}
	#endregion

	#region State
	/// <summary>
	/// The country code of the device's locale.
	/// </summary>
	[NonSerialized] public string region = string.Empty;
	/// <summary>
	/// Where the player entered the store from, for its analytics ("ClickOnBanner", ...).
	/// </summary>
	[NonSerialized] public string storeDriven = string.Empty;
	[NonSerialized] public List<TeamDetailsModel> allTeams = new List<TeamDetailsModel> ();
	[NonSerialized] public DailyRewardsStatus dailyRewardStatus;
	[NonSerialized] public int inventoryPacksCount;
	[NonSerialized] public int battlePackCount;
	/// <summary>
	/// The coins a featured trade costs and the coins a guest gets for signing up, from the
	/// avatars reply.
	/// </summary>
	[NonSerialized] public int TradeCost;
	[NonSerialized] public int SignUpCoins;
	/// <summary>
	/// The seconds counted while startCounting is set (the free battle pack's timer).
	/// </summary>
	[NonSerialized] public float elapsedTime;
	[NonSerialized] public bool startCounting;
	[NonSerialized] public string payLoadData = string.Empty;
	/// <summary>
	/// "YES" once the player has chatted one to one / in the community chat.
	/// </summary>
	[NonSerialized] public string oneChat = "NO";
	[NonSerialized] public string groupChat = "NO";
	[NonSerialized] public bool isTeamUpdated;
	[NonSerialized] public bool isArena;
	[NonSerialized] public bool cardTouched;
	[NonSerialized] public GameObject cbAlertView;
	[NonSerialized] public GameObject currentYear;
	[NonSerialized] public GameObject currentWeek;
	[NonSerialized] public GameObject leaderBoardCurrentWeek;
	[NonSerialized] public GameObject leaderBoardSroll;
	[NonSerialized] public GameObject leaderMainBoardSroll;
	[NonSerialized] public List<PackDetail> packWarPacks = new List<PackDetail> ();
	[NonSerialized] public BPLeader userL = new BPLeader ();
	[NonSerialized] public BPLeader userLWin = new BPLeader ();
	[NonSerialized] public powerUpsData powerData;
	[NonSerialized] public EnergyManager selectedPower;
	[NonSerialized] public ComboSelectedCards powerAppliedModel;
	[NonSerialized] public List<Card> comboscards = new List<Card> ();
	[NonSerialized] public Dictionary<string, int> powerUpdata = new Dictionary<string, int> ();
	/// <summary>
	/// The card picture shown while a card's own picture loads.
	/// </summary>
	public Sprite cardPlaceHolder;
	/// <summary>
	/// The PlayerPrefs keys of the Card Hunter map's settings key and style.
	/// </summary>
	public readonly string cardHunterSettingsKey = "CardHunterSettingsKey";
	public readonly string cardHunterMapStyle = "CardHunterMapStyle";

	/// <summary>
	/// Set once the launch has ended (StartGame ran).
	/// </summary>
	public bool IsGameLaunched { get; private set; }
	#endregion

	#region Events
	/// <summary>
	/// Raised when the launch goes on with a saved token.
	/// </summary>
	public Action OnTokenReceived;
	/// <summary>
	/// Raised with the new state when the device's network or the servers come or go (going, the
	/// no-internet alert shows).
	/// </summary>
	public Action<bool> OnQuanorexReachabilityChanged;
	public Action<bool> GroupToggleAction;
	public Action<bool, Card> BookMarkAction;
	public Action<bool, Card> WishListAction;
	public Action<Card> CardTapAction;
	public Action<bool> powerUpPerchased;
	#endregion

	GameObject loadingSpinner;
	bool isReachable = true;
	/// <summary>
	/// The answer of the last connectivity check of the servers (NetworkCheck, on its AppConfig URL),
	/// made every few seconds once the launch has started.
	/// </summary>
	bool serversReachable = true;
	const float ConnectivityCheckSeconds = 5f;

	const string LoadingSpinnerPath = "Prefabs/Common/LoadingSpinner";

	public static GameManager getInstance ()
	{
		if (instance == null) {
			instance = FindObjectOfType<GameManager> ();
		}
		return instance;
	}

	void Awake ()
	{
		if (instance != null && instance != this) {
			Destroy (gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad (gameObject);

		// Replies read from the cache arrive on a worker thread and are handed to the main thread
		// through the dispatcher, so it must exist before any of them.
		UnityMainThreadDispatcher.Instance ();

		if (apiHandler == null) {
			apiHandler = GetComponent<APIHandler> ();
			if (apiHandler == null) {
				apiHandler = gameObject.AddComponent<APIHandler> ();
			}
		}
		if (vipManager == null) {
			vipManager = GetComponent<VIPManager> ();
			if (vipManager == null) {
				vipManager = gameObject.AddComponent<VIPManager> ();
			}
		}
		if (soundManager == null) {
			soundManager = new PlaySoundManager ();
		}
		isReachable = Application.internetReachability != NetworkReachability.NotReachable;
	}

	void Update ()
	{
		bool reachable = Application.internetReachability != NetworkReachability.NotReachable && serversReachable;
		if (reachable != isReachable) {
			isReachable = reachable;
			if (!reachable) {
				UIManager.Instance.alertViewController.CreateAlert (LocalizationManager.Instance.GetText ("Warning"), LocalizationManager.Instance.GetText ("LostInternet"),
					AlertType.NoInternet, new List<string> { LocalizationManager.Instance.GetText ("Ok").ToUpper () });
			}
			if (OnQuanorexReachabilityChanged != null) {
				OnQuanorexReachabilityChanged (reachable);
			}
		}

		if (startCounting) {
			elapsedTime += Time.deltaTime;
		}
	}

	void CheckConnectivity ()
	{
		serversReachable = NetworkCheck.CheckConnectivity ();
	}

	#region Launch
	/// <summary>
	/// Starts the launch: the scene controller, the data handler, analytics and the launch downloads
	/// (which the launch scene's loading bar follows).
	/// </summary>
	public void Initialize ()
	{
		sceneController = new SceneController ();
		dataHandler = new DataHandler (this);
		deepLinkManager = new DeepLinkManager ();
		requestHandler = new HTTPRequestHandler ();
		AnalyticsManager.StartAnalyticsManager ();
		// The arena's map prefetch, once the launch goes on with the player's token.
		new Arena_Content_Downloaded ();
		InvokeRepeating ("CheckConnectivity", ConnectivityCheckSeconds, ConnectivityCheckSeconds);

		dataHandler.timestamps = TimeStamps.Read ();
		dataHandler.timestamps.GetLatestTimeStamps ();
	}

	/// <summary>
	/// Ends the launch: a player with a saved token goes to the scene of the push that started the game
	/// (payLoadData), or else (where the push opened none) to the Home scene, a new one to the Login
	/// scene. Push deep links are followed from then on.
	/// </summary>
	public void StartGame ()
	{
		IsGameLaunched = true;
		deepLinkManager.IsInitialized = true;
		if (File.Exists (AppConfig.Instance.TokenPath)) {
			if (OnTokenReceived != null) {
				OnTokenReceived ();
			}
			SceneType launchScene = sceneController.CurrentScene;
			if (string.IsNullOrEmpty (payLoadData) || !deepLinkManager.LoadPayLoadData (payLoadData) || sceneController.CurrentScene == launchScene) {
				sceneController.SwitchScene (SceneType.HomeScene);
			}
			payLoadData = string.Empty;
		} else {
			sceneController.SwitchScene (SceneType.LoginScene);
		}
	}

	/// <summary>
	/// Shows the launch's explanation of the storage permission; accepting it asks the device.
	/// </summary>
	public void LoadPermissionPopUp ()
	{
		Videolaunch videolaunch = FindObjectOfType<Videolaunch> ();
		if (videolaunch != null && videolaunch.permissionHelper != null) {
			videolaunch.permissionHelper.onPermissionDismiss = RequestStoragePermission;
			videolaunch.permissionHelper.gameObject.SetActive (true);
		} else {
			RequestStoragePermission ();
		}
	}

	void RequestStoragePermission ()
	{
		// The controller relays the device's answer to PermissionCallBack.
		if (FindObjectOfType<PermissionController> () == null) {
			gameObject.AddComponent<PermissionController> ();
		}
		PermissionController.grantPermission (PermissionController.OPTIONS.WRITE_EXTERNAL_STORAGE);
	}

	/// <summary>
	/// With the permission the launch goes on; without it the launch shows its denied alert.
	/// </summary>
	public void PermissionCallBack (bool isPermissionGranted)
	{
		Videolaunch videolaunch = FindObjectOfType<Videolaunch> ();
		if (videolaunch == null) {
			return;
		}
		if (isPermissionGranted) {
			videolaunch.StartGame ();
		} else if (videolaunch.permissionDeniedAlertView != null) {
			videolaunch.permissionDeniedAlertView.SetActive (true);
		}
	}

	/// <summary>
	/// Sets up billing. With isBundleLoad the store's in-app bundles are fetched first and become
	/// its products; callback gets billing's answer.
	/// </summary>
	public void InitializeIAP (bool isBundleLoad, Action<bool> callback)
	{
		if (!isBundleLoad) {
			InAppPurchase.Instance.Initialize (new List<InAppPurchaseModel> (), callback);
			return;
		}
		apiHandler.GetAllIAPItems (true, (bool isSuccess, List<IAPBundle> bundles) => {
			List<InAppPurchaseModel> products = new List<InAppPurchaseModel> ();
			if (isSuccess && bundles != null) {
				// A bundle carries the product's fields under the same names.
				foreach (IAPBundle bundle in bundles) {
					products.Add (JsonUtility.FromJson<InAppPurchaseModel> (JsonUtility.ToJson (bundle)));
				}
			}
			InAppPurchase.Instance.Initialize (products, callback);
		});
	}
	#endregion

	#region Views
	public SceneHandler GetSceneHandler ()
	{
		return sceneHandler;
	}

	/// <summary>
	/// Opens the view Prefabs/Views/viewName as the screen; with no parent or top panel given, the
	/// current scene's main canvas and top panel are used.
	/// </summary>
	public void CreateView (ScreenId screenId, string viewName, Hashtable viewData, Transform parent, TopPanel topPanel, Action<BaseView> callback = null)
	{
		if (sceneHandler != null) {
			if (parent == null) {
				parent = sceneHandler.mainCanvas.transform;
			}
			if (topPanel == null) {
				topPanel = sceneHandler.topPanel;
			}
		}
		UIManager.Instance.CreateScreen (EldalixConstants.VIEWS_RESOURCES_PREFABS_PATH + viewName, screenId, viewData, parent, topPanel, callback);
	}

	public GameObject CreateSubView (string fullPath, int indexFromLast, Hashtable viewData = null, bool canDisableParent = false)
	{
		return UIManager.Instance.CreateSubScreen (fullPath, indexFromLast, viewData, canDisableParent);
	}

	public void LoadPrefabAsync (string path, Action<GameObject> callback)
	{
		StartCoroutine (LoadPrefab (path, callback));
	}

	IEnumerator LoadPrefab (string path, Action<GameObject> callback)
	{
		ResourceRequest request = Resources.LoadAsync (path);
		yield return request;
		if (callback != null) {
			callback (request.asset as GameObject);
		}
	}

	/// <summary>
	/// Shows the loading spinner on top of parent's children; one spinner at a time, moved to the
	/// latest parent.
	/// </summary>
	public void startLoadingSpinner (Transform parent)
	{
		if (loadingSpinner == null) {
			loadingSpinner = Instantiate (Resources.Load (LoadingSpinnerPath), parent, false) as GameObject;
		} else {
			loadingSpinner.transform.SetParent (parent, false);
		}
		loadingSpinner.SetActive (true);
		loadingSpinner.transform.SetAsLastSibling ();
	}

	public void stopLoadingSpinner ()
	{
		if (loadingSpinner != null) {
			Destroy (loadingSpinner);
			loadingSpinner = null;
		}
	}

	public bool IsLoaderIsRunning ()
	{
		return loadingSpinner != null;
	}

	/// <summary>
	/// A two-button alert for what only registered players may do: its second button takes a guest
	/// to the Login scene to sign up.
	/// </summary>
	public void CreateOnboardingAlert (string title, string description, bool isImageRequired = false)
	{
		AlertModel model = new AlertModel ();
		model.title = title;
		model.description = description;
		model.isImageRequired = isImageRequired;
		model.alertType = AlertType.Confirmation;
		model.buttonTitles.Add (LocalizationManager.Instance.GetText ("Later").ToUpper ());
		model.buttonTitles.Add (LocalizationManager.Instance.GetText ("SignUp").ToUpper ());
		model.buttonTapped = (bool isSignUpPressed) => {
			if (isSignUpPressed) {
				UIManager.Instance.LogoutAction ();
				sceneController.SwitchScene (SceneType.LoginScene);
			}
		};
		UIManager.Instance.alertViewController.CreateAlert (model);
	}

	/// <summary>
	/// Opens the store (for a chase card's collection); the Card Hunter covers open as a pop-up over
	/// the screen ("StorePopUPPanel", shut by its close button or Back), the cover of the given type
	/// first and highlighted. onClose runs once the player leaves it, or at once if the covers fail
	/// to load.
	/// </summary>
	public void ShowPopUp (string collectionId = "", bool isChaseCard = false, EPackType packType = EPackType.Regular, Hashtable viewData = null,
		Action onClose = null, CoverType coverType = CoverType.none)
	{
		if (packType == EPackType.CardHunterPacks) {
			apiHandler.GetStoreForCovers (true, "0", string.Empty, "100", "false", (bool isSuccess, int timeStamp, int freeTime, List<PackDetail> covers) => {
				if (!isSuccess) {
					if (onClose != null)
						onClose ();
					return;
				}
				PackDetail asked = covers.Find (cover => coverType != CoverType.none && cover.GetCoverType (cover.nm) == coverType);
				if (asked != null) {
					asked.isHighlight = true;
					covers.Remove (asked);
					covers.Insert (0, asked);
				}
				GameObject panel = Instantiate (Resources.Load<GameObject> ("Prefabs/Store/StorePopUPPanel"), sceneHandler.topCanvas.transform, false);
				panel.GetComponent<StorePackScrollView> ().SetData (covers, storeDriven, sceneHandler, null, packType, onClose == null ? null : new UnityEngine.Events.UnityAction (onClose));
			});
			return;
		}
		sceneController.SwitchScene (SceneType.StoreScene, viewData);
		if (onClose != null) {
			Action<SceneType> closed = null;
			closed = (SceneType nextScene) => {
				sceneController.OnSceneLoadingStart -= closed;
				onClose ();
			};
			sceneController.OnSceneLoadingStart += closed;
		}
	}
	#endregion

	#region User
	/// <summary>
	/// True for a player who signed up (the saved token says so); false for a guest or with no
	/// token.
	/// </summary>
	public bool IsRegisteredUser ()
	{
		try {
			TokenModel token = JsonUtility.FromJson<TokenModel> (FileEncryptor.Read (AppConfig.Instance.TokenPath));
			return token != null && token.isSignedUp;
		} catch (Exception) {
			return false;
		}
	}

	/// <summary>
	/// Forgets the saved token and user, drops the navigation records and goes to the Login scene.
	/// </summary>
	public void Logout ()
	{
		File.Delete (AppConfig.Instance.TokenPath);
		File.Delete (AppConfig.Instance.UserInfoPath);
		apiHandler.authToken = string.Empty;
		apiHandler.userInfo = new UserInfo ();
		if (dataHandler != null) {
			dataHandler.SetLocalUserDetails (null);
		}
		stopLoadingSpinner ();
		UIManager.Instance.LogoutAction ();
		sceneController.SwitchScene (SceneType.LoginScene);
	}

	/// <summary>
	/// Starts the VIP countdown for expireTime (the bought VIP span, in seconds, from now); with
	/// none, the VIP state is fetched.
	/// </summary>
	public void EnableVIP (bool isIAP, int expireTime)
	{
		if (expireTime <= 0) {
			vipManager.CheckUserVIP ();
			return;
		}
		UserVIPResponseData vip = new UserVIPResponseData ();
		vip.exp_at = apiHandler.GetCurrentTimeStamp () + expireTime;
		vipManager.StartVIP (vip.RemainingTime (apiHandler.GetCurrentTimeStamp ()));
	}

	/// <summary>
	/// Sends whether the player chatted one to one and in the community chat.
	/// </summary>
	public void sendChatAnalytics ()
	{
		Dictionary<string, object> param = new Dictionary<string, object> ();
		param.Add ("PrivateChat", oneChat);
		param.Add ("ForumChat", groupChat);
		AnalyticsManager.FireAnalyticsEvent ("Chat", param);
	}
	#endregion

	#region Daily bonus
	/// <summary>
	/// Fetches the daily reward's state into dailyRewardStatus and shows it on the reward panel.
	/// </summary>
	public void CallDailyBonusRemainingTimeAPI ()
	{
		apiHandler.GetDailyRewardsRemainingTime (true, (bool isSuccess, RemainingHours remainingTime, int reward, string rewardType) => {
			if (!isSuccess) {
				return;
			}
			dailyRewardStatus = RewardStatus (remainingTime, reward, rewardType);
			RewardData rewardPanel = FindObjectOfType<RewardData> ();
			if (rewardPanel != null) {
				rewardPanel.SetView (dailyRewardStatus);
			}
		});
	}

	/// <summary>
	/// Claims the daily reward; callback gets the new state.
	/// </summary>
	public void CallDailyBonusUpdateAPI (Action<DailyRewardsStatus> callback)
	{
		apiHandler.UpdateDailyRewards (true, (bool isSuccess, RemainingHours remainingTime, int reward) => {
			if (!isSuccess) {
				return;
			}
			string rewardType = dailyRewardStatus != null ? dailyRewardStatus.reward_type : string.Empty;
			dailyRewardStatus = RewardStatus (remainingTime, reward, rewardType);
			if (callback != null) {
				callback (dailyRewardStatus);
			}
		});
	}

	static DailyRewardsStatus RewardStatus (RemainingHours remainingTime, int reward, string rewardType)
	{
		DailyRewardsStatus status = new DailyRewardsStatus ();
		status.remainingTime = remainingTime;
		status.TotalSeconds = remainingTime.h * 3600 + remainingTime.m * 60 + remainingTime.s;
		status.reward_value = reward;
		status.reward_type = rewardType;
		status.isClaimOn = remainingTime.isClaimOn;
		return status;
	}

	/// <summary>
	/// Schedules the "reward available" notification in timeInSec seconds; a negative time cancels
	/// it.
	/// </summary>
	public void SetLocalNotificationForRewards (float timeInSec)
	{
		if (timeInSec < 0) {
			NotificationManager.Instance.CancelAllNotifications ();
			return;
		}
		NotificationManager.Instance.SechduleLocalNotification (timeInSec, LocalizationManager.Instance.GetText ("DailyBonus"),
			LocalizationManager.Instance.GetText ("DailyBonusAvailable"));
	}
	#endregion

	#region Images
	/// <summary>
	/// Hands url's picture to callback: from the cache file dir/fileName when it is there,
	/// downloaded and cached there otherwise (null when it cannot be had). Downloads are not
	/// queued here, so priority and loaderParent change nothing.
	/// </summary>
	public void DownloadFile (string url, string dir, string fileName, QueuePriority priority, Transform loaderParent, Action<Sprite> callback = null)
	{
		StartCoroutine (apiHandler.DownloadImage (url, dir, fileName, callback));
	}

	/// <summary>
	/// A sprite of the image file at path (a file, or the folder holding fileName); null when there
	/// is none.
	/// </summary>
	public Sprite CreateSprite (string path, string fileName)
	{
		string file = File.Exists (path) ? path : Path.Combine (path, fileName ?? string.Empty);
		if (!File.Exists (file)) {
			return null;
		}
		Texture2D texture = new Texture2D (2, 2);
		texture.LoadImage (File.ReadAllBytes (file));
		Sprite sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
		sprite.name = fileName;
		return sprite;
	}

	/// <summary>
	/// A player's picture: an avatar from the unpacked avatars when it is one of them, else
	/// downloaded (the player's own first).
	/// </summary>
	public void GetProfilePic (string url, bool isMyProfilePic, Action<Sprite> callback)
	{
		if (string.IsNullOrEmpty (url)) {
			callback (null);
			return;
		}
		string fileName = SpriteReturn.Instance.getOnlyProfilePicFileName (url);
		string avatarsPath = AppConfig.Instance.ProfilePicsPath;
		if (File.Exists (Path.Combine (avatarsPath, fileName))) {
			callback (CreateSprite (avatarsPath, fileName));
			return;
		}
		DownloadFile (url, Application.temporaryCachePath + "/ProfilePics", fileName, isMyProfilePic ? QueuePriority.VeryHigh : QueuePriority.Medium, null, callback);
	}

	/// <summary>
	/// The picture of the player's social network account, cached per network.
	/// </summary>
	public void SetProfilePic (string url, ESocialNetworkType type, Action<Sprite> callback)
	{
		string fileName = type + "_" + SpriteReturn.Instance.getOnlyProfilePicFileName (url);
		DownloadFile (url, Application.temporaryCachePath + "/ProfilePics", fileName, QueuePriority.VeryHigh, null, callback);
	}

	/// <summary>
	/// The team's logo from the unpacked logos zip (&lt;team id&gt;.png); null when it has none.
	/// </summary>
	public void GetTeamLogo (string teamId, Action<Sprite> callback)
	{
		callback (CreateSprite (AppConfig.Instance.LogoImagesPath, teamId + ".png"));
	}

	/// <summary>
	/// The team's icon: its logo.
	/// </summary>
	public void GetTeamIcon (string teamId, Action<Sprite> callback)
	{
		GetTeamLogo (teamId, callback);
	}

	public string GetTeamName (int teamId)
	{
		TeamDetailsModel team = allTeams == null ? null : allTeams.Find (obj => obj.id == teamId);
		return team == null ? string.Empty : team.FullTeamName;
	}

	/// <summary>
	/// "#RRGGBB", "RRGGBB" or with alpha; white when it is not a colour.
	/// </summary>
	public Color ConvertHexToColor (string hex)
	{
		Color color;
		if (!string.IsNullOrEmpty (hex) && ColorUtility.TryParseHtmlString (hex.StartsWith ("#") ? hex : "#" + hex, out color)) {
			return color;
		}
		return Color.white;
	}

	/// <summary>
	/// Reads the avatars' reply (the featured trade's cost, the sign-up coins) and unpacks the
	/// avatars' zip into AppConfig.ProfilePicsPath when it changed.
	/// </summary>
	public void DownloadAvatarImages ()
	{
		apiHandler.GetProfilePics (true, (bool isSuccess, AvatarDataResponseModel avatars) => {
			if (!isSuccess || avatars == null) {
				return;
			}
			TradeCost = avatars.feature_trade_cost;
			if (avatars.coin != null) {
				AvatarCoin signUp = avatars.coin.Find (obj => obj.role == "Social");
				if (signUp != null) {
					SignUpCoins = signUp.coins;
				}
			}
			PlayerPrefs.SetString ("ProfilePicAppendLink", avatars.avtr_bkt_cloud_url);

			string changed = avatars.m_dt.ToString ("o");
			if (string.IsNullOrEmpty (avatars.avtr_cloud_url) || PlayerPrefs.GetString ("avatarTimestamp", string.Empty) == changed) {
				return;
			}
			string cachePath = Application.temporaryCachePath;
			DownloadFile (avatars.avtr_cloud_url, cachePath, "avatarimages.zip", QueuePriority.Low, null, (Sprite sprite) => {
				string zip = cachePath + "/avatarimages.zip";
				if (File.Exists (zip)) {
					ZipUtil.Unzip (zip, AppConfig.Instance.ProfilePicsPath);
					PlayerPrefs.SetString ("avatarTimestamp", changed);
				}
			});
		});
	}
	#endregion
}

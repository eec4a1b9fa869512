/*
 * Holds the client's game, session and user-detail data and keeps it in step with the API handler.
 * Initialize subscribes read, write and default-create handlers to the API handler's events, and
 * the finalizer unsubscribes them. User details arrive from the server or are set locally, are
 * then changed in place by AddLocalUserScore, and are pushed back through the update methods.
 * AddLocalUserScore raises OnScoreUpdate and can level the user up using the level list that
 * GetLevelDetails fetches once and caches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using API;

[Serializable]
public class DataHandler {

	/// <summary>
	/// Set by Initialize; supplies the API handler and runs the upload coroutines.
	/// </summary>
	GameManager gameManager;
	#region VARIABLES

	// Apis data.
	[SerializeField] GameDataModel gameData;
	[SerializeField] SessionDataModel sessionData;
	[SerializeField] UserDetailsResponseModel userDataModel;

	// Resources cache.
	[SerializeField] List<LevelsDetail> levelDetails;
	[SerializeField] public TimeStamps  timestamps;

	#endregion VARIABLES

	#region ACTION
	/// <summary>
	/// Called with the score type, its new value and the canDestroyAfterAnimation flag.
	/// AddLocalUserScore raises it for Coins and Xp, and CheckForLevelUp raises it for Level.
	/// </summary>
	public Action <ScoreType, int, bool> OnScoreUpdate;
	public Action OnAllUserCardsGet;
	#endregion ACTION

	#region GETTER_SETTER

	public GameDataModel GameData {
		get {
			return gameData;
		}
	}

	public SessionDataModel SessionData {
		get {
			return sessionData;
		}
	}

	#endregion GETTER_SETTER

	#region INIT
	public DataHandler(GameManager gameManager){
		Initialize (gameManager);
	}

	/// <summary>
	/// Subscribes to the data events of the api handler.
	/// </summary>
	public void Initialize(GameManager gameManager){
		this.gameManager  = gameManager;
		// Clearing the level list makes the next GetLevelDetails fetch it again; until then no
		// level-up check runs.
		levelDetails = null;

		gameManager.apiHandler.OnGameDataDownloaded += ReadGameData;
		gameManager.apiHandler.OnSessionRead += ReadSessionData;
		gameManager.apiHandler.OnSessionWrite += WriteSessionData;
		gameManager.apiHandler.OnDefaultSessionCreate += CreateDefaultSessionData;
	}

	/// <summary>
	/// Unsubscribes so the API handler stops calling into this instance, with null checks on the
	/// game manager and its API handler.
	/// </summary>
	~DataHandler(){
		levelDetails = null;

		if(gameManager != null && gameManager.apiHandler != null){
			gameManager.apiHandler.OnGameDataDownloaded -= ReadGameData;
			gameManager.apiHandler.OnSessionRead -= ReadSessionData;
			gameManager.apiHandler.OnSessionWrite -= WriteSessionData;
			gameManager.apiHandler.OnDefaultSessionCreate -= CreateDefaultSessionData;
		}
	}
	#endregion INIT

	#region DATA_HANDLING
	public void ReadGameData(){
		gameData = GameDataModel.Read ();
	}

	private void CreateDefaultSessionData(string defaultProfileName){
		sessionData = new SessionDataModel(defaultProfileName);
	}

	private void ReadSessionData(){
		sessionData = SessionDataModel.Read ();
	}
		
	private void WriteSessionData(){
		// The session is null before any session was read or created, and writing is skipped in
		// that case.
		if (sessionData != null) {
			sessionData.Write();
		}
	}

	/// <summary>
	/// Save game locally or on server.
	/// </summary>
	public void SaveGame(GameSaveType saveType=GameSaveType.Local){
		
		// Both guards apply to every save type, so without a connection even a Local save is
		// skipped.
		if (!APIHandler.internectConnected || !gameManager.IsGameLaunched ) {
			return;
		}

		switch (saveType) {
		
		case GameSaveType.Local:
			WriteSessionData ();
			break;

		case GameSaveType.Server:
			// Server and BackUp both upload the session as a coroutine on the game manager; they
			// differ only in the flag passed to UploadUserSession.
			gameManager.StartCoroutine(gameManager.apiHandler.UploadUserSession(false));
			break;
		case GameSaveType.BackUp:
			gameManager.StartCoroutine(gameManager.apiHandler.UploadUserSession(true));
			break;

		}
	}

	#endregion DATA_HANDLING

	#region USER_DETAILS

	/// <summary>
	/// Returns latest user details.
	/// </summary>
	public UserDetailsResponseModel GetLatestUserDetails(){
		return userDataModel;
	}

	/// <summary>
	/// Gets updated user details from the server.
	/// </summary>
	public void GetUpdatedUserDetails(bool isAsync, Action<UserDetailsResponseModel> action){
		APIHandler apiHandler = GameManager.getInstance().apiHandler;
		apiHandler.GetUserDetails (isAsync, (bool status, UserDetailsResponseModel userData) => {
			if (isAsync) {
				// In the async case the result goes through the main-thread dispatcher before
				// userDataModel is touched or the callback runs. On failure the action receives
				// null and the cached details stay unchanged.
				UnityMainThreadDispatcher.Instance ().Enqueue (() => {
					if (status) {
						userDataModel = userData;
						action.Invoke (userData);
					} else {
						action.Invoke (null);
					}
				});
			} else {
				if (status) {
					userDataModel = userData;
					action.Invoke (userData);
				} else {
					action.Invoke (null);
				}
			}
		});
	}

	/// <summary>
	/// Updates the user data while not online.
	/// </summary>
	public void SetLocalUserDetails(UserDetailsResponseModel userData){
		userDataModel = userData;
	}

	/// <summary>
	/// Adds the given value to the score locally.
	/// </summary>
	/// <returns>The updated score</returns>
	public Score AddLocalUserScore(ScoreType type, int value, bool canDestroyAfterAnimation=true){

		// The value stays 0 if the type matches no case, and then nothing changes.
		int updatedValue = 0;
		switch (type) {
		case ScoreType.Box:
			userDataModel.score.box += value;
			updatedValue = userDataModel.score.box;
			break;
		case ScoreType.Cards:
			userDataModel.score.cards += value;
			updatedValue = userDataModel.score.cards;
			break;
		case ScoreType.Coins:
			userDataModel.score.coins += value;
			updatedValue = userDataModel.score.coins;
			break;
		case ScoreType.Level:
			userDataModel.score.level += value;
			updatedValue = userDataModel.score.level;
			break;
		case ScoreType.Packs:
			userDataModel.score.packs += value;
			updatedValue = userDataModel.score.packs;
			break;
		case ScoreType.Achievements:
			userDataModel.achievement += value;
			updatedValue = userDataModel.achievement;
			break;
		case ScoreType.Xp:
			userDataModel.score.xp_points += value;
			// The level check runs after XP is added, so a Level event can be raised before the Xp
			// event below.
			CheckForLevelUp();
			updatedValue = userDataModel.score.xp_points;
			break;
		}

		// Only Coins and Xp changes are announced; the other types update silently.
		if (OnScoreUpdate != null) {
			if (type == ScoreType.Coins || type == ScoreType.Xp) {
				OnScoreUpdate (type, updatedValue, canDestroyAfterAnimation);
			}
		}

		// Achievements are kept outside score, so an Achievements change does not show in the
		// returned value.
		return userDataModel.score;
	}

	private void CheckForLevelUp(){

		int level = userDataModel.score.level;

		// Uses the cached list, where entry level-1 holds the current level's end_xp. Example: at
		// level 3 with entry 2 having end_xp 500, xp 520 gives result 20 ≥ 0, so level becomes 4.
		// At most one level is gained per call, and no check runs when the level is at or past the
		// list count.
		if (levelDetails != null && level < levelDetails.Count) {
			LevelsDetail levelDetail = levelDetails [userDataModel.score.level - 1];
			int result = userDataModel.score.xp_points - levelDetail.end_xp;
			if (result >= 0) {
				userDataModel.score.level = userDataModel.score.level + 1;

				if (OnScoreUpdate != null) {
					OnScoreUpdate (ScoreType.Level, userDataModel.score.level, true);	
				}

				// The level-up popup is placed under the current view's top canvas.
				GameObject popUPPrefab = Resources.Load ("Prefabs/LevelUPs/LevelUpPopUpPanel") as GameObject;
				GameObject.Instantiate (popUPPrefab, UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
			}
		}
	}

	/// <summary>
	/// Updates the user score locally and in the server.
	/// </summary>
	public void UpdateUserScoreDetailsToServer (Score updatedScore) {
		// Five score fields are copied; the card count is not sent.
		ScoreWithoutCard scoreModel = new ScoreWithoutCard ();
		scoreModel.box = updatedScore.box;
		scoreModel.coins = updatedScore.coins;
		scoreModel.level = updatedScore.level;
		scoreModel.packs = updatedScore.packs;
		scoreModel.xp_points = updatedScore.xp_points;

		UserScoreDataModel userScoreDataModel = new UserScoreDataModel ();
		userScoreDataModel.score = scoreModel;
		userScoreDataModel.source = userDataModel.source;
		Dictionary<string, string> userDictionary = new Dictionary<string, string> ();
		userDictionary.Add (UserRequestKeys.attributes, JsonUtility.ToJson (userScoreDataModel));
		// The success flag of the update is ignored.
		GameManager.getInstance ().apiHandler.UpdateUserDetails (userDictionary, null,string.Empty, string.Empty, false, (bool isSuccess) => {
		});
	}

	/// <summary>
	/// Updates the user details to the server.
	/// </summary>
	public void UpdateUserDetailsToServer (Dictionary <string, string> dict, System.IO.FileInfo fileInfo) {
		Dictionary<string, string> userDictionary = new Dictionary<string, string> ();
		APIHandler apiHandler = GameManager.getInstance ().apiHandler;
		JSONObject userDetails = new JSONObject ();
		// Each entry becomes a field of one JSON object, the current source is appended, and the
		// whole object is sent as a string under the attributes key.
		foreach (KeyValuePair<string, string> kvp in dict) {
			userDetails.AddField (kvp.Key, kvp.Value);
		}
		userDetails.AddField(UserDetailsRequestKeys.source,userDataModel.source);
		userDictionary.Add (UserRequestKeys.attributes, userDetails.ToString ());
		apiHandler.UpdateUserDetails (userDictionary, fileInfo, string.Empty, string.Empty, false, (bool isSuccess) => {
		});
	}

	/// <summary>
	/// Updates the user details to the server.
	/// For updating status and on_boarding.
	/// </summary>
	public void UpdateUserDetailsToServer (int _Status , int _StageIndx , int _StepCount ,bool isAsync, Action<bool> action) {
		Dictionary<string, string> userDictionary = new Dictionary<string, string> ();
		JSONObject userDetails = new JSONObject ();
		userDetails.AddField(UserDetailsRequestKeys.on_boarding,_Status);
		userDetails.AddField(UserDetailsRequestKeys.on_boarding_stage,_StageIndx);
		userDetails.AddField(UserDetailsRequestKeys.on_boarding_step_count,_StepCount);
		
		// Any source other than "Social", including null, is sent as "Guest".
		if(this.GetLatestUserDetails().source == "Social")
			userDetails.AddField(UserDetailsRequestKeys.source,"Social");
		else
			userDetails.AddField(UserDetailsRequestKeys.source,"Guest");

		userDictionary.Add (UserRequestKeys.attributes, userDetails.ToString ());
		// The success flag is forwarded unchanged to action.
		gameManager.apiHandler.UpdateUserDetails (userDictionary, null, string.Empty, string.Empty, isAsync, (bool isSuccess) => {
			if(isSuccess){
				action(true);
			}
			else{
				action(false);
			}
		});
	}
	#endregion USER_DETAILS

	#region LEVEL_DETAILS
	/// <summary>
	/// Gets the level info.
	/// </summary>
	public void GetLevelDetails(int level, Action<LevelsDetail> callback){
		if (levelDetails == null) {
			// The first request fetches the list and caches whatever is returned, regardless of
			// status; later requests answer from the cache without a server call.
			gameManager.apiHandler.GetLevelsInfo (true, (bool status, List<LevelsDetail> obj) => {
				levelDetails = obj;
				if (callback != null) {
					callback (GetLevelInfo (level));
				}

			});
		} else {
			if (callback != null) {
				
				callback (GetLevelInfo(level));
			}
		}
	}

	/// <summary>
	/// Gets the level info synchronously.
	/// </summary>
	private LevelsDetail GetLevelInfo(int level){
		// level is 1-based and accepted from 1 to Count. Example: with 10 entries, levels 1–10
		// return entries 0–9.
		if (levelDetails != null && level<= levelDetails.Count && level > 0) {
			return levelDetails [level-1];
		}
		return null;
	}
	#endregion LEVEL_DETAILS

	#region USER_CARDS

	/// <summary>
	/// Shows the XP animation panel and returns its score update handler.
	/// </summary>
	public ScoreUpdateHandler StartHudAnimation(float x=0, float y=0){

		// Instantiated under the main canvas with worldPositionStays false, so it keeps its prefab
		// layout relative to the canvas.
		GameObject hudPrefab = GameObject.Instantiate (Resources.Load ("Prefabs/Common/XPAnimationPanel"), UIManager.Instance.CurrentView.SceneHandler.mainCanvas.transform, false) as GameObject;
		ScoreUpdateHandler scoreUpdateHandler = hudPrefab.GetComponent<ScoreUpdateHandler> ();
		// Only a non-zero coordinate moves the panel. (0, 0) keeps the prefab's anchored position,
		// so the exact origin cannot be requested.
		if (x != 0 || y != 0) {
			(hudPrefab.transform as RectTransform).anchoredPosition = new Vector2 (x, y);
		} 
		return scoreUpdateHandler;
	}

	public void AllUserCardsUpdated(){
		// Notifies OnAllUserCardsGet listeners; nothing happens when there are no subscribers.
		if (OnAllUserCardsGet != null) {
			OnAllUserCardsGet ();
		}
	}
	#endregion USER_CARDS
}

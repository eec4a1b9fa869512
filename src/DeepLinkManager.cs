/*
 * Turns a notification payload into navigation. LoadPayLoadData parses the JSON into an Others
 * object, and SwitchScreen picks a target scene and tab from its t field. SwitchScreen stores the
 * scene in sceneType before CreateScreen reads it. CreateScreen hands the tab and data to the
 * scene controller, reloading when the target is already the current scene and switching
 * otherwise. Trade, social, contest and case breaker targets require a registered user.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;


public class DeepLinkManager  {
	/// <summary>
	/// The notification type.
	/// </summary>
	private string type = string.Empty;

	/// <summary>
	/// The type of the scene.
	/// </summary>
	private SceneType sceneType;

	/// <summary>
	/// To check plugin is initialised or not.
	/// </summary>
	public bool IsInitialized;

	/// <summary>
	/// Switchs the screen.
	/// </summary>
	/// <returns>The screen.</returns>
	/// <param name="notificationOthers">Notification others.</param>
	public bool SwitchScreen(Others notificationOthers){
		// Returns false for an empty or unknown type and for "url". Every other known type returns
		// true, even when the registered-user check fails and no screen opens.
		type = notificationOthers.t;
		bool returnFlag = true;
		if (string.IsNullOrEmpty (type)) {
			return false;
		}
		switch (type) {
		case "trade_Request":  //New trade request received
		case "trade_Bid":      //Someone has placed a bid on a trade you owns
		case "trade_Success":  //someone has accepted your trade
		case "trade_Reject":   //someone has rejected your trade

			if (GameManager.getInstance ().IsRegisteredUser ()) {
				sceneType = SceneType.TradeScene;
				// Only the trade id is filled into the TradeResponse handed to the trade scene.
				TradeResponse response = new TradeResponse ();
				response._id = notificationOthers.tradeId;
				CreateScreen (response,3);
			}
			break;
		case "trade_Create":
			if (GameManager.getInstance ().IsRegisteredUser ()) {
				sceneType = SceneType.TradeScene;
				CreateScreen (string.Empty,2);
			}
			break;
		case "trade_All":
			if (GameManager.getInstance ().IsRegisteredUser ()) {
				sceneType = SceneType.TradeScene;
				CreateScreen (string.Empty,0);
			}
			break;
		case "trade_Mine":
			if (GameManager.getInstance ().IsRegisteredUser ()) {
				sceneType = SceneType.TradeScene;
				CreateScreen (string.Empty,3);
			}
			break;
		case "trade_Feature":
			if (GameManager.getInstance ().IsRegisteredUser ()) {
				sceneType = SceneType.TradeScene;
				CreateScreen (string.Empty,1);
			}
			break;
		case "follow":
			if (GameManager.getInstance ().IsRegisteredUser ()) {
				sceneType = SceneType.SocialScene;
				CreateScreen (notificationOthers.friend_id,2);
			}
			break;
		case "friend": ///New friend request
			if (GameManager.getInstance ().IsRegisteredUser ()) {
				sceneType = SceneType.SocialScene;
				CreateScreen (notificationOthers.following_id,1);
			}
			break;
		case "contest_Start":
		if (GameManager.getInstance ().IsRegisteredUser ()) {
			sceneType = SceneType.ContestScene;
			CreateScreen (notificationOthers.contestId,0);
		}
			break;
		case "contest_Winner":
		case "season_Winner":
		case "game_Completed":

		if (GameManager.getInstance ().IsRegisteredUser ()) {
			sceneType = SceneType.ContestScene;
			CreateScreen (notificationOthers.contestId,2);
		}
			break;
		case "season_Rewards":  //Win coins for completing contest
		case "contest_Rewards":  //Win coins for completing contest
			// Reward notifications open the profile scene without the registered-user check.
			sceneType = SceneType.ProfileScene;
			CreateScreen (notificationOthers.contestId,0);
			break;
		case "store_packs":
			sceneType = SceneType.StoreScene;
			// Store cases pass the whole notification. Tabs are 0 for packs, 1 boxes, 2 coins, 3
			// vip and 4 powerups.
			CreateScreen (notificationOthers,0);
			break;
		case "store_boxes":
			sceneType = SceneType.StoreScene;
			CreateScreen (notificationOthers,1);
			break;
		case "store_coins":
			sceneType = SceneType.StoreScene;
			CreateScreen (notificationOthers, 2);
			break;
		case "store_powerups":
			sceneType = SceneType.StoreScene;
			CreateScreen (notificationOthers,4);
			break;
		case "store_vip":
			sceneType = SceneType.StoreScene;
			CreateScreen (notificationOthers,3);
			break;
		case "logout":
			// The stored payload is cleared before logging out.
			GameManager.getInstance ().payLoadData = string.Empty;
			GameManager.getInstance ().Logout ();
			break;
		case "url":
			if (!string.IsNullOrEmpty (notificationOthers.url)) {
				
				Application.OpenURL (notificationOthers.url);
			}
			// Opening a link counts as not switching screens.
			returnFlag = false;
			break;
		case "settings":
			sceneType = SceneType.SettingsScene;
			// The settings and newsFeed cases pass the type string itself as data.
			CreateScreen (notificationOthers.t,0);
			break;
		case "newsFeed":
		sceneType = SceneType.InboxScene;
		CreateScreen (notificationOthers.t,1);
		break;
		case "case_breaker_live":
				if (GameManager.getInstance ().IsRegisteredUser ()) {
					sceneType = SceneType.CaseBreakerScene;
					CreateScreen (notificationOthers,1);
				}
			break;
		case "case_breaker_completed":
				if (GameManager.getInstance ().IsRegisteredUser ()) {
					sceneType = SceneType.CaseBreakerScene;
					CreateScreen (notificationOthers,2);
				}
			break;
		case "case_breaker_active":
				if (GameManager.getInstance ().IsRegisteredUser ()) {
					sceneType = SceneType.CaseBreakerScene;
					CreateScreen (notificationOthers,0);
				}
			break;
		case "case_breaker_help":
				if (GameManager.getInstance ().IsRegisteredUser ()) {
					sceneType = SceneType.CaseBreakerScene;
					CreateScreen (notificationOthers,3);
				}
			break;
		case "packBattle":
			sceneType = SceneType.PackwarScene;
			CreateScreen (notificationOthers,3);
			break;
		case "stadium":
			sceneType = SceneType.ArenaScene;
			CreateScreen (notificationOthers,3);
			break;
		case "cardHunter":
			sceneType = SceneType.CardHunterUnity;
			CreateScreen (notificationOthers,3);
			break;
		default:
			returnFlag = false;
				break;
		}
		return returnFlag;
	}

	/// <summary>
	/// Loads the pay load data.
	/// </summary>
	/// <returns><c>true</c>, if pay load data was loaded, <c>false</c> otherwise.</returns>
	/// <param name="data">Data.</param>
	public bool LoadPayLoadData(string data){
		bool returnFlag = false ;
		try{

			// Malformed JSON throws inside the try and yields false; a null parse result also
			// leaves false.
			Others notificationOthers = JsonUtility.FromJson <Others>(data);
			if (notificationOthers != null) {
				returnFlag = SwitchScreen (notificationOthers);
			}

		}catch(Exception ){
			returnFlag = false ;
		}
		return returnFlag;
	}

	/// <summary>
	/// Creates the screen.
	/// </summary>
	/// <param name="data">Data passed to the screen.</param>
	/// <param name="tabNumber">Tab number.</param>
	private void CreateScreen(object data, int tabNumber=0){

		// The target scene receives its tab under "loadTab" and its payload under "Data".
		Hashtable hashTable = new Hashtable ();
		hashTable.Add ("loadTab", tabNumber);
		hashTable.Add ("Data", data);
		// Subscribed on each call; OnSceneLoadingFinished removes it after the first finished
		// load.
		GameManager.getInstance ().sceneController.OnSceneLoadingFinished += OnSceneLoadingFinished;
		if (GameManager.getInstance ().sceneController.CurrentScene == this.sceneType) {
			// When already in the target scene, views are logged out and the scene reloads with
			// the new table so the requested tab applies.
			UIManager.Instance.UINatigationController.LogoutViews ();
			GameManager.getInstance ().sceneController.ReloadScene (hashTable);
		} else {
			GameManager.getInstance ().sceneController.SwitchScene (this.sceneType, hashTable);
		}
	}

	/// <summary>
	/// Raises the scene loading finished event.
	/// </summary>
	/// <param name="sceneType">Scene type.</param>
	void OnSceneLoadingFinished(SceneType sceneType){
		// Only unsubscribes itself, whatever scene finished loading.
		GameManager.getInstance ().sceneController.OnSceneLoadingFinished -= OnSceneLoadingFinished;
	}
}

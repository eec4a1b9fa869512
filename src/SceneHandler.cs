/*
 * Builds the panel for the scene recorded in SceneController.Data into the main canvas when the
 * scene starts, then registers itself with GameManager; OnSceneLoaded reports the finished load
 * back through the controller, which LevelLoader waits for.
 */
using UnityEngine;

public class SceneHandler : MonoBehaviour
{

	public Canvas mainCanvas;
	public Canvas topCanvas;
	public TopPanel topPanel;

	void Start ()
	{
		// The view is created before this handler is registered with GameManager.
		SwitchScene ();
		GameManager.getInstance ().sceneHandler = this;
	}

	void SwitchScene ()
	{
		SceneController sceneController = GameManager.getInstance ().sceneController;
		// No controller or no stored data means no panel is created.
		if (sceneController == null) {
			return;
		}

		SceneController.SceneData data = sceneController.Data;
		if (data == null) {
			return;
		}

		// Each SceneType maps to a ScreenId and a prefab name passed to CreateView along with the
		// top panel; any type not listed, such as Launch or None, creates nothing.
		switch (data.sceneId) {
		case SceneType.HomeScene:
			GameManager.getInstance ().CreateView (ScreenId.Home, "HomePanel", null, mainCanvas.transform, topPanel);
			break;
		case SceneType.ProfileScene:
			GameManager.getInstance ().CreateView (ScreenId.Profile, "ProfilePanel", null, mainCanvas.transform, topPanel);
			break;
		case SceneType.AlbumScene:
			GameManager.getInstance ().CreateView (ScreenId.Album, "AlbumPanel", null, mainCanvas.transform, topPanel);
			break;
		case SceneType.PackwarScene:
			GameManager.getInstance ().CreateView (ScreenId.Packwars, "PackWarViewPanel", null, mainCanvas.transform, topPanel);
			break;
		case SceneType.InboxScene:
			GameManager.getInstance ().CreateView (ScreenId.Inbox, "InboxPanel", null, mainCanvas.transform, topPanel);
			break;
		case SceneType.InventoryScene:
			GameManager.getInstance ().CreateView (ScreenId.Inventory, "InventoryPanel", null, mainCanvas.transform, topPanel);
			break;
		case SceneType.SettingsScene:
			GameManager.getInstance ().CreateView (ScreenId.Settings, "SettingsPanel", null, mainCanvas.transform, topPanel);
			break;
		case SceneType.SocialScene:
			GameManager.getInstance ().CreateView (ScreenId.Social, "SocialPanel", null, mainCanvas.transform, topPanel);
			break;
		case SceneType.StoreScene:
			GameManager.getInstance ().CreateView (ScreenId.Store, "StorePanel", null, mainCanvas.transform, topPanel);
			break;
		case SceneType.TradeScene:
			GameManager.getInstance ().CreateView (ScreenId.Trade, "TradeViewPanel", null, mainCanvas.transform, topPanel);
			break;
		case SceneType.CaseBreakerScene:
			GameManager.getInstance ().CreateView (ScreenId.CaseBreaker, "CaseBreakerPanel", null, mainCanvas.transform, topPanel);
			break;
		case SceneType.ArenaScene:
			GameManager.getInstance ().CreateView (ScreenId.Arena, "ArenaPanelView", null, mainCanvas.transform, topPanel);
			break;
		case SceneType.CardHunterUnity:
			GameManager.getInstance ().CreateView (ScreenId.CardHunterUnity, "cardHunterView", null, mainCanvas.transform, topPanel);
			break;
		case SceneType.ContestScene:
			// This case takes its prefab name from a constant rather than a literal.
			GameManager.getInstance ().CreateView (ScreenId.Contest, EldalixConstants.CONTEST_VIEW, null, mainCanvas.transform, topPanel);
			break;
		}
	}

	public void OnSceneLoaded ()
	{
		SceneController sceneController = GameManager.getInstance ().sceneController;

		SceneController.SceneData data = sceneController.Data;

		// The dispatch happens only while data is present; once LevelLoader clears it on
		// transition completion, later calls do nothing.
		if (data != null) {
			sceneController.DispatchSceneLoadingFinished (data.sceneId);
		}
	}
}

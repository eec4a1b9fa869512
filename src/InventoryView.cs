/*
 * Builds the inventory hub. On start it requests power-up boost counts, owned covers and the
 * user's packs, fills the badge counters and hands the lists to the pack and cover panels. The
 * pack and cover callbacks are queued onto Unity's main thread before they touch the UI, and each
 * one calls SceneHandler.OnSceneLoaded whether or not its request succeeded. ButtonAction and
 * BackToMainScreen switch the top panel between a sub-view and the main screen, and returning
 * requests the counts again. The buy actions open the store scene with a loadTab entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class InventoryView : EldalixBase
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it holds the live inventory view or null.
	/// </summary>
	public static InventoryView instance;

	public GameObject inventoryPackPanel;
	public GameObject inventoryCoverPanel;
	public GameObject packContent;
	public GameObject powerupPanel;
	public Text inCount;
	public Text powerUpText;
	public Text coversText;
	public GameObject mainPanel;

	public powerUpsResponse powerResponse;

	protected override void Awake ()
	{
		base.Awake ();
		instance = this;
	}

	protected override void Start ()
	{
        base.Start();
        AnalyticsManager.FirePage("INVENTORY");
        getAllcombosUserHave ();
		getCoversUserHave ();
		GameManager.getInstance ().sceneController.OnSceneTransitionFinished += OnSceneTransitionFinished;
		UINavigationController.topPanel.titleText.gameObject.SetActive (true);
		UINavigationController.topPanel.go_TextScroll.SetActive (false);
		UINavigationController.topPanel.searchInputField.gameObject.SetActive (false);

		GameManager.getInstance ().apiHandler.GetUserPacks (true, "0", "100", (bool isSuccess, List<PackDetail> packs, int count) => {
			UnityMainThreadDispatcher.Instance ().Enqueue (() => {
				if (isSuccess) {
					if (packs == null)
						packs = new List<PackDetail> ();
					
					// c_dt takes the last pack's value, or "0" when the list is empty, and is
					// passed to the table with the packs. A null list is treated as empty.
					string c_dt = "0";
					 
					if (packs.Count > 0) {
						c_dt = packs  [packs.Count - 1].c_dt;
					} else {
						c_dt = "0";
					}
					inventoryPackPanel.GetComponent<InventoryPackTableView> ().SetData (packs, SceneHandler,c_dt);
					// The pack panel is switched on 0.7s after its data is set, through Invoke by
					// name.
					Invoke("EnableGameObject",0.7f);
				}
				// Called even on failure, so the scene still finishes loading.
				SceneHandler.OnSceneLoaded ();
			}
			); 
		}
		);



	}

	private void OnSceneTransitionFinished()
	{
		GameManager.getInstance().sceneController.OnSceneTransitionFinished -= OnSceneTransitionFinished;
		AnalyticsManager.FireActivity ("inventory");
	}

	private void EnableGameObject()
	{
		inventoryPackPanel.gameObject.SetActive (true);
	}

	public void getAllcombosUserHave()
	{
		// Stores the boost data on GameManager and drives three badges, each hidden when its total
		// is zero: power-ups from b + j + bt (2 + 1 + 0 shows 3), p on its own, and covers from
		// i_c + b_c.
		GameManager.getInstance().apiHandler.getPOwerUpBoosts(true,(bool isSuccess,powerUpsResponse powerData) =>{
			// Needs success and a live view. Otherwise the badges keep their previous state.
			if(isSuccess && this != null){
				GameManager.getInstance().powerData = powerData.data;
				powerResponse = powerData;
			if (powerData.data.b + powerData.data.j+powerData.data.bt > 0)
			{
				powerUpText.transform.parent.gameObject.SetActive(true);

			powerUpText.text = (powerData.data.b + powerData.data.j+powerData.data.bt).ToString ();
			}
			else
				powerUpText.transform.parent.gameObject.SetActive(false);

			if (powerData.data.p > 0)
			{
				inCount.transform.parent.gameObject.SetActive (true);
				inCount.text = powerData.data.p.ToString ();
			}
			else
				inCount.transform.parent.gameObject.SetActive (false);

				if (powerData.data.i_c + powerData.data.b_c > 0)
				{
					coversText.transform.parent.gameObject.SetActive (true);
					coversText.text = (powerData.data.i_c + powerData.data.b_c).ToString ();
				}
				else
					coversText.transform.parent.gameObject.SetActive (false);
			}
		});
	}

	public void getCoversUserHave()
	{
		GameManager.getInstance().apiHandler.GetUserCovers(true,(bool isSuccess,CoversDetails Covers) =>{
			UnityMainThreadDispatcher.Instance().Enqueue(() => {
				if(isSuccess){
					inventoryCoverPanel.GetComponent<InventoryCoverItem>().SetData(Covers, SceneHandler);
				}
				SceneHandler.OnSceneLoaded ();
			});
		})
		;
	}

	public void ButtonAction(string viewType)
	{
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
		GameManager.getInstance ().sceneHandler.topPanel.SetImage (ButtonSide.Left, TopBarImages.Back);
		SetTopText (viewType);
	}

	/// <summary>
	/// Unknown names leave the title unchanged. Choosing "Power Ups" also sets GameManager.isArena,
	/// which BackToMainScreen resets to false.
	/// </summary>
	private void SetTopText(string str)
	{
		switch(str)
		{
		case "Packs":
		                 UIManager.Instance.UINatigationController.topPanel.titleText.text = LocalizationManager.Instance.GetText("Packs").ToUpper();
		                 break;

		case "Power Ups":UIManager.Instance.UINatigationController.topPanel.titleText.text = LocalizationManager.Instance.GetText("PowerUps").ToUpper();
						 GameManager.getInstance().isArena = true;
		                 break;
		case "Covers":UIManager.Instance.UINatigationController.topPanel.titleText.text = LocalizationManager.Instance.GetText("Covers").ToUpper();
		                 break;

		}
	}

	public void BackToMainScreen()
	{
		GameManager.getInstance ().isArena = false;
		mainPanel.SetActive (true);
		packContent.SetActive (false);
		powerupPanel.SetActive (false);
		inventoryCoverPanel.SetActive (false);
		inventoryPackPanel.GetComponent<Mask> ().enabled = true;
		// Both requests run again so the badges are refreshed when the user comes back from a
		// sub-view.
		getAllcombosUserHave ();
		getCoversUserHave ();
		UIManager.Instance.UINatigationController.topPanel.titleText.text = LocalizationManager.Instance.GetText("keyInventory").ToUpper();
		GameManager.getInstance ().sceneHandler.topPanel.SetImage (ButtonSide.Left, TopBarImages.Home);
	}

	void OnDestroy()
	{
		instance = null;
	}


	#region API Calling

    /// <summary>
    /// Opens the store on tab 0, passing metadata whose t field is "store_packs".
    /// </summary>
    public void OnBuyNowAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        Others metaData = new Others();
        metaData.t = "store_packs";
        Hashtable hashTable = new Hashtable();
        hashTable.Add("loadTab",0);
        hashTable.Add("Data",metaData);
        GameManager.getInstance().sceneController.SwitchScene(SceneType.StoreScene, hashTable);
    }

	/// <summary>
	/// Opens the store on tab 4 and passes no metadata.
	/// </summary>
	public void OnBuyCoversAction()
	{
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        Hashtable hashTable = new Hashtable();
        hashTable.Add ("loadTab",4);
		GameManager.getInstance().sceneController.SwitchScene(SceneType.StoreScene, hashTable);
	}


	#endregion
}

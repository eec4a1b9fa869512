/*
 * Popup shown after a purchase, offering to open the items now, send them to the inventory, or add
 * them to the collection. SetData picks the texts and hides buttons based on the item kind,
 * quantity, button count and pack-war mode. Every button except pack-war "Battle" reports the
 * choice through the stored callback as a code (0 open, 1 inventory, 2 collection) together with
 * the quantity. Every button fires an analytics event and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class PurchaseSuccessPopUp : MonoBehaviour
{

    public Text openNowText;
    public Text sendToInventoryText;
    public Text sendToCollectionText;
    public Text openText;
    public Text defaultOpenText;
    public Text titleText;
    public GameObject sendToInventoryObject;
	public GameObject OpenObject;
	public GameObject sendToCollection;
	public PackDetail purchasedPackWar;

	Action<int, int> buttonAction;
	int itemQuantity;
	bool IsPackWar;

    Vector2 openPosition = new Vector2(230.0f, -12.76f);
    Vector2 battlePosition = new Vector2(252.0f, -12.76f);


	/// <summary>
	/// When a pack-war pack is given, packWarPacks is emptied first, so afterwards it holds only
	/// this pack.
	/// </summary>
	public void SetData(int itemType,int numberOfButtons, Action<int, int> action, int quantity, bool _IsPackWar = false,PackDetail purchasedPackWar = null)
	{ 
		IsPackWar = _IsPackWar;
        buttonAction = action;
		itemQuantity = quantity;
		if (purchasedPackWar != null) {
			if (GameManager.getInstance ().packWarPacks.Count > 0) {
				GameManager.getInstance ().packWarPacks.Clear ();	
			}
			GameManager.getInstance ().packWarPacks.Add (purchasedPackWar);
		}

		if (itemType == 0) {
			sendToCollectionText.text = LocalizationManager.Instance.GetText ("CardsAddedToCollectionsDirectly");
			openNowText.text = LocalizationManager.Instance.GetText ("ToSeeCardsYouGot");
		} else {
			sendToCollectionText.text = LocalizationManager.Instance.GetText ("BoxAddedToCollections");	
			openNowText.text = LocalizationManager.Instance.GetText ("SendPacksToInventory");
		}

		// Pack-war mode relabels the open button as "Battle", moves its label and hides the
		// add-to-collection option.
		if (IsPackWar) {
			defaultOpenText.gameObject.GetComponent<RectTransform> ().anchoredPosition = battlePosition;
			titleText.text = LocalizationManager.Instance.GetText ("AwesomeAllSet").ToUpper();
            openText.text = LocalizationManager.Instance.GetText("Battle").ToUpper();
			openNowText.text = LocalizationManager.Instance.GetText ("TapToGoStraightToYourBattle ");
			sendToInventoryText.text = LocalizationManager.Instance.GetText ("YourPacksSentToInventoryBattleLater");
			sendToCollection.SetActive (false);
		} else {
			defaultOpenText.gameObject.GetComponent<RectTransform> ().anchoredPosition = openPosition;
			openText.text = LocalizationManager.Instance.GetText ("keyOpen").ToUpper ();
			titleText.text = LocalizationManager.Instance.GetText ("Congratulations").ToUpper();
		}

		// Buying more than one item hides the open-now option. With two buttons, or with a
		// pack-war pack priced 0, the send-to-inventory option is hidden.
		if (itemQuantity > 1) {
			OpenObject.SetActive (false);

		}
		if (numberOfButtons == 2) {
			sendToInventoryObject.SetActive (false);
		}

		if (purchasedPackWar != null && purchasedPackWar.price == 0) {
			sendToInventoryObject.SetActive (false);
		}
    }

    /// <summary>
    /// In pack-war mode the stored callback is not called. The button switches the pack-war view to
    /// tab 1, connects the battle, and destroys the store object if one exists.
    /// </summary>
    public void OpenNowButtonAction()
	{
		if (!IsPackWar) {

			Dictionary<string,object> eventParam =  new Dictionary<string, object>();
			eventParam.Add("Action","Open");
			AnalyticsManager.FireAnalyticsEvent("Inventory", eventParam);

			GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);

			if (buttonAction != null) {
				buttonAction (0, itemQuantity);
			}
		} else {
			
			Dictionary<string,object> EParam =  new Dictionary<string, object>();
			EParam.Add("Action","BattleNow");
			AnalyticsManager.FireAnalyticsEvent("BattleAction", EParam);

			Dictionary<string,object> source =  new Dictionary<string, object>();
			source.Add("Source","BattleNow");
			AnalyticsManager.FireAnalyticsEvent("StartPackBattle", source);

			PackwarsViewController.instance.SwitchTab (1);
			CardsBattle.instance.Connect (true);
			if (PackwarsViewController.instance.store != null) {
				Destroy(PackwarsViewController.instance.store);
			}
		}
		Destroy(gameObject);
	}
public void SendToInventoryButtonAction()
{
    Dictionary<string, object> eventParam = new Dictionary<string, object>();
    eventParam.Add("Action", "SendToInventory");
    AnalyticsManager.FireAnalyticsEvent("Inventory", eventParam);

    GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);

    if (buttonAction != null)
    {
        buttonAction(1, itemQuantity);
    }
    Destroy(gameObject);
}

    /// <summary>
    /// Adds exactly 1 to the local Packs score, whatever itemQuantity is.
    /// </summary>
    public void SendToCollectionsButtonAction()
    {
        GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Packs, 1, true);

        Dictionary<string, object> eventParam = new Dictionary<string, object>();
        eventParam.Add("Action", "AddToCollection");
        AnalyticsManager.FireAnalyticsEvent("Inventory", eventParam);

        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);

        if (buttonAction != null)
        {
            buttonAction(2, itemQuantity);
        }
        Destroy(gameObject);
    }
}

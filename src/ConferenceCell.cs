/*
 * Displays one non-tier slot row in a SlotView table. Load sets the row to purchased, reserved or
 * open. BuyButtonAction opens a BuyAlertView with the slot's prices, ids and this row's button.
 * InfoButtonAction shows the guaranteed reward through the SlotView. OnDisable clears that info
 * and puts the row back to its default state so a reused cell starts clean.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConferenceCell: TableViewCell {
	public GameObject soldImage , buyButton;
	public Text ConferenceName;
    public bool isButtonPressed;
	public Text teamPrice;
    public Text yourSlot;
	SlotView slotView;
	NonTierSlot conference;
	bool reserved = false;
	public Color color;
	bool isInfoActive = false;

	/// <summary>
	/// Load only turns the sold, your-slot and dimmed states on, so they must be undone here before
	/// the cell is reused.
	/// </summary>
	void OnDisable () {
		conference = null;
		reserved = false;
		buyButton.SetActive (true);
		buyButton.GetComponent<Button> ().interactable = true;
		soldImage.SetActive (false);
        yourSlot.gameObject.SetActive(false);
        teamPrice.color = color;
        if (isInfoActive) {
            isInfoActive = false;
            slotView.DisableInfo();
        }
    }

	public void Load (int index, NonTierSlot _conference, SlotView _slotView, string _username, int userid) {
		this.slotView = _slotView;
		this.conference = _conference;
		this.reserved = this.conference.reserved;

		// A purchased slot hides the buy button and shows sold for another user or your slot for
		// this one. Its price is dimmed to half alpha.
		if (this.conference.purchased) {
			this.buyButton.SetActive (false);

			if (!this.conference.user_name.Equals (_username)) {
				this.soldImage.SetActive (true);
			} else {
				this.yourSlot.gameObject.SetActive(true);
			}

			this.teamPrice.color = new Color(color.r, color.g, color.b, 0.5f);
		} else if (this.reserved) {
			this.buyButton.SetActive(true);
			if (this.conference.reserved_by == userid)
				this.buyButton.GetComponent<Button>().interactable = true;
			else
				this.buyButton.GetComponent<Button>().interactable = false;
		} else {
			this.buyButton.SetActive (true);
			this.buyButton.GetComponent<Button>().interactable = true;
		}
		this.ConferenceName.text = this.conference.name;
	}

	public void BuyButtonAction () {
		string resourcePath = "Prefabs/CaseBreaker/BuyAlertView";
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        // The alert receives this row's GameObject, SlotView and Button, so it can act on the row
        // that opened it.
        GameObject alertView = (GameObject)Instantiate (Resources.Load (resourcePath));
        alertView.GetComponent<BuyAlertView>().event_name = slotView.event_name;
        alertView.GetComponent<BuyAlertView>().event_id = slotView.event_id;
        alertView.GetComponent<BuyAlertView>().coinPrice = conference.coin_price;
        alertView.GetComponent<BuyAlertView>().currencyPrice = conference.currency_price;
        alertView.GetComponent<BuyAlertView>().slot_id = conference.slot_id;
        alertView.GetComponent<BuyAlertView>().nonTier = conference;
        alertView.GetComponent<BuyAlertView>().bundleId = conference.app_bundle_id;
        alertView.GetComponent<BuyAlertView>().bundleName = conference.app_bundle_name;
        alertView.GetComponent<BuyAlertView>().slotGameObject = this.gameObject;
        alertView.GetComponent<BuyAlertView>().slotView = slotView;
        alertView.GetComponent<BuyAlertView>().buyButton = buyButton.GetComponent<Button>();
        alertView.GetComponent<BuyAlertView>().type = BuyAlertView.slotType.nonTier;
        // It is parented to the top canvas and made last sibling so it draws above the list.
        alertView.transform.SetParent(UIManager.Instance.UINatigationController.topCanvasTrans, false);
        alertView.transform.SetAsLastSibling();
    }

    public void InfoButtonAction() {
        isInfoActive = true;
        // The flag lets OnDisable close this info when the cell goes away.
        slotView.EnableInfo(this.transform, conference.guaranteed_reward.ToString());
    }
}

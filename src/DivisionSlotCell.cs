/*
 * Displays one division slot row in a SlotView table. Load sets it to purchased, reserved or open,
 * and BuyTapAction opens a BuyAlertView for the slot. InfoButtonAction shows the guaranteed reward
 * through the SlotView. OnDisable hides that info and puts the row back to its defaults so a
 * reused cell starts clean.
 */
using UnityEngine;
using UnityEngine.UI;

public class DivisionSlotCell : TableViewCell {
    public GameObject buyButton;
    public Text teamName;
    public Text teamPrice;
    public Text yourSlot;
    public GameObject soldImage;
    SlotView slotView;
    NonTierSlot division;
	bool status;
	public Color color;
	bool isInfoActive = false;

	/// <summary>
	/// The visual state that Load turns on is undone here so a reused cell doesn't keep the
	/// previous slot's look.
	/// </summary>
	void OnDisable () {
		division = null;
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

	public void Load (NonTierSlot _division, SlotView _slotView, string _username, int userid) {
		this.slotView = _slotView;
		this.division = _division;

		// A sold image already active also puts the row in the purchased branch, even when
		// division.purchased is false.
		if (division.purchased || soldImage.activeInHierarchy) {
			buyButton.SetActive (false);
			// The buyer's name decides between sold and your slot, and either way the price is
			// dimmed to half alpha.
			if (!division.user_name.Equals(_username) ) {
				soldImage.SetActive (true);
			} else {
                this.yourSlot.gameObject.SetActive(true);
            }

			this.teamPrice.color = new Color(color.r, color.g, color.b, 0.5f);
		}
		else if(division.reserved) {
			buyButton.SetActive(true);
			if (this.division.reserved_by == userid)
				buyButton.GetComponent<Button>().interactable = true;
			else
				buyButton.GetComponent<Button>().interactable = false;
		}  else {
			buyButton.SetActive (true);
			buyButton.GetComponent<Button>().interactable = true;
		}
		this.teamName.text = this.division.name;
    }

	public void BuyTapAction () {
        string resourcePath = "Prefabs/CaseBreaker/BuyAlertView";
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        GameObject alertView = (GameObject)Instantiate(Resources.Load(resourcePath));
        alertView.GetComponent<BuyAlertView>().event_name = slotView.event_name;
        alertView.GetComponent<BuyAlertView>().event_id = slotView.event_id;
        alertView.GetComponent<BuyAlertView>().coinPrice = division.coin_price;
        alertView.GetComponent<BuyAlertView>().currencyPrice = division.currency_price;
        alertView.GetComponent<BuyAlertView>().slot_id = this.division.slot_id;
        // Passing the row's GameObject and Button lets the alert update the row that opened it.
        alertView.GetComponent<BuyAlertView>().slotGameObject = this.gameObject;
        alertView.GetComponent<BuyAlertView>().slotView = slotView;
        alertView.GetComponent<BuyAlertView>().buyButton = this.buyButton.GetComponent<Button>();
        alertView.GetComponent<BuyAlertView>().nonTier =  this.division;
        alertView.GetComponent<BuyAlertView>().bundleId = this.division.app_bundle_id;
        alertView.GetComponent<BuyAlertView>().bundleName = this.division.app_bundle_name;
        alertView.GetComponent<BuyAlertView>().type = BuyAlertView.slotType.nonTier;
        // Placed on the top canvas as last sibling so it appears above the list.
        alertView.transform.SetParent(UIManager.Instance.UINatigationController.topCanvasTrans, false);
        alertView.transform.SetAsLastSibling();
    }

    public void InfoButtonAction() {
        isInfoActive = true;
        // Recorded so OnDisable can close this info panel when the cell is disabled.
        slotView.EnableInfo(transform, division.guaranteed_reward.ToString());
    }
}

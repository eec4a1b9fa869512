// The game's TeamSlotCell, written from its caller SlotView and from its sibling rows ConferenceCell and
// DivisionSlotCell: one team spot of a case-break event, with the team's logo.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row for one team slot. Rows are recycled, so OnDisable restores the default look before reuse.
/// </summary>
public class TeamSlotCell : TableViewCell {
	public GameObject soldImage, buyButton;
	public Text teamName;
	public Text teamPrice;
	public Text yourSlot;
	public Image teamLogo;
	public Color color;
	SlotView slotView;
	NonTierSlot team;
	bool isInfoActive = false;

	void OnDisable () {
		team = null;
		buyButton.SetActive (true);
		buyButton.GetComponent<Button> ().interactable = true;
		soldImage.SetActive (false);
		yourSlot.gameObject.SetActive (false);
		teamPrice.color = color;
		// Closes the info popup only if this row opened it.
		if (isInfoActive) {
			isInfoActive = false;
			slotView.DisableInfo ();
		}
	}

	public void Load (int index, NonTierSlot _team, SlotView _slotView, string _username, int userid) {
		this.slotView = _slotView;
		this.team = _team;

		// Purchased takes priority over reserved. Another user's purchase shows the sold image, the user's
		// own shows "your slot", and the price is dimmed to half alpha.
		if (this.team.purchased) {
			this.buyButton.SetActive (false);
			if (this.team.user_name != _username) {
				this.soldImage.SetActive (true);
			} else {
				this.yourSlot.gameObject.SetActive (true);
			}
			this.teamPrice.color = new Color (color.r, color.g, color.b, 0.5f);
		} else if (this.team.reserved) {
			this.buyButton.SetActive (true);
			this.buyButton.GetComponent<Button> ().interactable = this.team.reserved_by == userid;
		} else {
			this.buyButton.SetActive (true);
			this.buyButton.GetComponent<Button> ().interactable = true;
		}
		this.teamName.text = this.team.name;

		// The slot's team is its first team id; the logo of a recycled row is cleared until the new one
		// arrives.
		teamLogo.sprite = null;
		if (this.team.team_ids != null && this.team.team_ids.Count > 0) {
			NonTierSlot shownTeam = this.team;
			GameManager.getInstance ().GetTeamLogo (this.team.team_ids[0].ToString (), (Sprite sprite) => {
				if (this != null && this.team == shownTeam) {
					teamLogo.sprite = sprite;
				}
			});
		}
	}

	public void BuyTapAction () {
		string resourcePath = "Prefabs/CaseBreaker/BuyAlertView";
		GameManager.getInstance ().soundManager.PlaySound (ESoundEffect.button_tap);
		// The alert gets this row, its button and the slot data. It is put last on the top canvas so it
		// draws above everything.
		GameObject alertView = (GameObject)Instantiate (Resources.Load (resourcePath));
		BuyAlertView buyAlertView = alertView.GetComponent<BuyAlertView> ();
		buyAlertView.event_name = slotView.event_name;
		buyAlertView.event_id = slotView.event_id;
		buyAlertView.coinPrice = team.coin_price;
		buyAlertView.currencyPrice = team.currency_price;
		buyAlertView.slot_id = team.slot_id;
		buyAlertView.nonTier = team;
		buyAlertView.bundleId = team.app_bundle_id;
		buyAlertView.bundleName = team.app_bundle_name;
		buyAlertView.slotGameObject = this.gameObject;
		buyAlertView.slotView = slotView;
		buyAlertView.buyButton = buyButton.GetComponent<Button> ();
		buyAlertView.type = BuyAlertView.slotType.nonTier;
		alertView.transform.SetParent (UIManager.Instance.UINatigationController.topCanvasTrans, false);
		alertView.transform.SetAsLastSibling ();
	}

	public void InfoButtonAction () {
		isInfoActive = true;
		slotView.EnableInfo (this.transform, team.guaranteed_reward.ToString ());
	}
}

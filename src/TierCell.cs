// The game's TierCell, written from its caller SlotView and from its sibling rows ConferenceCell and
// DivisionSlotCell: one tier spot of a case-break event, with its teams' logos.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row for one tier slot. Rows are recycled, so OnDisable restores the default look and drops the logos
/// before reuse.
/// </summary>
public class TierCell : TableViewCell {
	public GameObject soldImage, buyButton;
	public Text tierName;
	public Text teamPrice;
	/// <summary>The hidden template that each team's logo is cloned from.</summary>
	public Image teamLogo;
	public Color color;
	SlotView slotView;
	TierSlot tier;
	bool isInfoActive = false;
	readonly List<GameObject> shownLogos = new List<GameObject> ();

	void OnDisable () {
		tier = null;
		buyButton.SetActive (true);
		buyButton.GetComponent<Button> ().interactable = true;
		soldImage.SetActive (false);
		teamPrice.color = color;
		ClearLogos ();
		// Closes the info popup only if this row opened it.
		if (isInfoActive) {
			isInfoActive = false;
			slotView.DisableInfo ();
		}
	}

	/// <summary>
	/// logos is SlotView's list of logo names, which nothing fills: the logos shown are those of the tier's
	/// team ids. A reserved tier can be bought only by a user among those who reserved it.
	/// </summary>
	public void Load (int index, List<string> logos, TierSlot _tier, SlotView _slotView, int userid) {
		this.slotView = _slotView;
		this.tier = _tier;

		// A bought tier shows the sold image, with the price dimmed to half alpha.
		if (this.tier.purchased) {
			this.buyButton.SetActive (false);
			this.soldImage.SetActive (true);
			this.teamPrice.color = new Color (color.r, color.g, color.b, 0.5f);
		} else if (this.tier.reserved) {
			this.buyButton.SetActive (true);
			bool reservedByUser = this.tier.reserved_by != null && this.tier.reserved_by.Contains (userid);
			this.buyButton.GetComponent<Button> ().interactable = reservedByUser;
		} else {
			this.buyButton.SetActive (true);
			this.buyButton.GetComponent<Button> ().interactable = true;
		}
		this.tierName.text = this.tier.name;

		ClearLogos ();
		teamLogo.gameObject.SetActive (false);
		if (this.tier.team_ids == null) {
			return;
		}
		TierSlot shownTier = this.tier;
		foreach (int teamId in this.tier.team_ids) {
			GameManager.getInstance ().GetTeamLogo (teamId.ToString (), (Sprite sprite) => {
				// The row may have been recycled for another tier before the logo arrived.
				if (this == null || this.tier != shownTier || sprite == null) {
					return;
				}
				Image logo = Instantiate (teamLogo, teamLogo.transform.parent);
				logo.sprite = sprite;
				logo.gameObject.SetActive (true);
				shownLogos.Add (logo.gameObject);
			});
		}
	}

	void ClearLogos () {
		foreach (GameObject logo in shownLogos) {
			if (logo != null) {
				Destroy (logo);
			}
		}
		shownLogos.Clear ();
	}

	public void BuyTapAction () {
		string resourcePath = "Prefabs/CaseBreaker/BuyAlertView";
		GameManager.getInstance ().soundManager.PlaySound (ESoundEffect.button_tap);
		// The alert gets this row, its button and the tier. It is put last on the top canvas so it draws
		// above everything.
		GameObject alertView = (GameObject)Instantiate (Resources.Load (resourcePath));
		BuyAlertView buyAlertView = alertView.GetComponent<BuyAlertView> ();
		buyAlertView.event_name = slotView.event_name;
		buyAlertView.event_id = slotView.event_id;
		buyAlertView.coinPrice = tier.coin_price;
		buyAlertView.currencyPrice = tier.currency_price;
		buyAlertView.slot_id = tier.id;
		buyAlertView.tier = tier;
		buyAlertView.bundleId = tier.app_bundle_id;
		buyAlertView.bundleName = tier.app_bundle_name;
		buyAlertView.slotGameObject = this.gameObject;
		buyAlertView.slotView = slotView;
		buyAlertView.buyButton = buyButton.GetComponent<Button> ();
		buyAlertView.type = BuyAlertView.slotType.tier;
		alertView.transform.SetParent (UIManager.Instance.UINatigationController.topCanvasTrans, false);
		alertView.transform.SetAsLastSibling ();
	}

	public void InfoButtonAction () {
		isInfoActive = true;
		slotView.EnableInfo (this.transform, tier.guaranteed_reward.ToString ());
	}
}

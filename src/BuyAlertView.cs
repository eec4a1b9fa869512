/*
 * A popup that buys a case-break spot with coins or by in-app purchase. Either buy button first
 * shows a confirmation alert, and Proceed calls SendRequestForReserve. That method posts a
 * reservation for a random slot, a chosen non-tier slot or a tier slot, and only a successful
 * reserve moves on to SuccessForPayment to charge the user. A payment the server accepts ends in
 * Success, which opens the success alert, fires analytics and asks the owning case-breaker cell to
 * refresh. The purchasetype field is set by the tapped button and steers the payment and
 * analytics.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BuyAlertView : MonoBehaviour
{		

	/// <summary>
	/// Set in Start; ConfirmBuyCoins, SuccessForPayment and OnTapBuyMoney read it, so they rely on
	/// Start having run first.
	/// </summary>
	GameManager gameManager;
	public GameObject slotGameObject;	
	public GameObject caseBreakerCell;
	public Button buyButton;	
	public SlotView slotView;	
	private  UserDetailsResponseModel userModel;	
	public Text coinsPriceText;
	public Text currancypriceText;
	public TierSlot tier;
	public NonTierSlot nonTier;
	/// <summary>
	/// When isRandomSlot is false, this decides how SendRequestForReserve names the slot, and
	/// Success uses it to mark the alert as nonTier. With none, both slot lists go out empty.
	/// </summary>
	public enum slotType
	{
		none,
		tier,
		nonTier
	}
	public slotType type;

	public enum PurchaseType
	{
		NONE,
		COINS,
		IAP
	}

	/// <summary>
	/// Cast to int for the balance checks and the debit, so a price of 99.9 is compared and charged
	/// as 99.
	/// </summary>
	public  double coinPrice;
	public double currencyPrice;

	public string event_id = string.Empty;
	public string event_name = string.Empty;
	public string slot_id = string.Empty;

	public string bundleId;
	public string bundleName;

	bool vip_user;

	public bool isRandomSlot;
	/// <summary>
	/// Display price filled in Start and placed in OnTapBuyMoney's confirmation text.
	/// </summary>
	string price = string.Empty;

	/// <summary>
	/// Starts as COINS and is overwritten by whichever buy button is tapped.
	/// </summary>
	PurchaseType purchasetype = PurchaseType.COINS;

	/// <summary>
	/// Balance read once in Start and reported as CoinBalance in every analytics event; later
	/// payments do not update it.
	/// </summary>
	int scoreCoins;

	// Use this for initialization
	void Start ()
	{
		gameManager = GameManager.getInstance ();

		scoreCoins = gameManager.dataHandler.GetLatestUserDetails ().score.coins;

		coinsPriceText.text = coinPrice.ToString () + " " + LocalizationManager.Instance.GetText ("Coins");

		// A store product found by bundleName supplies the shown price; otherwise currencyPrice is
		// shown after a dollar sign, e.g. 4.99 becomes "$4.99".
		InAppPurchaseModel product = InAppPurchase.Instance.GetProduct (bundleName);

		if (product != null) {
			currancypriceText.text = product.price.ToString ();
			price = product.price.ToString ();
		} else {
			currancypriceText.text = "$" + currencyPrice.ToString ();
			price = "$" + currencyPrice.ToString ();
		}
	}

	/// <summary>
	/// Clears GameManager's cbAlertView, which TapOnRandomSlot sets to this popup's object.
	/// </summary>
	private void OnDisable ()
	{		
		if(GameManager.getInstance().cbAlertView != null) {
			GameManager.getInstance().cbAlertView = null;
		}
	}

	#region OnTap
	public void OnTapCancle ()
	{
		GameManager.getInstance ().soundManager.PlaySound (ESoundEffect.button_tap);
		DestroyMe ();
	}

	public void OnTapBuyCoins ()
	{
		purchasetype = PurchaseType.COINS;
		GameManager.getInstance ().soundManager.PlaySound (ESoundEffect.button_tap);
		ConfirmBuyCoins ();
	}

	/// <summary>
	/// A short balance stops here with an alert. Otherwise Proceed reserves the slot, and Cancel
	/// destroys the popup at once, without the close animation.
	/// </summary>
	private void ConfirmBuyCoins ()
	{
		userModel = gameManager.dataHandler.GetLatestUserDetails ();
		// For example, 40 coins against a price of 50 shows the insufficient-coins alert and
		// nothing is reserved.
		if (userModel.score.coins < (int)coinPrice) {
			UIManager.Instance.alertViewController.CreateAlert (LocalizationManager.Instance.GetText ("insufficientcoins"), LocalizationManager.Instance.GetText ("YoudonthaveEnoughCoinsToBuySpot") + "!", AlertType.Default, new List<string> () { LocalizationManager.Instance.GetText ("Ok").ToUpper () }, delegate (bool buttonAction) {
			});
		} else {
			AlertModel model = new AlertModel ();
			model.alertType = AlertType.Confirmation;
			model.buttonTitles.Add (LocalizationManager.Instance.GetText ("Cancel").ToUpper ());
			model.buttonTitles.Add (LocalizationManager.Instance.GetText ("Proceed").ToUpper ());
			model.description = string.Format ("<color=#FFFFFFFF><size=130>" + LocalizationManager.Instance.GetText ("YouareAboutTobuySpotFor") + " {0}" + LocalizationManager.Instance.GetText ("Coins") + "</size></color>", coinPrice.ToString ());
			model.title = LocalizationManager.Instance.GetText ("BuySpot").ToUpper ();
			model.path = "Prefabs/Alerts/StoreAlertView";
			UIManager.Instance.alertViewController.CreateAlert (model);
			model.buttonTapped = delegate (bool isYesButtonPressed) {
				if (isYesButtonPressed) {
					SendRequestForReserve ();
				} else {
					Destroy (gameObject);
				}
			};
		}
	}

	/// <summary>
	/// Runs only after a successful reserve. For coins, the balance is checked, Payment is sent
	/// with event_id, and the local score is debited. For IAP, the store purchase runs without the
	/// store's own check, so that its receipt comes back here and is sent to Payment for validation,
	/// and a cancelled purchase answers "PurchaseCancelled" and releases the reservation.
	/// </summary>
	private void SuccessForPayment ()
	{

		if (purchasetype == PurchaseType.COINS) {
			gameManager.startLoadingSpinner (UIManager.Instance.UINatigationController.topCanvasTrans);
			userModel = gameManager.dataHandler.GetLatestUserDetails ();
			// The balance is read again because it can change between the confirmation and the end
			// of the reserve call.
			if (userModel.score.coins >= (int)coinPrice) {
				JSONObject jsonObject = new JSONObject ();
				jsonObject.AddField ("event_id", event_id);
				gameManager.apiHandler.Payment (jsonObject.ToString (), true, false, delegate (bool isSuccess, PaymentResponse paymentResponse) {
					// The payment reply is queued onto Unity's main thread before it touches the
					// UI or the scores.
					UnityMainThreadDispatcher.Instance ().Enqueue (() => {
						if (isSuccess) {
							// The debit is applied locally only after the server accepts the
							// payment, and the new score is then pushed to the server.
							Score score = gameManager.dataHandler.AddLocalUserScore (ScoreType.Coins, -(int)coinPrice);

							gameManager.dataHandler.UpdateUserScoreDetailsToServer (score);

							Success (paymentResponse);
						} else {
							FireAnalytics ("Fail", slot_id);
						}
						gameManager.stopLoadingSpinner ();

						// The popup closes after both success and failure.
						DestroyMe ();
					});
				});
			} else {
				FireAnalytics ("Cancel", slot_id);
				gameManager.stopLoadingSpinner ();
				UIManager.Instance.alertViewController.CreateAlert (LocalizationManager.Instance.GetText ("insufficientcoins"), LocalizationManager.Instance.GetText ("YoudonthaveEnoughCoinsToBuySpot") + "!", AlertType.Default, new List<string> () { LocalizationManager.Instance.GetText ("Ok").ToUpper () }, delegate (bool buttonAction) {
				});
			}
		} else if (purchasetype == PurchaseType.IAP) {
			gameManager.startLoadingSpinner (UIManager.Instance.UINatigationController.topCanvasTrans);
			InAppPurchase.Instance.PurchaseProduct (bundleName, event_id, delegate (bool isSuccess, string recieptData) {
				// A receipt is required: a success with no receipt data falls through to the last
				// branch and counts as Fail.
				if (isSuccess && !string.IsNullOrEmpty (recieptData)) {
					gameManager.apiHandler.Payment (recieptData, true, true, delegate(bool isIapValidated, PaymentResponse paymentResponse) {

						UnityMainThreadDispatcher.Instance ().Enqueue (() => {
								
							// If validation fails, no alert is shown; the spinner stops and the
							// popup closes.
							if (isIapValidated) {
								Success (paymentResponse);
							}
							gameManager.stopLoadingSpinner ();

							DestroyMe ();

						});
					});
				} else if (!string.IsNullOrEmpty (recieptData) && recieptData.Equals ("PurchaseCancelled")) {
						FireAnalytics ("Cancel", slot_id);
						// A cancelled store purchase releases the reservation, and the slot view
						// is then reloaded from fresh data.
						gameManager.apiHandler.UnReserve (event_id, false, delegate(bool success, ReserverResponce model) {
							if (slotView != null) {
								slotView.SetData ();
								slotView.Reload ();							
							}
					gameManager.stopLoadingSpinner ();				

					DestroyMe ();             


						});	
				} else {
					FireAnalytics ("Fail", slot_id);
					gameManager.stopLoadingSpinner ();

					DestroyMe ();
				}
			}, false);
		}
	}

	public void OnTapBuyMoney ()
	{
		gameManager.soundManager.PlaySound (ESoundEffect.button_tap);
		// Set before confirming, so the later reserve and payment steps take the store path.
		purchasetype = PurchaseType.IAP;

		AlertModel model = new AlertModel ();
		model.alertType = AlertType.Confirmation;
		model.buttonTitles.Add (LocalizationManager.Instance.GetText ("Cancel").ToUpper ());
		model.buttonTitles.Add (LocalizationManager.Instance.GetText ("Proceed").ToUpper ());
		model.description = string.Format (LocalizationManager.Instance.GetText ("YouareAboutTobuySpotFor") + "\n{0}.", price);


		model.title = LocalizationManager.Instance.GetText ("keyBuyMoney").ToUpper ();
		model.path = "Prefabs/Alerts/StoreAlertView";
		UIManager.Instance.alertViewController.CreateAlert (model);
		model.buttonTapped = delegate (bool isYesButtonPressed) {
			// Unity's overloaded null check: the popup may already be destroyed when the alert
			// answers, so the callback does nothing then.
			if (this == null) {
				return;
			}

			if (isYesButtonPressed) {
				SendRequestForReserve ();
			} else {
				Destroy (gameObject);
			}
		};

	}
	#endregion


	/// <summary>
	/// With response data, the allotted slots and team ids go to the alert and analytics fire with
	/// SlotAllotted true. Without data, the server message is shown instead.
	/// </summary>
	public void Success (PaymentResponse paymentResponse)
	{
		string path = "Prefabs/CaseBreaker/SuccessFullAlert";
		GameObject go = (GameObject)Instantiate (Resources.Load (path));
		SuccessFullAlert alert = go.GetComponent<SuccessFullAlert> ();

		if (paymentResponse.data != null) {
			if (type == slotType.nonTier) {
				alert.type = SuccessFullAlert.slotType.nonTier;
			} else {
				alert.type = SuccessFullAlert.slotType.none;
			}

			// Each list is assigned only when it is not empty, so an empty list leaves the alert's
			// own value untouched.
			if (paymentResponse.data.slots.Count > 0) {
				alert.team_name = paymentResponse.data.slots;
			}

			if (paymentResponse.data.teams.Count > 0) {
				alert.team_ids = paymentResponse.data.teams;
			}

			alert.Load (true);
			// Reads slots[0] when data holds a slot; otherwise slot_id is sent.
			FireAnalytics ("Success", paymentResponse.data.slots.Count > 0 ? paymentResponse.data.slots [0] : slot_id, true);
		} else {
			FireAnalytics ("Success", slot_id);

			alert.message = paymentResponse.message;
			alert.Load (false);
		}



		// An IAP purchase also sends a Purchase event with the currency price and whether the user
		// is a guest.
		if (purchasetype == PurchaseType.IAP) {
			Dictionary<string, object> param = new Dictionary<string, object> ();

			param.Add ("StoreDrivenFrom", "CaseBreak");
			param.Add ("ProductType", "CaseBreak");
			param.Add ("ProductName", event_name);
			param.Add ("Price", currencyPrice);
			param.Add ("isGuestUser", (!GameManager.getInstance ().IsRegisteredUser ()).ToString ());
			AnalyticsManager.FireAnalyticsEvent ("Purchase", param);
		}

		// The alert receives this popup as previousPopUp, along with the slot object and slot
		// view.
		alert.previousPopUp = gameObject;
		alert.slotObject = slotGameObject;
		alert.slotView = slotView;

		go.transform.SetParent (UIManager.Instance.UINatigationController.topCanvasTrans, false);
		go.transform.SetAsLastSibling ();
		if(GameManager.getInstance().cbAlertView != null) {
			GameManager.getInstance().cbAlertView = null;
		}

		// When a case-breaker cell started this flow, its GetResponse is called so it fetches
		// fresh data.
		if (caseBreakerCell != null)  {
			caseBreakerCell.GetComponent<CaseBreakerView> ().GetResponse ();
		}
	}

	/// <summary>
	/// Plays the close animation and destroys the object 0.3 seconds later so the animation can
	/// run. It needs an Animator on the same object.
	/// </summary>
	public void DestroyMe ()
	{
		this.GetComponent<Animator> ().Play ("Close_Popup");
		Destroy (gameObject, 0.3f);
	}

	/// <summary>
	/// The request asks for a random slot, one chosen non-tier slot_id, or one slot of the tier
	/// named by slot_id, and adds the event id and the user's nick name and picture. On success the
	/// buy button is disabled against a second purchase and payment starts. On failure the slot
	/// view is refreshed and the popup is destroyed.
	/// </summary>
	private void SendRequestForReserve ()
	{

		gameManager.startLoadingSpinner (UIManager.Instance.UINatigationController.topCanvasTrans);

        UserDetailsResponseModel userModel = gameManager.dataHandler.GetLatestUserDetails();

		ResponceOfSlots responseSlot = new ResponceOfSlots ();
		responseSlot.tier_slots = new List<Tier> ();
		responseSlot.slots = new List<string> ();
		Tier tempTier = new Tier ();

		if (isRandomSlot) {			
			responseSlot.assign_random_slot = true;
		} else {
			if (type == slotType.nonTier) {
				responseSlot.assign_random_slot = false;
				responseSlot.slots.Add (slot_id);
			} else if (type == slotType.tier) {
				tempTier.tier_id = slot_id;
				tempTier.slot_count = 1;
				responseSlot.tier_slots.Add (tempTier);
				responseSlot.assign_random_slot = false;
			}
		}

		responseSlot.event_id = event_id;
		responseSlot.vip_user = vip_user;

        responseSlot.user_name = userModel.nick_name;
        responseSlot.user_image_url = userModel.profile_picture;

		string jsonBody = JsonUtility.ToJson (responseSlot);


		GameManager.getInstance ().apiHandler.Reserve (jsonBody, false, event_id, delegate(bool success, ReserverResponce model) {
			if (success) {
				if (buyButton != null) {
					buyButton.interactable = false;
				}
				SuccessForPayment ();
			} else {
				if (slotView != null) {
					slotView.SetData ();
					slotView.Reload ();
				}
				gameManager.stopLoadingSpinner ();
				Destroy (gameObject);
			}
		});
	}

	/// <summary>
	/// TeamName is sent only for chosen slots. Price and Coins always carry both prices, whichever
	/// way the user paid.
	/// </summary>
	private void FireAnalytics (string _status, string _teamName, bool _slotAllotted = false)
	{
		Dictionary<string, object> param = new Dictionary<string, object> ();
		if (isRandomSlot) {
			param.Add ("Type", "Random");
		} else {
			param.Add ("Type", "Choose");
			param.Add ("TeamName", _teamName);
		}
		param.Add ("Price", currencyPrice);
		param.Add ("Coins", coinPrice);
		param.Add ("Status", _status);
		param.Add ("PurchaseThrough", purchasetype.ToString ());
		param.Add ("CaseBreakerName", event_name);
		param.Add ("CaseBreakerId", event_id);
		param.Add ("CoinBalance", scoreCoins);
		param.Add ("SlotAllotted", _slotAllotted);
		AnalyticsManager.FireAnalyticsEvent ("BuyASpot", param);
	}
}


/*
 * Renders one case-break event row and drives its countdown and tap actions. Load copies fields
 * from a Content model, then picks a layout by whether the owning TableView's name contains
 * Active, Live or Upcoming, falling back to a results layout. The same name test later steers
 * BookSlotButtonAction, udpateTimeRemaining and ShowPurchasedSlotsButtonAction. For Active and
 * Upcoming rows, a TimeSpan is seeded from server timestamps and taken down once a second by
 * InvokeRepeating until it goes negative or the cell is disabled. Taps open the result, live,
 * spot-chooser or purchased-spot screens, passing along the ids, prices and images that Load
 * stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class CaseBreakerCell : TableViewCell
{
	public string FlatPrice;

	public Text caseNameText;

	public Text TimerAndBookSlotText;

	public Text TimerForActive;

	public Text SlotAvailable;

	public Text UserPurchasedSlot;

	public Text discriptionText;

	public Text soldOutText;

	public GameObject slotOwn;

	public Button BookASlotButton;

	public Image image;

	public Sprite frameBg;

	public GameObject availableSlot;

	public GameObject whiteImage;

	public GameObject soldOutImage;

	private CaseBreakerResponseModel model;

	private string _slotType;

	private string _imageURL;

	private string _id;

	/// <summary>
	/// A display label built in Load and handed to the spot chooser through SetPrice, not the raw
	/// price.
	/// </summary>
	private string _flatPrice;

	private string _eventImage1;

	private string _eventImage2;

	private Color boxColor;

	private string _bundleId;

	private string _bundleName;

	/// <summary>
	/// slots_available as text; slotnumber below holds the same count parsed back in the Active
	/// branch.
	/// </summary>
	private string slotNumber;

	private int slotnumber;

	private int OwnedslotNumber;

	private double currancy_price;

	private double coin_price;

	/// <summary>
	/// The event start for Active rows or the booking-open time for Upcoming rows, in Unix
	/// milliseconds.
	/// </summary>
	private long bookTime;

	/// <summary>
	/// The booking freeze moment in Unix milliseconds; only Active rows set it.
	/// </summary>
	private long modelFreezTime;

	private List<string> purchasedTeams;

	/// <summary>
	/// Time left on the countdown, seeded in Load and reduced by one second on each
	/// udpateTimeRemaining tick.
	/// </summary>
	private TimeSpan ts;

	/// <summary>
	/// The span from the freeze moment to the event start, used as the cutoff for allowing
	/// purchases.
	/// </summary>
	private TimeSpan freezTime;

	private TableView _sender;

	private Content caseBreakData;

	public GameObject TimerPanel;

	/// <summary>
	/// The server clock in Unix milliseconds captured by Load, used as the reference point for both
	/// countdowns.
	/// </summary>
	public long servertimestamp;

	/// <summary>
	/// Both millisecond stamps are rounded to whole seconds, turned into local times and
	/// subtracted, so the result is bookTime minus servertimestamp. Example: bookTime 7,200,400 and
	/// servertimestamp 3,600,000 round to 7,200 s and 3,600 s, giving 1:00:00.
	/// </summary>
	public TimeSpan RemainingScheduleTime
	{
		get
		{
			DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(Math.Round((double)servertimestamp / 1000.0)).ToLocalTime();
			return new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(Math.Round((double)bookTime / 1000.0)).ToLocalTime() - dateTime;
		}
	}

	/// <summary>
	/// This uses the same conversion as RemainingScheduleTime, but measures from modelFreezTime to
	/// bookTime. Example: a start of 10,000,000 ms and a freeze of 9,400,000 ms give 600 s, so
	/// buying stays open while more than ten minutes remain.
	/// </summary>
	public TimeSpan GetFreezTime
	{
		get
		{
			DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(Math.Round((double)modelFreezTime / 1000.0)).ToLocalTime();
			return new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(Math.Round((double)bookTime / 1000.0)).ToLocalTime() - dateTime;
		}
	}

	/// <summary>
	/// Cancels the countdown and returns the overlays, timer panel and image to their defaults, so
	/// the next Load starts from a neutral look. Clearing caseBreakData also drops the event names
	/// from the Live analytics event until Load runs again.
	/// </summary>
	private void OnDisable()
	{
		stopAllTimers();
		TimerPanel.SetActive(false);
		availableSlot.SetActive(false);
		soldOutImage.SetActive(false);
		whiteImage.SetActive(false);
		image.sprite = frameBg;
		caseBreakData = null;
	}

	private void Destroy()
	{
		stopAllTimers();
	}

	/// <summary>
	/// Load must run before any tap handler, because those read _sender and the ids and prices
	/// stored here. elapsedtime is the number of seconds already spent since timestamp was taken,
	/// and it is removed from the countdown so a row loaded late still matches the server.
	/// </summary>
	public void Load(TableView sender, TableViewCell cell, Content model, long timestamp, int elapsedtime, int index, CaseBreakerView _view)
	{
		caseBreakData = model;
		string event_name = model.event_name;
		_eventImage1 = model.event_image_two;
		_eventImage2 = model.event_image_three;
		boxColor = GameManager.getInstance().ConvertHexToColor(model.box_color);
		purchasedTeams = model.user_purchased_slot_names;
		caseNameText.text = event_name;
		_id = model.event_id;
		_sender = sender;
		_imageURL = model.event_image;
		// Only a count of exactly one uses the singular label; zero and every other count use the
		// plural.
		if (model.slots_available == 1)
		{
			SlotAvailable.text = model.slots_available.ToString() + " " + LocalizationManager.Instance.GetText("SpotAvailable").ToUpper();
		}
		else
		{
			SlotAvailable.text = model.slots_available.ToString() + " " + LocalizationManager.Instance.GetText("SpotsAvailable").ToUpper();
		}
		slotNumber = model.slots_available.ToString();
		discriptionText.text = model.description;
		OwnedslotNumber = model.user_purchased_slots;
		_slotType = model.slot_type;
		// When the store has a product for the bundle name, its price string is shown as given;
		// otherwise the label falls back to a dollar sign plus currency_price. Both forms append
		// the coin price.
		InAppPurchaseModel product = InAppPurchase.Instance.GetProduct(model.flat_price.app_bundle_name);
		if (product != null)
		{
			_flatPrice = "(" + LocalizationManager.Instance.GetText("Fixedspotprice") + product.price + " / " + model.flat_price.coin_price + " " + LocalizationManager.Instance.GetText("Coins") + ")";
		}
		else
		{
			_flatPrice = "(" + LocalizationManager.Instance.GetText("Fixedspotprice") + "$" + model.flat_price.currency_price + " / " + model.flat_price.coin_price + " " + LocalizationManager.Instance.GetText("Coins") + ")";
		}
		_bundleId = model.flat_price.app_bundle_id;
		_bundleName = model.flat_price.app_bundle_name;
		currancy_price = model.flat_price.currency_price;
		coin_price = model.flat_price.coin_price;
		if (sender.name.Contains("Active"))
		{
			// Round-trips slots_available through its string form to get the count tested below.
			slotnumber = int.Parse(slotNumber);
			TimerPanel.SetActive(true);
			availableSlot.SetActive(true);
			SlotAvailable.GetComponent<RectTransform>().parent.gameObject.SetActive(true);
			UserPurchasedSlot.text = model.user_purchased_slots.ToString();
			bookTime = model.event_start_time;
			modelFreezTime = model.booking_freez_time;
			servertimestamp = timestamp;
			freezTime = GetFreezTime;
			ts = RemainingScheduleTime;
			// Example: 600 s left at the server stamp with 5 s already elapsed leaves 595 s.
			ts = ts.Subtract(TimeSpan.FromSeconds(elapsedtime));
			// With zero delay the first tick fires at once, taking off one more second and filling
			// in the timer text.
			InvokeRepeating("udpateTimeRemaining", 0f, 1f);
			if (slotnumber > 0)
			{
				// Buying is open only while the time to start exceeds the freeze span, that is,
				// before the freeze moment. At or after that moment the row shows the BreakingSoon
				// overlay instead.
				if (ts.TotalSeconds > freezTime.TotalSeconds)
				{
					TimerAndBookSlotText.text = LocalizationManager.Instance.GetText("BuyASpot").ToUpper();
					BookASlotButton.interactable = true;
				}
				else
				{
					soldOutImage.SetActive(true);
					soldOutImage.GetComponent<Image>().color = new Color(126f / 255f, 122f / 255f, 6f / 255f);
					soldOutText.gameObject.GetComponent<Text>().fontSize = 65;
					soldOutText.text = LocalizationManager.Instance.GetText("BreakingSoon").ToUpper();
					TimerAndBookSlotText.text = string.Empty;
					BookASlotButton.interactable = false;
				}
			}
			else
			{
				// With no spots left the row shows BreakingSoon and hides the timer panel, but the
				// countdown started above keeps running.
				soldOutImage.SetActive(true);
				soldOutImage.GetComponent<Image>().color = new Color(255f, 255f, 255f, 255f);
				soldOutText.gameObject.GetComponent<Text>().fontSize = 65;
				soldOutText.text = LocalizationManager.Instance.GetText("BreakingSoon").ToUpper();
				TimerAndBookSlotText.text = string.Empty;
				BookASlotButton.interactable = false;
				TimerPanel.SetActive(false);
			}
		}
		else if (sender.name.Contains("Live"))
		{
			availableSlot.SetActive(false);
			TimerAndBookSlotText.text = LocalizationManager.Instance.GetText("WatchBreake").ToUpper();
			SlotAvailable.GetComponent<RectTransform>().parent.gameObject.SetActive(false);
			TimerPanel.SetActive(false);
			BookASlotButton.interactable = true;
		}
		else if (sender.name.Contains("Upcoming"))
		{
			// Upcoming rows count down to slot_booking_from instead of the start time, with buying
			// disabled and no freeze check.
			availableSlot.SetActive(true);
			BookASlotButton.interactable = false;
			whiteImage.SetActive(true);
			TimerPanel.SetActive(false);
			servertimestamp = timestamp;
			bookTime = model.slot_booking_from;
			ts = RemainingScheduleTime;
			ts = ts.Subtract(TimeSpan.FromSeconds(elapsedtime));
			InvokeRepeating("udpateTimeRemaining", 0f, 1f);
		}
		else
		{
			// Any other table name is treated as finished events, whose button opens the results.
			availableSlot.SetActive(false);
			TimerAndBookSlotText.text = LocalizationManager.Instance.GetText("Viewresults").ToUpper();
			TimerPanel.SetActive(false);
			SlotAvailable.GetComponent<RectTransform>().parent.gameObject.SetActive(false);
			BookASlotButton.interactable = true;
		}
		// The owned-spots badge appears only on Active rows where the user holds at least one
		// spot.
		if (sender.name.Contains("Active"))
		{
			if (OwnedslotNumber > 0)
			{
				slotOwn.SetActive(true);
				UserPurchasedSlot.text = model.user_purchased_slots.ToString();
			}
			else
			{
				slotOwn.SetActive(false);
			}
		}
		else
		{
			slotOwn.SetActive(false);
		}
		// The event image is fetched into the temporary cache under its URL file name. The
		// callback checks image because the cell may be gone, or the download may give no sprite,
		// by the time it returns.
		GameManager.getInstance().DownloadFile(_imageURL, Application.temporaryCachePath, Path.GetFileName(_imageURL), QueuePriority.High, null, delegate(Sprite sprite)
		{
			if (image != null && sprite != null)
			{
				image.sprite = sprite;
			}
		});
	}

	/// <summary>
	/// Unregistered users only get a warning. Otherwise the tab decides: Completed opens results,
	/// Live opens the live viewer, and anything else opens the spot chooser.
	/// </summary>
	public void BookSlotButtonAction()
	{
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
		if (!GameManager.getInstance().IsRegisteredUser())
		{
			string text = LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!";
			GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), text);
		}
		else if (_sender.name.Contains("Completed"))
		{
			GameObject gameObject = UIManager.Instance.CreateSubScreen("Prefabs/CaseBreaker/SummaryPanel");
			gameObject.GetComponentInChildren<SummaryView>().event_id = _id;
			gameObject.GetComponentInChildren<SummaryView>()._imageUrl1 = _eventImage1;
			gameObject.GetComponentInChildren<SummaryView>()._imageUrl2 = _eventImage2;
			gameObject.GetComponentInChildren<SummaryView>().boxColor = boxColor;
		}
		else if (_sender.name.Contains("Live"))
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// caseBreakData is null after OnDisable, and then the Watch event fires with an empty
			// dictionary.
			if (caseBreakData != null)
			{
				dictionary.Add("CaseBreakerName", caseBreakData.event_name);
				dictionary.Add("CaseBreakerId", caseBreakData.event_id);
			}
			AnalyticsManager.FireAnalyticsEvent("Watch", dictionary);
			GameObject gameObject2 = UIManager.Instance.CreateSubScreen("Prefabs/CaseBreaker/CaseBreakerLiveEvent");
			gameObject2.GetComponent<LiveEventController>().event_id = _id;
			gameObject2.GetComponent<LiveEventController>().eventImage1 = _eventImage1;
			gameObject2.GetComponent<LiveEventController>().eventImage2 = _eventImage2;
			gameObject2.GetComponent<LiveEventController>().eventBoxColor = boxColor;
			gameObject2.GetComponent<LiveEventController>().isLiveEvent = true;
		}
		else
		{
			// The spot chooser, at the flat price: a random spot, or one chosen from the event's spots.
			GameObject alert = (GameObject)Instantiate(Resources.Load("Prefabs/CaseBreaker/CaseBreakerAlertView"));
			CaseBreakerAlertView view = alert.GetComponent<CaseBreakerAlertView>();
			view.slotType = _slotType;
			view.event_id = _id;
			view.event_name = caseNameText.text;
			view.bundleId = _bundleId;
			view.bundleName = _bundleName;
			view.currancy_price = currancy_price;
			view.coin_price = coin_price;
			// The alert gets this cell's grandparent object, not the cell itself.
			view.CaseBreakerCell = base.transform.parent.parent.gameObject;
			view.SetPrice(_flatPrice);
			// The alert is parented to the top canvas without keeping its world position, then
			// moved last so it draws above the other children.
			alert.transform.SetParent(UIManager.Instance.UINatigationController.topCanvasTrans, false);
			alert.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// Opens the buy dialog in random-spot mode. It logs a CaseBreaker analytics event of type
	/// Random and marks the dialog as tier only when _slotType is exactly TIER; any other value
	/// counts as non-tier. It then copies the ids and prices and records the dialog in
	/// GameManager.cbAlertView.
	/// </summary>
	private void TapOnRandomSlot()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Type", "Random");
		AnalyticsManager.FireAnalyticsEvent("CaseBreaker", dictionary);
		string path = "Prefabs/CaseBreaker/BuyAlertView";
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
		GameObject gameObject = (GameObject)Instantiate(Resources.Load(path));
		BuyAlertView component = gameObject.GetComponent<BuyAlertView>();
		component.event_id = _id;
		component.event_name = caseNameText.text;
		if (_slotType == "TIER")
		{
			component.type = BuyAlertView.slotType.tier;
		}
		else
		{
			component.type = BuyAlertView.slotType.nonTier;
		}
		component.caseBreakerCell = base.transform.parent.parent.gameObject;
		component.isRandomSlot = true;
		component.coinPrice = coin_price;
		component.currencyPrice = currancy_price;
		component.bundleId = _bundleId;
		component.bundleName = _bundleName;
		gameObject.transform.SetParent(UIManager.Instance.UINatigationController.topCanvasTrans, false);
		gameObject.transform.SetAsLastSibling();
		GameManager.getInstance().cbAlertView = gameObject;
	}

	/// <summary>
	/// The second is taken off even while the cell is hidden, so the count stays correct when the
	/// cell shows again; only the UI work waits for activeInHierarchy.
	/// </summary>
	private void udpateTimeRemaining()
	{
		ts = ts.Subtract(TimeSpan.FromSeconds(1.0));
		if (base.gameObject.activeInHierarchy)
		{
			if (_sender.name.Contains("Active"))
			{
				if (ts.TotalSeconds > 0.0)
				{
					// Hours come from TotalHours, so spans longer than a day keep counting: 26 h 5
					// min 3 s shows as 26:05:03.
					TimerForActive.text = $"{(int)ts.TotalHours:D2}:{ts.Minutes:D2}:{ts.Seconds:D2}";
				}
				else
				{
					TimerForActive.text = string.Empty;
				}
			}
			// At exactly zero the Active text is only cleared. On the next tick the span is
			// negative, the repeat is cancelled and BreakingSoon is shown, and this happens on
			// every tab that started a countdown.
			if (ts.TotalSeconds < 0.0)
			{
				stopAllTimers();
				soldOutImage.SetActive(true);
				soldOutImage.GetComponent<Image>().color = new Color(126f / 255f, 122f / 255f, 6f / 255f);
				soldOutText.gameObject.GetComponent<Text>().fontSize = 65;
				soldOutText.text = LocalizationManager.Instance.GetText("BreakingSoon").ToUpper();
			}
		}
	}

	/// <summary>
	/// The IsInvoking check means the call does nothing when no countdown is running.
	/// </summary>
	private void stopAllTimers()
	{
		if (IsInvoking("udpateTimeRemaining"))
		{
			CancelInvoke("udpateTimeRemaining");
		}
	}

	/// <summary>
	/// Only Active rows open the purchased-spot list, which receives user_purchased_slot_names and
	/// the slot type.
	/// </summary>
	public void ShowPurchasedSlotsButtonAction()
	{
		if (_sender.name.Contains("Active"))
		{
			string path = "Prefabs/CaseBreaker/CaseBreakerPurchasedSlotView";
			GameObject gameObject = (GameObject)Instantiate(Resources.Load(path));
			CaseBreakerPurchasedSlotView component = gameObject.GetComponent<CaseBreakerPurchasedSlotView>();
			gameObject.transform.SetParent(UIManager.Instance.UINatigationController.topCanvasTrans, false);
			gameObject.transform.SetAsLastSibling();
			component.SetData(purchasedTeams, _slotType);
		}
	}
}

/*
 * A popup that lets the user pick a specific slot or take a random one for a case-break event.
 * Picking a slot opens the slot screen and sets it up by slotType. Taking a random slot creates a
 * BuyAlertView that gets this popup's event, prices, bundle and cell, is marked random and is
 * registered as GameManager's cbAlertView. Both taps send a CaseBreaker analytics event and then
 * destroy this popup without animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CaseBreakerAlertView : MonoBehaviour
{
    public Button PurchaseSpecificSlot;
    public Text FlatPriceText;
    public string slotType;
    public string event_id;
    public string event_name;

    public string bundleId;
    public string bundleName;

    public double currancy_price;
    public double coin_price;

    public GameObject CaseBreakerCell;

    void Start ()
    {
        // Replaces any value set in the inspector with the Button on this object, or with null if
        // the object has none.
        PurchaseSpecificSlot = GetComponent<Button> ();
    }

    public void SetPrice (string _flatprice)
    {
        FlatPriceText.text = _flatprice;
    }

    public void TapOnPurchaseSlot ()
    {
        string tempPath = "Prefabs/CaseBreaker/CaseBreakerSlot";
        GameManager.getInstance ().soundManager.PlaySound (ESoundEffect.button_tap);
        // Creating the slot screen is queued for the main thread, and GetSlotType then sets up its
        // controller in place.
        UnityMainThreadDispatcher.Instance ().Enqueue (() => {
            GameObject TeamName = UIManager.Instance.CreateSubScreen (tempPath, 2, null, true);
            CaseBreakerSlotController CBSController = TeamName.GetComponent<CaseBreakerSlotController> ();
            CBSController = GetSlotType (CBSController);
        });

        Dictionary<string, object> param = new Dictionary<string, object> ();
        param.Add ("Type", "Choose");
        AnalyticsManager.FireAnalyticsEvent ("CaseBreaker", param);
        Destroy (this.gameObject);
    }

    public void TapOnRandomSlot ()
    {
        string path = "Prefabs/CaseBreaker/BuyAlertView";
        GameManager.getInstance ().soundManager.PlaySound (ESoundEffect.button_tap);
        GameObject go = (GameObject)Instantiate (Resources.Load (path));
        BuyAlertView view = go.GetComponent<BuyAlertView> ();


        view.event_id = event_id;
        view.event_name = event_name;

        // Only the exact string "TIER" gives a tier slot. Any other value, including CONFERENCE
        // and DIVISION, becomes non-tier here.
        if (slotType == "TIER") {
            view.type = BuyAlertView.slotType.tier;
        } else {
            view.type = BuyAlertView.slotType.nonTier;
        }

        view.caseBreakerCell = this.CaseBreakerCell;

        view.isRandomSlot = true;
        view.coinPrice = coin_price;
        view.currencyPrice = currancy_price;

        view.bundleId = bundleId;
        view.bundleName = bundleName;


        go.transform.SetParent (UIManager.Instance.UINatigationController.topCanvasTrans, false);
        go.transform.SetAsLastSibling ();

        // Registered so that the BuyAlertView's OnDisable and Success can clear it later.
        GameManager.getInstance ().cbAlertView = go;

        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("Type", "Random");
        AnalyticsManager.FireAnalyticsEvent("CaseBreaker", param);

        Destroy (this.gameObject);
    }

    public void DestroyMe ()
    {
        this.GetComponent<Animator> ().Play ("Close_Popup");
        Destroy (gameObject, 0.3f);
    }

    /// <summary>
    /// Turns on the matching panel and sets the controller's type, eventId and eventName. The match
    /// is case-sensitive, and unknown or null values fall to the Team panel: "DIVISION" shows
    /// DivisionSlot, while "tier" shows TeamSlot.
    /// </summary>
    private CaseBreakerSlotController GetSlotType (CaseBreakerSlotController caseBreakerSlotController)
    {
        switch (slotType) {
            case "CONFERENCE": {
                caseBreakerSlotController.ConferenceSlot.SetActive (true);
                caseBreakerSlotController.SlotType = CaseBreakerSlotController.slotType.Conference;
                caseBreakerSlotController.eventId = event_id;
                caseBreakerSlotController.eventName = event_name;
            }
            break;
            case "DIVISION": {
                caseBreakerSlotController.DivisionSlot.SetActive (true);
                caseBreakerSlotController.SlotType = CaseBreakerSlotController.slotType.Division;
                caseBreakerSlotController.eventId = event_id;
                caseBreakerSlotController.eventName = event_name;
            }
            break;
            case "TIER": {
                caseBreakerSlotController.TierSlot.SetActive (true);
                caseBreakerSlotController.SlotType = CaseBreakerSlotController.slotType.Tier;
                caseBreakerSlotController.eventId = event_id;
                caseBreakerSlotController.eventName = event_name;
            }
            break;
            default: {
                caseBreakerSlotController.TeamSlot.SetActive (true);
                caseBreakerSlotController.SlotType = CaseBreakerSlotController.slotType.Team;
                caseBreakerSlotController.eventId = event_id;
                caseBreakerSlotController.eventName = event_name;
            }
            break;
        }
        return caseBreakerSlotController;
    }
}

/*
 * Runs the spot-selection screen for a case-breaker event. On Start it copies the event id and
 * name from caseBreakerSlotController, then fetches tier or non-tier slots through the API
 * handler, depending on the controller's slot type, and reloads a TableView. The TableView pulls
 * its row count and per-row content through delegates that are bound in OnEnable and cleared in
 * OnDisable. Each row gets a price string and is loaded into the cell component that matches the
 * slot type. A shared info popup can be parked under any cell and returned here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlotView : EldalixBase
{
    [SerializeField]
    private TableView tableView;
    public CaseBreakerSlotController caseBreakerSlotController = default(CaseBreakerSlotController);
    public List<NonTierSlot> itemsOfNonTier;
    public List<TierSlot> itemsOfTier;
    public InAppPurchase inAppPurchase;
    public GameObject infoImage;

    public string event_id;
    public string event_name;
    private NonTierSlotResponce NonTierResponseModel;
    private TeamsZipModel _teamResponseModel;
    private GameManager gameManager;
    private TierSlotResponce tierResponce;
    private PurchaseType purchaseType;
    public GameObject nodata;
    private string user_name;
    public List<string> slotList = new List<string>();
    public List<string> slot_count = new List<string>();
    public DataHandler dataHandler;
    private string price;
    public double priceInCoins;
    public double priceInCurrancy;
    public List<string> logos = new List<string>();
    private int coins;
    /// <summary>
    /// Selects which list the table delegates read. It is set in SetData before the request is
    /// made, so it is correct by the time the response triggers Reload.
    /// </summary>
    private bool isTierType = false;

    public void OnEnable()
    {
        // The delegates are bound here and nulled in OnDisable, so a disabled view never receives
        // table callbacks.
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;

        AnalyticsManager.FireActivity("CaseBreakerSpotSelection");

        AnalyticsManager.FirePage("CaseBreakerSpotSelection");
    }

    /// <summary>
    /// Both branches queue their request on the main-thread dispatcher. In the response, `this !=
    /// null` uses Unity's destroyed-object check, so a view destroyed while waiting is not touched.
    /// On failure the lists keep their previous contents and only the spinner stops.
    /// </summary>
    public void SetData()
    {
        gameManager = GameManager.getInstance();
        gameManager.startLoadingSpinner(UIManager.Instance.UINatigationController.topCanvasTrans);
        event_name = caseBreakerSlotController.eventName;
        event_id = caseBreakerSlotController.eventId;

        UserDetailsResponseModel user = gameManager.dataHandler.GetLatestUserDetails();
        // If there are no user details, user_name keeps its previous value.
        if (user != null)
        {
            user_name = user.nick_name;
        }

        if (caseBreakerSlotController.SlotType == CaseBreakerSlotController.slotType.Tier)
        {
            isTierType = true;
            GameManager.getInstance().startLoadingSpinner(UIManager.Instance.UINatigationController.topCanvasTrans);
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {

                GameManager.getInstance().apiHandler.GetTierSlot(false, event_id, (sucess, model) =>
                {
                    if (this != null && sucess != false)
                    {
                        tierResponce = model;

                        // The slots are copied into a new list before Reload, which calls
                        // CellCountForTableView and then WillShowCellAtIndex for visible rows.
                        itemsOfTier = new List<TierSlot>(model.data.slots);
                        Reload();

                        gameManager.stopLoadingSpinner();
                    }
                    else
                    {
                        gameManager.stopLoadingSpinner();
                    }
                });

            });
        }
        else
        {
            isTierType = false;
            GameManager.getInstance().startLoadingSpinner(UIManager.Instance.UINatigationController.topCanvasTrans);
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {

                GameManager.getInstance().apiHandler.GetNonTierSlot(false, event_id, (sucess, model) =>
                {
                    if (this != null && sucess != false)
                    {
                        NonTierResponseModel = model;

                        itemsOfNonTier = new List<NonTierSlot>(model.data.slots);
                        Reload();

                        gameManager.stopLoadingSpinner();
                    }
                    else
                    {
                        gameManager.stopLoadingSpinner();
                    }
                });
            });
        }
    }

    void OnDisable()
    {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
    }

    protected override void Start()
    {
        base.Start();
        SetData();
    }

    public void Reload()
    {
        tableView.Reload();
    }

    #region TableView methods

    /// <summary>
    /// Returns the length of whichever list isTierType selects. It also shows the optional nodata
    /// placeholder when that list is empty and hides it otherwise.
    /// </summary>
    private int CellCountForTableView(TableView sender)
    {
        if (isTierType == true)
        {
            if (nodata != null)
            {
                if (itemsOfTier.Count == 0)
                {
                    nodata.SetActive(true);
                }
                else
                {
                    nodata.SetActive(false);
                }
            }

            return itemsOfTier.Count;
        }

        if (nodata != null)
        {
            if (itemsOfNonTier.Count == 0)
            {
                nodata.SetActive(true);
            }
            else
            {
                nodata.SetActive(false);
            }
        }

        return itemsOfNonTier.Count;
    }

    /// <summary>
    /// The price text comes from the in-app product found by the row's app_bundle_name, using the
    /// store price plus the coin price. Without a product, a dollar fallback is used. Example:
    /// currency_price 4.99 and coin_price 500 give " $4.99 / 500 " followed by the localized
    /// "Coins" text. priceInCoins and priceInCurrancy are overwritten per row, so they hold the
    /// most recently shown row's values.
    /// </summary>
    private void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        string key = null;

        if (isTierType == true && itemsOfTier != null)
        {
            priceInCoins = itemsOfTier[index].coin_price;
            priceInCurrancy = itemsOfTier[index].currency_price;
            key = itemsOfTier[index].app_bundle_name;
        }

        else if (itemsOfNonTier != null)
        {
            priceInCoins = itemsOfNonTier[index].coin_price;
            priceInCurrancy = itemsOfNonTier[index].currency_price;
            key = itemsOfNonTier[index].app_bundle_name;
        }


        InAppPurchaseModel model = InAppPurchase.Instance.GetProduct(key);

        if (model != null)
        {
            price = model.price + " / " + priceInCoins.ToString() + " " + LocalizationManager.Instance.GetText("Coins");
        }
        else
        {
            //Default Price
            price = " $" + priceInCurrancy.ToString() + " / " + priceInCoins.ToString() + " " + LocalizationManager.Instance.GetText("Coins");
        }
        // The cell component is chosen by the controller's slot type, not by isTierType. Division,
        // Tier and Team each have their own component; any other type with non-tier data uses
        // ConferenceCell. The cell prefab must carry the matching component.
        if (caseBreakerSlotController.SlotType == CaseBreakerSlotController.slotType.Division && itemsOfNonTier != null)
        {
            DivisionSlotCell divisionCell = cell.GetComponent<DivisionSlotCell>();
            divisionCell.teamPrice.text = price;
            divisionCell.Load(itemsOfNonTier[index], this, user_name, NonTierResponseModel.data.user_id);
        }
        else if (caseBreakerSlotController.SlotType == CaseBreakerSlotController.slotType.Tier && itemsOfTier != null)
        {
            TierCell tierCell = cell.GetComponent<TierCell>();
            tierCell.teamPrice.text = price;
            tierCell.Load(index, logos, itemsOfTier[index], this, tierResponce.data.user_id);
        }
        else if (caseBreakerSlotController.SlotType == CaseBreakerSlotController.slotType.Team && itemsOfNonTier != null)
        {
            TeamSlotCell teamCell = cell.GetComponent<TeamSlotCell>();
            teamCell.teamPrice.text = price;
            teamCell.Load(index, itemsOfNonTier[index], this, user_name, NonTierResponseModel.data.user_id);
        }
        else if (itemsOfNonTier != null)
        {
            ConferenceCell confCell = cell.GetComponent<ConferenceCell>();
            confCell.teamPrice.text = price;
            cell.GetComponent<ConferenceCell>().Load(index, itemsOfNonTier[index], this, user_name, NonTierResponseModel.data.user_id);
        }
    }

    #endregion

    /// <summary>
    /// Returns the shared popup to this view, centred and hidden, so it is ready for the next
    /// EnableInfo.
    /// </summary>
    public void DisableInfo()
    {
        infoImage.transform.SetParent(transform);
        infoImage.transform.localPosition = Vector3.zero;
        infoImage.SetActive(false);
    }

    /// <summary>
    /// Moves the single info popup under the given cell, centres it, and builds its text from two
    /// localized phrases around the reward.
    /// </summary>
    public void EnableInfo(Transform parent, string reward)
    {
        if (infoImage != null)
        {
            infoImage.transform.SetParent(parent);
            infoImage.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            infoImage.SetActive(true);
            infoImage.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("RealMoneyPurchasesGuaranteeYou") + " " + reward + " " + LocalizationManager.Instance.GetText("DontgetanyinsertCardsintheCasebreak");
        }
    }

    #region API Calls
    //API CALL IF ITEMS ARE PAGINATED
    private string OnGetURL(TableView sender)
    {
        return string.Empty;
    }

    private bool OnAPICall(TableView sender)
    {
        return false;
    }

    #endregion

    /// <summary>
    /// Destroys the object two levels above this view, taking the whole screen with it.
    /// </summary>
    public void DestroyMe()
    {
        Destroy(transform.parent.parent.gameObject);
    }
}

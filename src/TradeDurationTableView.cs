/*
 * Lets the user pick one of five fixed listing durations for a new trade and submit it. Start
 * builds one DurationCell per duration under cellsCentent, and each cell reports its selection
 * back through OnSelectCell. Initialize supplies the trade data, the friend and a callback that
 * OnSend relies on. OnSend posts a direct trade straight to the API; for any other trade type it
 * opens the TradeFeaturePopup view and hands it the same data. When a create succeeds, the
 * callback receives the chosen duration and all subviews are dismissed.
 */
using System;
using System.Collections.Generic;
using API;
using UnityEngine;
using UnityEngine.UI;

public class TradeDurationTableView : EldalixBase
{
    public ToggleGroup group;
    public GameObject durationCellCache;
    public RectTransform cellsCentent;
    public InputField tradeMessage;
    public Text placeHolderText;

    /// <summary>
    /// Filled in Start, where each entry's list index is also passed to its cell.
    /// </summary>
    List<int> durations;

    /// <summary>
    /// Set by Initialize; the callback is invoked with a duration both on a successful create and
    /// on cancel.
    /// </summary>
    public TradeResponse newTradeData;
    public BidUserDetails friend;
    public Action<int> onDurationAlertDestroy;

    /// <summary>
    /// Stays 0 until a direct trade create succeeds, so OnCancel reports 0 before that.
    /// </summary>
    int selectedDuration;
    /// <summary>
    /// Last cell reported through OnSelectCell; while null, OnSend only shows an alert.
    /// </summary>
    DurationCell selectedCell;

    protected override void Start()
    {
        durations = new List<int>();
        durations.Add(4);
        durations.Add(8);
        durations.Add(12);
        durations.Add(24);
        durations.Add(48);

        GameObject go = null;
        for (int i = 0; i < durations.Count; i++)
        {
            go = Instantiate(durationCellCache);
            // Passing false keeps the prefab's local layout instead of its world position.
            go.transform.SetParent(cellsCentent, false);
            // Every cell shares the same toggle group, so only one toggle can be on at a time.
            go.GetComponent<DurationCell>().Load(durations[i], i, group, OnSelectCell);
        }
    }

    public void Initialize(TradeResponse tradeData, BidUserDetails friend, Action<int> action)
    {
        this.newTradeData = tradeData;
        this.friend = friend;
        this.onDurationAlertDestroy = action;
        ConvertToVIP(GameManager.getInstance().vipManager.isUserVIPEnabled, false);
    }

    protected override void OnDestroy()
    {
        // With the callback cleared, a later OnCancel on this instance no longer invokes it.
        durations = null;
        onDurationAlertDestroy = null;
    }

    void OnSelectCell(DurationCell cell)
    {
        selectedCell = cell;
    }

    public void OnCancel(GameObject destroyObj)
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        if (onDurationAlertDestroy != null)
        {
            onDurationAlertDestroy(selectedDuration);
        }
        UIManager.Instance.BackToPreviousScreen();
    }

    public void OnSend(GameObject destroyObj)
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        if (selectedCell == null)
        {
            ShowAlert(LocalizationManager.Instance.GetText("Alert"), LocalizationManager.Instance.GetText("SelectListingDurationToProceed"));
            return;
        }

        BidUserDetails user = null;
        APIHandler apiHandler = GameManager.getInstance().apiHandler;

        // This switch only validates: a Direct trade without a friend stops here with an alert
        // before any request is built.
        switch (newTradeData.TradeType)
        {
            case ETradeType.Direct:
                if (friend != null)
                {
                    user = friend;
                }
                else
                {
                    ShowAlert(LocalizationManager.Instance.GetText("Alert"), LocalizationManager.Instance.GetText("SelectFriendForDirectTrade"));
                    return;
                }
                break;
            case ETradeType.Open:
                break;
        }

        // Other trade types are not sent from here; the feature popup builds and sends their
        // request itself.
        if (newTradeData.TradeType == ETradeType.Direct)
        {
            DirectTradeCreateModel createTrade = new DirectTradeCreateModel();
            if (user != null)
            {
                createTrade.friend_id = user.user_info.user_id;
            }
            // The cell's Duration value is sent as is, e.g. 24 for the fourth cell.
            createTrade.expiry_time = selectedCell.Duration;
            createTrade.trade_message = tradeMessage.text;
            createTrade.offered_cards = newTradeData.offered_cards.GetCardIds();
            if (newTradeData.TradeType == ETradeType.Direct)
            {
                createTrade.preferred_cards = newTradeData.preferred_cards.GetCardMetaIds();
            }
            else
            {
                createTrade.preferred_cards = newTradeData.preferred_cards.GetCardIds();
                for (int i = 0; i < newTradeData.preferred_cards.Count; i++)
                {
                    if (string.IsNullOrEmpty(newTradeData.preferred_cards[i].c_id))
                    {
                        createTrade.preferred_cards[i] = newTradeData.preferred_cards[i].cmId;
                    }
                }
            }

            createTrade.user_level = 1;

            // The spinner is stopped in the API callback whether or not the create succeeded.
            GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);

            apiHandler.CreateTrade(createTrade, true, (bool status, TradeResponse resp) =>
            {
                // Enqueue runs this body on Unity's main thread, where the spinner and UI calls
                // are made.
                UnityMainThreadDispatcher.Instance().Enqueue(delegate
                {
                    GameManager.getInstance().stopLoadingSpinner();

                    // On failure only the spinner stops and this view stays open, so the user can
                    // send again.
                    if (status)
                    {
                        AnalyticsManager.FireActivity("tradeInitiate");
                        selectedDuration = selectedCell.Duration;
                        if(onDurationAlertDestroy != null)
                        {
                            onDurationAlertDestroy(selectedDuration);
                        }
                        Dictionary<string, System.Object> values = new Dictionary<string, System.Object>();
                        values.Add("TradeId", resp.TradeId);
                        values.Add("TradeDuration", selectedDuration);
                        values.Add("TradingType", resp.TradeType.ToString());
                        values.Add("isNewTrade", true);
                        values.Add("isFeatured", resp.is_featured);
                        values.Add("message", resp.IsTradeMsgAvailble());
                        AnalyticsManager.FireAnalyticsEvent("InitiateTradeStep2", values);
                        UIManager.Instance.DismissAllSubviews(newTradeData);
                    }
                });

            });
        }
        else
        {
            // The popup receives the duration and message text read at this moment, so later edits
            // in this view do not reach it.
            GameObject alert = GameManager.getInstance().CreateSubView("Prefabs/Views/TradeFeaturePopup", 0, null, false);
            alert.GetComponent<TradeFeatureView>().Initialize(newTradeData, friend, selectedCell.Duration, tradeMessage.text, onDurationAlertDestroy);
        }
    }


    /// <summary>
    /// Shows a neutral alert with a single localized, upper-cased "Ok" button and no button
    /// handler.
    /// </summary>
    private void ShowAlert(string title,string decription)
    {
        UIManager.Instance.alertViewController.CreateAlert(
            title, decription
            , AlertType.Neutral
            , new List<string>{LocalizationManager.Instance.GetText("Ok").ToUpper()}
            , null);
    }

    /// <summary>
    /// Only hides the placeholder while the input has focus; nothing here turns it back on.
    /// </summary>
    public void DisablePlaceHolderText()
    {
        if (tradeMessage.isFocused)
            placeHolderText.enabled = false;
    }
}

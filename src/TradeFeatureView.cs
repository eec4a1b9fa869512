/*
 * Offers to pay coins to feature a new trade and then creates the trade. Initialize stores the
 * data passed on from the duration view, compares the user's latest coin balance with the trade
 * cost, shows the cost and enables or disables the feature button. TradeCreateAction relies on
 * that stored data: it builds the create request, flags it as featured or not, and sends it. On
 * success it invokes the callback with the duration, logs analytics and dismisses all subviews.
 */
using System;
using API;
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

public class TradeFeatureView : EldalixBase
{
	public Text featureTradeCost;
	public Button featureButton;
	public Text featureButtonText;

	private TradeResponse newTradeData;
	private BidUserDetails friend;
	private int duration;
    private string tradeMessage;
    private Action<int> onDurationAlertDestroy;
	/// <summary>
	/// Read in Initialize and subtracted from the local coin score when a featured trade is
	/// created.
	/// </summary>
	private int tradeCost;
	private UserDetailsResponseModel userDetails;

	public void Initialize(TradeResponse tradeData, BidUserDetails friend, int tradeDuration, string tradeMessage, Action<int> action)
	{
		this.newTradeData = tradeData;
		this.friend = friend;
        this.tradeMessage = tradeMessage;
		this.duration = tradeDuration;
        this.onDurationAlertDestroy = action;
        
        tradeCost = GameManager.getInstance ().TradeCost;
        // For a cost of 50 this gives "50 COINS" before any color markup.
        string cost = tradeCost.ToString () + " " + LocalizationManager.Instance.GetText ("Coins").ToUpper ();
		userDetails = GameManager.getInstance().dataHandler.GetLatestUserDetails();
        // An equal balance counts as enough: with 50 coins and a cost of 50 the button stays
        // enabled.
        if(userDetails.score.coins < tradeCost) {
            cost = "<color=red>" + cost + "</color>";
            featureButton.interactable = false;
            featureButtonText.color = UnityEngine.Color.gray;
        }
        else {
            featureButton.interactable = true;
        }
		featureTradeCost.text = cost;
		// As the prefab wires it: the feature button creates the trade featured.
		featureButton.onClick.AddListener(() => TradeCreateAction(true));
	}
		
	protected override void OnDestroy()
	{
        onDurationAlertDestroy = null;
	}

	/// <summary>
	/// With isFeatured false no coins are deducted and the request carries is_featured false.
	/// </summary>
	public void TradeCreateAction(bool isFeatured)
	{
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
		BidUserDetails user = null;

		if (isFeatured) {
			// The negative cost lowers the locally held coin score before the request is sent.
			GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Coins,-tradeCost, false);
		}

		APIHandler apiHandler = GameManager.getInstance().apiHandler;

		switch(newTradeData.TradeType)
		{
		case ETradeType.Direct:
			if(friend != null)
			{
				user = friend;
			}
			else
			{
                ShowAlert(LocalizationManager.Instance.GetText ("Alert"),LocalizationManager.Instance.GetText ("SelectFriendForDirectTrade"));
				return;
			}
			break;
		case ETradeType.Open:
			break;
		}
		DirectTradeCreateModel createTrade = new DirectTradeCreateModel();
		if(user != null)
			createTrade.friend_id = user.user_info.user_id;
		createTrade.expiry_time = duration;
		createTrade.is_featured = isFeatured;
		createTrade.trade_message = tradeMessage;
		createTrade.offered_cards = newTradeData.offered_cards.GetCardIds();
		// For other types, any preferred card with an empty c_id is sent as its cmId at the same
		// index, e.g. slot 1 gets the second card's cmId when its c_id is empty.
		if (newTradeData.TradeType == ETradeType.Direct)
		{
			createTrade.preferred_cards = newTradeData.preferred_cards.GetCardMetaIds();
		}
		else
		{
			createTrade.preferred_cards = newTradeData.preferred_cards.GetCardIds();
			for (int i = 0; i < newTradeData.preferred_cards.Count; i++)
			{
				if(string.IsNullOrEmpty(newTradeData.preferred_cards[i].c_id))
				{
					createTrade.preferred_cards[i] = newTradeData.preferred_cards[i].cmId;
				}
			}
		}
		createTrade.user_level = 1;

        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);

		apiHandler.CreateTrade(createTrade, true, (bool status, TradeResponse resp) => {
			// Enqueue runs this body on Unity's main thread, where the spinner and UI calls are
			// made.
			UnityMainThreadDispatcher.Instance().Enqueue(delegate
			                                             {
				GameManager.getInstance().stopLoadingSpinner();
				if(status)
				{
                    AnalyticsManager.FireActivity("tradeInitiate");
                    if(onDurationAlertDestroy != null)
                    {
                        onDurationAlertDestroy(duration);
                    }
                    Dictionary<string, System.Object> values = new Dictionary<string, System.Object>();
                    values.Add("TradeId", resp.TradeId);
                    values.Add("TradeDuration", duration);
                    values.Add("TradingType", resp.TradeType.ToString());
                    values.Add("isNewTrade", true);
                    values.Add("isFeatured", isFeatured);
                    values.Add("message", resp.IsTradeMsgAvailble());
					// The cost is read again from GameManager here and logged even when the trade
					// is not featured.
					values.Add ("coins", GameManager.getInstance ().TradeCost);
                    AnalyticsManager.FireAnalyticsEvent("InitiateTradeStep2", values);
					UIManager.Instance.DismissAllSubviews(newTradeData);
				}
			});
			
		});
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
            , new List<string>{LocalizationManager.Instance.GetText ("Ok").ToUpper()}
            , null);
	}
}

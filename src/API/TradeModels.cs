// The game's trade data: the bodies that create a trade or a bid, and the replies of the create-trade, latest-inserts and needed-cards calls.
using System;
using System.Collections.Generic;

/// <summary>
/// Body of an open trade: the trade fields under "attributes". Only the open-trade fields are
/// copied, so no friend_id is sent.
/// </summary>
[Serializable]
public class OpenTradeCreateAttributesBody
{
	public OpenTradeCreateModel attributes;

	public OpenTradeCreateAttributesBody(DirectTradeCreateModel model)
	{
		attributes = new OpenTradeCreateModel();
		attributes.user_level = model.user_level;
		attributes.offered_cards = model.offered_cards;
		attributes.preferred_cards = model.preferred_cards;
		attributes.expiry_time = model.expiry_time;
		attributes.is_featured = model.is_featured;
		attributes.trade_message = model.trade_message;
	}
}

/// <summary>
/// Body of a direct trade: the trade fields and the friend's id under "attributes".
/// </summary>
[Serializable]
public class DirectTradeCreateAttributesBody
{
	public DirectTradeCreateModel attributes;

	public DirectTradeCreateAttributesBody(DirectTradeCreateModel model)
	{
		attributes = model;
	}
}

/// <summary>
/// Body of a bid: the ids of the cards proposed for the trade.
/// </summary>
[Serializable]
public class CreateBidBody
{
	public List<string> proposed_cards;

	public CreateBidBody(List<string> proposed_cards)
	{
		this.proposed_cards = proposed_cards;
	}
}

/// <summary>
/// Reply of the create-trade call: the trade as the server stored it.
/// </summary>
[Serializable]
public class TradeCreateResponseModel : BaseResponse
{
	public TradeResponse data;
}

/// <summary>
/// Reply of the latest-inserts call.
/// </summary>
[Serializable]
public class HomeInsertCardResponce : BaseResponse
{
	public List<HomeInsertCardModel> data;
}

/// <summary>
/// Reply of the needed-cards call: one page of cards that match the filter.
/// </summary>
[Serializable]
public class FilterTradeCardResponse : BaseResponse
{
	public List<Card> data;
}

/*
 * Serializable shapes for a trade: OnboardTradeResponse wraps one TradeResponseData, which lists
 * the preferred and offered Card objects and the Bid entries placed on it, each bid proposing card
 * ids as strings.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Bid {
    public string _id;
    public string trade_id;
    public string user_id;
    public string created_date;
    public int __v;
    public string status;
    public List<string> proposed_cards;
}

[Serializable]
public class TradeResponseData
{
	public string _id;
	public string user_id;
	public string type;
	public string friend_id;
	public int expires_in;
	public string created_at;
	public string updated_at;
	public string expires_at;
	public int user_level;
	public int __v;
	public List<string> bid_user_ids;
	public bool is_modified;
	public string status;
	public List<Card> preferred_cards;
	public List<Card> offered_cards;
	public List<Bid> bids;
}

[Serializable]
public class OnboardTradeResponse
{
	public int status;
	public string message;
	/// <summary>
	/// timestamp is a string here, unlike the numeric timestamps of the other envelopes.
	/// </summary>
	public string timestamp;
	public TradeResponseData data;
}

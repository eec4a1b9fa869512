/*
 * Serializable request and response shapes for trades: list and detail responses wrap
 * TradeResponse in data, and the create models carry cards as string lists.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TradeDetailsModel : TradeResponse
{

}

[Serializable]
public class TradesListResponseModel : BaseResponse
{
	public List<TradeResponse> data;
}

/// <summary>
/// A direct trade request is an open trade request plus the target friend's id.
/// </summary>
[Serializable]
public class DirectTradeCreateModel : OpenTradeCreateModel
{
	public string friend_id;
}

[Serializable]
public class OpenTradeCreateModel
{
	public int user_level;
    public List<string> offered_cards;
    public List<string> preferred_cards;
    public int expiry_time;
	public bool is_featured;
    public string trade_message;
}

[Serializable]
public class TradeDetailsResponseModel : BaseResponse
{
	public TradeResponse data;
}

/*
 * Data models for trade listings and bids as parsed from JSON, with helpers that turn the raw
 * status and type strings into enum values. A trade's remaining time is expires_at minus the
 * server timestamp it carries, and its state combines status with that time, so a pending or
 * waiting trade reads as closed once time runs out.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BidUserDetails : BaseUserDetails
{
	public string _id;
	public string trade_id;
	public string created_date;
	public int cards_count;
	public string status;
	public Score scores;

	public BaseUserDetails user_info;
	
	public List<Card> preferedCards;
	public List<Card> proposed_cards;

	public BidUserDetails()
	{
		preferedCards = new List<Card>();
		proposed_cards = new List<Card>();
        scores = new Score();
	}

	/// <summary>
	/// Builds a bid from a user id, nick name and optional picture; only the nested user_info is
	/// filled, not the inherited user fields.
	/// </summary>
	public BidUserDetails(string username, string name, string image_name = null)
	{
		user_info = new BaseUserDetails();
		user_info.user_id = username;
		user_info.nick_name = name;
		user_info.profile_picture = image_name;
		preferedCards = new List<Card>();
		proposed_cards = new List<Card>();
	}

	public string BidId
	{
		get 
		{
			return _id;
		}
	}

	/// <summary>
	/// Maps status to a state using a remaining time supplied by the caller. "pending" and
	/// "waiting" become Closed at zero or less, so "waiting" with 0 gives Closed and with 30 gives
	/// waiting; unknown statuses fall back to pending.
	/// </summary>
	public ETradeState TradeState (int remainingTime)
	{
		ETradeState tradeState = ETradeState.pending;
		switch (status)
		{
		case "pending":
			if (remainingTime <= 0) {
				return ETradeState.Closed;
			}
			return ETradeState.pending;

		case "waiting":
			return remainingTime > 0 ? ETradeState.waiting : ETradeState.Closed;

		case "successful":
			return ETradeState.successful;

		case "rejected":
			return ETradeState.Rejected;

		case "closed":
			return ETradeState.Closed;

		default:
			break;
		}
		return tradeState;
	}

}

[Serializable]
public class TradeUserDetails : BaseUserDetails
{
	public int cards_count;
	public Score scores;

	public TradeUserDetails()
	{
	}
}

[Serializable]
public class TradeResponse
{
	public string _id;
	public string type;
	public int expires_in;
	public int created_at;
	public int updated_at;
	public int expires_at;
	public string status;
	public int offered_cards_count;
    public TradeUserDetails user_info;
	public string image_url;
	public string thumb_image_url;
	public int bids_count;
    public bool placed_bid;
	public List<Card> offered_cards;
	public List<Card> preferred_cards;
	public List<BidUserDetails> bids;
	public BidUserDetails friend_details;
	public string accepted_bid_user_id;
    public bool is_modified;
    public bool is_featured;
    public string trade_message;

    public int timestamp;

	public int card_status;//For my TGs

	public TradeResponse()
	{
		user_info = new TradeUserDetails();
	}

	/// <summary>
	/// The gap between expiry and the timestamp in the response; expires_at 1000 and timestamp 940
	/// give 60, and a past expiry gives a negative value.
	/// </summary>
	public int RemainingTime
	{
		get
		{
			return expires_at - timestamp;
		}
	}

    public bool IsMyTrade(string user_id)
    {
        return TradeUser != null && String.Equals(TradeUser.user_id, user_id);
    }

    public bool IsTradeMsgAvailble()
    {
        if (String.IsNullOrEmpty(trade_message))
        {
            return false;
        }
        return true;
    }

    public bool IsFeatured()
    {
        if (is_featured)
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// For a direct trade with bids, only the first bid is checked and it must also hold preferred
	/// cards; otherwise any bid from the user counts.
	/// </summary>
	public bool IsMyBidAvailable(string user_id)
	{
		if (TradeType == ETradeType.Direct && bids.Count > 0)
		{
			return string.Equals(bids[0].user_info.user_id, user_id) && bids[0].preferedCards.Count > 0;
		}
		BidUserDetails bid = bids.Find((BidUserDetails obj) => {
			return string.Equals (obj.user_info.user_id, user_id);
		});

		return !(bid == null);
	}

	public bool IsMinOneBidAvailable()
	{
		if (bids != null && bids.Count > 0 && bids[0].preferedCards.Count > 0)
		{
			return true;
		}
		return false;
	}

	public BidUserDetails MyBidDetails(string userName)
	{
		if (bids == null)
			return null;

		BidUserDetails bid = bids.Find((BidUserDetails obj) => {
			return string.Equals (obj.user_info.user_id, userName);
		});

		return bid;
	}

	public List<Card> ProposedCards
	{
		get 
		{
			return offered_cards;
		}
	}

	public List<Card> PreferredCards
	{
		get
		{
			return preferred_cards;
		}
	}

	public TradeUserDetails TradeUser
	{
		get
		{
			return user_info;
		}
	}

	public List<BidUserDetails> Bids
	{
		get
		{
			return bids;
		}
	}

	public float TimeLeft
	{
		get
		{
			return (float)(expires_at - timestamp);
		}
	}

	public string TradeId
	{
		get
		{
			return _id;
		}
	}

	/// <summary>
	/// Unlike the bid version, "rejected" becomes Closed when a bid was accepted, and "expired" is
	/// also Closed; unknown statuses fall back to pending.
	/// </summary>
	public ETradeState TradeState
	{
		get {
			ETradeState tradeState = ETradeState.pending;
			switch (status)
			{
			case "pending":
				if (RemainingTime <= 0) {
				return ETradeState.Closed;
				}
				return ETradeState.pending;

			case "waiting":
				return RemainingTime > 0 ? ETradeState.waiting : ETradeState.Closed;

			case "successful":
				return ETradeState.successful;
			
			case "rejected":
				return string.IsNullOrEmpty(accepted_bid_user_id) ? ETradeState.Rejected : ETradeState.Closed;

			case "closed":
				return ETradeState.Closed;
            case "expired":
                return ETradeState.Closed;

            default:
				break;
			}

			return tradeState;
		}
	}

	public void SetTradeState(string statusType = "rejected")
	{
		status = statusType;
	}

	/// <summary>
	/// Any type string other than "direct" reads as Open; the setter writes the matching lowercase
	/// string.
	/// </summary>
	public ETradeType TradeType
	{
		get
		{
			switch(type)
			{
			case "direct":
				return ETradeType.Direct;
			case "open":
				return ETradeType.Open;
			}
			return ETradeType.Open;
		}

		set{
			switch(value)
			{
			case ETradeType.Open:
				type = "open";
				break;
			case ETradeType.Direct:
				type = "direct";
				break;
			}
		}
	}

	/// <summary>
	/// Seconds from the Unix epoch; ConvertTimeToUtc treats Local and Unspecified values as local
	/// time, and a UTC value one minute past the epoch gives 60.
	/// </summary>
	public static double DateTimeToUnixTimestamp(DateTime dateTime)
	{
		return (TimeZoneInfo.ConvertTimeToUtc(dateTime) - new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds;
	}
}

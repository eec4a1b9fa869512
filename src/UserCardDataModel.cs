/*
 * Serializable shapes for collections, teams and cards, centred on Card. Card exposes read-only
 * values derived from its raw fields: an id that falls back from _id to c_id and is cached, an
 * image that falls back to the thumbnail, a display name and a short position code. It also keeps
 * a sameCards list: SetSameCardInfo fills it from other cards, and GetSameCards later returns
 * card_count entries, so the list must first hold at least that many. CardsListExtensions pull
 * c_id or cmId values out of card lists.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// GetSubSubCollectionResponse
/// </summary>
[Serializable]
public class SubSubCollectionData {
    public List<SubCollection> collections;
    public List<CollectionGroup> groups;
}
[Serializable]
public class SubSubCollectionResponse {
    public int status;
    public string message;
    public SubSubCollectionData data;
}

[Serializable]
public class CollectionTeam {
    public int tmId;
    public string tmNm;
    public string collId;
    public string grpId;
    public int cnt;
    public int u_tm_c;
    public string rwd_typ;
    public string rwd_val;
    public string aImg;
}

/// <summary>
/// GetTeams
/// </summary>
[Serializable]
public class CollectionTeamData {
    public string _id;
    public string coll_id;
    public List<CollectionTeam> teams;
}
[Serializable]
public class TeamResponse {
    public int status;
    public string message;
    public CollectionTeamData data;
}

/// <summary>
/// GetUserCards
/// </summary>
[Serializable]
public class Card {
    public string id;
    public string _id;
    public string c_id;
    public string img;
    public string thmb_img;
    public string grpId;
    public string colId;
    public string grpNm;
    public string lmt;
    public int plyrId;
    public string cmId;
    public string plyrPos;
    public string nm;
    public string card_desc;
    public int mulplr;
    public int tmId;
    public int speed;
    public int skl;
    public int pow;
    public int hnds;
    public int strn;
    public int sNo;
    public int powRank;
    public string tmNm;
    public int card_count;
    public bool haveIt;
    public bool wishIt;
    public long added_on;
    public bool locked;
    public string cDt;
    public bool bookmarked;
    public bool lock_status;
    public string lock_undr;
    public int typ;
    public string player_first_name;
    public string player_last_name;
    public string u_id;
    public long exp_at;
    public long reduced_time;
    public long exp_origin;

    /// <summary>
    /// Cache for CardId; once set, later changes to _id or c_id no longer affect CardId.
    /// </summary>
    private string cardId;
    /// <summary>
    /// Initialized inline, so a newly constructed Card starts with an empty list.
    /// </summary>
    public List<SameCardInfo> sameCards = new List<SameCardInfo>();
    public bool isCardSelected;
    public bool isFullEnergy;

    /// <summary>
    /// Returns the cache if set; otherwise it takes the first non-empty of _id then c_id and caches
    /// it. With _id empty and c_id "X", it caches and returns "X". If both are empty, nothing is
    /// cached, the null or empty cache is returned, and the next read tries again.
    /// </summary>
    public string CardId {
        get {
            if (string.IsNullOrEmpty(cardId)) {
                if (!string.IsNullOrEmpty(_id)) {
                    cardId = _id;
                    return cardId;
                }

                if (!string.IsNullOrEmpty(c_id)) {
                    cardId = c_id;
                    return cardId;
                }
            }

            return cardId;
        }
    }

    /// <summary>
    /// Full Card URL will be Here.
    /// </summary>
    public string ImageURL {
        // img when it has text, else thmb_img, which may itself be null or empty.
        get {
            if (string.IsNullOrEmpty(img)) {
                return thmb_img;
            }
            return img;
        }
    }

    public string Card_Full_Name {
        get {
            // Both names must be non-empty to be joined with a space; a first name "Ann" with an
            // empty last name falls back to nm.
            if (!string.IsNullOrEmpty(player_first_name) && !string.IsNullOrEmpty(player_last_name)) {
                return player_first_name + " " + player_last_name;
            }
            else {
                return nm;
            } 
        }
    }

    public string PlayerPosition {
        get {
            // The match is case-sensitive on lowercase names; "Forward" or any other value gives
            // an empty string.
            switch (plyrPos) {
                case "goalkeeper":
                    return "GK";
                case "forward":
                    return "FW";
                case "midfielder":
                    return "MF";
                case "defender":
                    return "DF";
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// The four codes PlayerPosition can return besides empty, in GK, FW, DF, MF order, as a new
    /// list on each call.
    /// </summary>
    public static List<string> GetAllPlayerPositions() {
        List<string> playerPositions = new List<string>();
        playerPositions.Add("GK");
        playerPositions.Add("FW");
        playerPositions.Add("DF");
        playerPositions.Add("MF");

        return playerPositions;
    }

    /// <summary>
    /// Rebuilds sameCards from scratch, with one new SameCardInfo per input card copying a fixed
    /// set of fields. Fields outside that set, such as id, grpId, colId, card_desc, typ, u_id,
    /// locked, added_on and exp_origin, keep their defaults. A null list throws at cards.Count, and
    /// an empty one leaves sameCards empty.
    /// </summary>
    public void SetSameCardInfo(List<Card> cards) {
        sameCards.Clear();
        for (int i = 0; i < cards.Count; i++) {
            SameCardInfo info = new SameCardInfo();
            info.c_id = cards[i].c_id;
            info.player_first_name = cards[i].player_first_name;
            info.player_last_name = cards[i].player_last_name;
            info.nm = cards[i].nm;
            info.tmId = cards[i].tmId;
            info.tmNm = cards[i].tmNm;
            info.plyrPos = cards[i].plyrPos;
            info.cmId = cards[i].cmId;
            info.img = cards[i].img;
            info.thmb_img = cards[i].thmb_img;
            info.plyrId = cards[i].plyrId;
            info.mulplr = cards[i].mulplr;
            info.speed = cards[i].speed;
            info.skl = cards[i].skl;
            info.pow = cards[i].pow;
            info.hnds = cards[i].hnds;
            info.strn = cards[i].strn;
            info.powRank = cards[i].powRank;
            info.haveIt = cards[i].haveIt;
            info.wishIt = cards[i].wishIt;
            info.bookmarked = cards[i].bookmarked;
            info.lock_status = cards[i].lock_status;
            info.lock_undr = cards[i].lock_undr;
            info.sNo = cards[i].sNo;
            info.lmt = cards[i].lmt;
            info.cDt = cards[i].cDt;
            info.tmNm = cards[i].tmNm;
            info.nm = cards[i].nm;
            info.card_count = cards[i].card_count;
            info.exp_at = cards[i].exp_at;
            info.reduced_time = cards[i].reduced_time;
            info._id = cards[i]._id;
            info.tmId = cards[i].tmId;
            info.plyrPos = cards[i].plyrPos;

            sameCards.Add(info);
        }
    }

    public Card GetSameCard(SameCardInfo info) {
        // SameCardInfo derives from Card, so this is the same object, not a copy: writing
        // card_count changes the entry stored in sameCards, and the caller gets that shared
        // instance.
        Card card = info;
        card.card_count = card_count;
        return card;
    }

    public List<Card> GetSameCards() {
        List<Card> cards = new List<Card>();
        // Loops card_count times, not sameCards.Count. With card_count 3 and two stored entries,
        // sameCards[2] throws ArgumentOutOfRangeException; with card_count 1, only the first entry
        // is returned.
        for (int i = 0; i < card_count; i++) {
            cards.Add(GetSameCard(sameCards[i]));
        }

        return cards;
    }
}

[Serializable]
public class SameCardInfo : Card {

}

[Serializable]
public class CardsList {
    public List<Card> cards;

    public CardsList(List<Card> cards) {
        this.cards = cards;
    }
}

[Serializable]
public class CardData {
    public int group_count;
    public List<Card> cards;
}
[Serializable]
public class CardResponse {
    public int status;
    public string message;
    public CardData data;
}

[Serializable]
public class UserCardResponse : BaseResponse {
    public List<Card> data;
}

public static class CardsListExtensions {

    /// <summary>
    /// Maps each card's c_id, not CardId, in list order; a null list gives null, an empty list
    /// gives an empty list, and a null element throws.
    /// </summary>
    public static List<string> GetCardIds(this List<Card> cards) {
        if (cards == null) {
            return null;
        }

        List<string> cardIds = new List<string>();
        int tempCount = cards.Count;
        for (int i = 0; i < tempCount; i++) {
            cardIds.Add(cards[i].c_id);
        }
        return cardIds;
    }

    /// <summary>
    /// Same shape as GetCardIds but reads cmId.
    /// </summary>
    public static List<string> GetCardMetaIds(this List<Card> cards) {
        if (cards == null) {
            return null;
        }

        List<string> cardIds = new List<string>();

        int tempCount = cards.Count;
        for (int i = 0; i < tempCount; i++) {
            cardIds.Add(cards[i].cmId);
        }

        return cardIds;
    }
}

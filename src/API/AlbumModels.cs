// The game's album data: albums, collections, collection groups and sub-collections, the card filter body and the bookmark/wishlist reply.
using System;
using System.Collections.Generic;

[Serializable]
public class Album
{
    public string _id;
    public string nm;
}

/// <summary>
/// A collection of an album, with the user's card count against the collection's total.
/// </summary>
[Serializable]
public class Collection
{
    public string coll_id;
    public string nm;
    public string albm_nm;
    public string a_img;
    public int ord_of_listing;
    public int coll_cnt;
    public int coll_tot_cnt;
}

/// <summary>
/// A group (set) of a collection, with the user's card count against the group's total.
/// </summary>
[Serializable]
public class CollectionGroup
{
    public string _id;
    public string coll_id;
    public string nm;
    public int cards_cnt;
    public int user_group_count;
    public int user_group_total_count;
}

[Serializable]
public class SubCollection
{
}

/// <summary>
/// The filter and sort of a card or trade list, sent as the body of the list request.
/// </summary>
[Serializable]
public class FilterBody
{
    public FilterAttributes attributes = new FilterAttributes();
}

[Serializable]
public class FilterAttributes
{
    public string keyword;
    public string collections;
    public List<string> groups = new List<string>();
    public List<string> teams = new List<string>();
    public List<string> positions = new List<string>();
    public List<string> lock_type = new List<string>();
    public int level;
    public int sortBy;
    public int sortOrder;
    public bool is_featured;
    /// <summary>True when the filter names no lock type.</summary>
    public bool is_L_N;
    public TradeCell.ETradeSubTabType filter_card_type;
    public string src_typ;
}

namespace API
{
    /// <summary>
    /// The plain status reply of the bookmark and wishlist calls.
    /// </summary>
    [Serializable]
    public class GeneralResponse : BaseResponse
    {
    }

    [Serializable]
    public class AlbumResponse
    {
        public int status;
        public string message;
        public List<Album> data;
    }

    [Serializable]
    public class CollectionResponse
    {
        public int status;
        public string message;
        public List<Collection> data;
    }
}

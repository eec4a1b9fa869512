// The game's store data: packs, boxes, coin bundles, brands and VIP items, and the replies of the store and purchase calls.
using System;
using System.Collections.Generic;

/// <summary>
/// A pack as the store, the inventory, Pack Wars and the covers store list it. The same shape
/// serves pack metadata (pmId) and a user's own pack (pId, c_dt).
/// </summary>
[Serializable]
public class PackDetail
{
    public string _id;
    public string pId;
    public string pmId;
    public string pack_real_id;
    public string brnd_id;
    public string nm;
    public string desc;
    public string l_desc;
    public string typ;
    public string a_shp_img;
    public string a_bnr_img;
    public string a_btm_img;
    public string a_tp_img;
    public string app_bndl_id;
    /// <summary>1 for a price in coins; any other value is an in-app purchase priced in dollars.</summary>
    public int price_typ;
    /// <summary>Card hunter packs carry their price type here; StorePackScrollView copies it to price_typ.</summary>
    public int price_type;
    public float price;
    public int disc_pct;
    public int on_offer;
    public bool one_time_per_user;
    public int no_of_cards;
    public int cnt;
    public int sold_cnt;
    public int used_cnt;
    /// <summary>VIP hours that come with the pack.</summary>
    public int duration;
    public int bonus_percentage;
    public int b_cvrs;
    public int i_cvrs;
    public string c_dt;
    public bool isHighlight;
    public bool isFlipped;

    /// <summary>
    /// The kind of cover a covers-store item holds, read from its name: an insert cover is a hard
    /// cover, a base cover a sleeve.
    /// </summary>
    public CoverType GetCoverType(string name)
    {
        string lower = string.IsNullOrEmpty(name) ? string.Empty : name.ToLowerInvariant();
        if (lower.Contains("insert") || lower.Contains("hard"))
            return CoverType.insertCover;
        if (lower.Contains("base") || lower.Contains("sleeve"))
            return CoverType.baseCove;
        return CoverType.none;
    }
}

[Serializable]
public class BoxData
{
    public string _id;
    public string nm;
    public string desc;
    public string a_s1_img;
    public string a_s2_img;
    public string clr;
    public string app_bndle_id;
    public int price_typ;
    public float price;
    public int disc_pct;
    public int on_offer;
    public int one_time_per_user;
    /// <summary>Packs in the box, as text.</summary>
    public string tot_packs;
    public int cnt;
    public int sold_cnt;
    public int used_cnt;
    public int duration;
    public int bonus_percentage;
    public bool isHighlight;
}

[Serializable]
public class CoinsBundle
{
    public string _id;
    public string nm;
    public string a_img;
    public string app_bndle_id;
    public float price;
    public int no_of_coins;
    public int disc_pct;
    public int on_offer;
    public int one_time_per_user;
    public long duration;
    public int bonus_percent;
    public bool isHighlight;
}

[Serializable]
public class BrandDetail
{
    public string _id;
    public string nm;
    public int ord;
    public bool isHighlight;
}

/// <summary>
/// All brands, and the ids of those that sell packs, boxes and VIP packs and boxes.
/// </summary>
[Serializable]
public class BrandData
{
    public List<BrandDetail> brands;
    public List<string> pack_brand_ids;
    public List<string> box_brand_ids;
    public List<string> vip_pack_brand_ids;
    public List<string> vip_box_brand_ids;
}

/// <summary>
/// A VIP store item, built by BrandItem from a VIP box or pack.
/// </summary>
[Serializable]
public class VIPData
{
    public string _id;
    public StoreItemType type;
    public string nm;
    public string desc;
    public string l_desc;
    public string frame_image_url;
    public string box_image_url;
    public string image_url;
    public string color;
    public string app_bundle_identifier;
    public int price_typ;
    public float price;
    public int disc_pct;
    public int on_offer;
    public int one_time_per_user;
    public int cnt;
    public int total_count;
    public int sold_cnt;
    public int used_cnt;
    public bool isHighlight;
}

/// <summary>
/// An in-app product as the store's bundle list sends it: the billing product's fields.
/// </summary>
[Serializable]
public class IAPBundle : InAppPurchaseModel
{
}

[Serializable]
public class PurchaseUserInfo
{
    public int start_at;
    public int exp_at;
}

[Serializable]
public class PackPurchaseData
{
    public List<Card> cards;
    public PackDetail pack_info;
    public List<string> pack_ids;
    public PurchaseUserInfo user_info;
    public AchievementClaimedData achievement;
}

/// <summary>
/// The pack counts the server sends back when a pack purchase is refused.
/// </summary>
[Serializable]
public class PackPurchaseError
{
    public int pack_count;
    public int pack_sold_count;
    public int pack_used_count;
}

[Serializable]
public class PackPurchaseResponse
{
    public int status;
    public string message;
    public long timestamp;
    public PackPurchaseData data;
    public PackPurchaseError error_object;
}

[Serializable]
public class BoxPurchaseData
{
    public List<PackDetail> pack_info;
    public PurchaseUserInfo user_info;
}

/// <summary>
/// The box counts the server sends back when a box purchase is refused.
/// </summary>
[Serializable]
public class BoxPurchaseError
{
    public int box_created_count;
    public int box_sold_count;
    public int box_used_count;
}

[Serializable]
public class BoxPurchaseResponse
{
    public int status;
    public string message;
    public long timestamp;
    public BoxPurchaseData data;
    public BoxPurchaseError error_object;
}

[Serializable]
public class PurchaseData
{
    public PurchaseUserInfo user_info;
}

/// <summary>
/// The reply to a coin bundle bought in-app: the VIP expiry in user_info, against timestamp.
/// </summary>
[Serializable]
public class PurchaseResponse
{
    public int timestamp;
    public PurchaseData data;
}

[Serializable]
public class CoverPurchaseResponse
{
    public int status;
    public string message;
    public long timestamp;
}

[Serializable]
public class PackResponse
{
    public int status;
    public string message;
    public long timestamp;
    public List<PackDetail> data;
    public int count;
}

/// <summary>
/// The user's card hunter covers: base (sleeve) and insert (hard) covers.
/// </summary>
[Serializable]
public class CoversDetails
{
    public int b_cvrs;
    public int i_cvrs;
}

namespace API
{
    [Serializable]
    public class StoreResponse
    {
        public int status;
        public string message;
        public long timestamp;
        public StoreData data;
    }

    [Serializable]
    public class BrandResponse
    {
        public int status;
        public string message;
        public long timestamp;
        public BrandData data;
    }

    [Serializable]
    public class BoxResponse
    {
        public int status;
        public string message;
        public long timestamp;
        public List<BoxData> data;
    }

    [Serializable]
    public class CoinsBundleResponse
    {
        public int status;
        public string message;
        public long timestamp;
        public List<CoinsBundle> data;
    }

    [Serializable]
    public class IAPBundlesResponse
    {
        public int status;
        public string message;
        public List<IAPBundle> data;
    }

    [Serializable]
    public class UpdatePackResponse
    {
        public int status;
        public string message;
        public long timestamp;
        public List<Card> data;
    }

    /// <summary>
    /// The covers store: its items in data.combo and the free-cover time in data.freeTime.
    /// </summary>
    [Serializable]
    public class CoversResponseWithTimer
    {
        public int status;
        public int timestamp;
        public StoreData data;
    }
}

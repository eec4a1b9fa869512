// The game's Card Hunter data: the map settings, cover counts and claims, the cover request bodies, the capture and lock replies, and a venue point's state on the map.
using System;
using UnityEngine;

#region Settings

/// <summary>
/// The whole settings reply; the caller keeps data.key and data.style for the map.
/// </summary>
[Serializable]
public class CardhunterSettings
{
    public int status;
    public string timestamp;
    public CardhunterSettingsData data;
}

[Serializable]
public class CardhunterSettingsData
{
    public string key;
    public string style;
}

#endregion

#region Covers

/// <summary>
/// Covers granted by a claim: base covers (sleeves) and insert covers (hard covers).
/// </summary>
[Serializable]
public class ClaimCoverResponseData
{
    public int b_cvrs;
    public int i_cvrs;
}

[Serializable]
public class UserRemainingCoversData
{
    public Combo combo;
}

/// <summary>
/// Body of the reduce-covers call: {"attributes":{"b_cvrs":1,"i_cvrs":0}} or the other way round.
/// </summary>
[Serializable]
public class CoverBody
{
    public CoverAttributes attributes;
}

[Serializable]
public class CoverAttributes
{
    public int b_cvrs;
    public int i_cvrs;
}

/// <summary>
/// Body of the cover purchase: {"attributes":{"item_id":..., "quantity":...}}, as the other
/// purchases with coins send it.
/// </summary>
[Serializable]
public class PurchaseCoverBody
{
    public PurchaseCoverAttributes attributes;

    public PurchaseCoverBody(string item_id, int quantity)
    {
        attributes = new PurchaseCoverAttributes();
        attributes.item_id = item_id;
        attributes.quantity = quantity;
    }
}

[Serializable]
public class PurchaseCoverAttributes
{
    public string item_id;
    public int quantity;
}

#endregion

#region Capture

[Serializable]
public class CardCaptureResponce
{
    public int status;
}

[Serializable]
public class LockedCardResponseModel
{
    public int status;
    public string message;
    public Card data;
}

#endregion

namespace API
{
    /// <summary>
    /// A venue point of the map. attrbts comes from the server; obj is the point's marker on the
    /// map, hidden once the player has captured limit_per_user cards there.
    /// </summary>
    public partial class CardHunterPoints
    {
        public int issued_cards_count;
        public int limit_per_user;
        public GameObject obj;
    }
}

/*
 * Serializable shapes for buying event slots. NonTierSlotResponce and TierSlotResponce each wrap a
 * user id, an exp_time and a slot list; a non-tier slot records a single buyer and reserver as
 * ints plus display data, while a tier slot keeps reserved_by as a list. ReserverResponce returns
 * only status, message and timestamp. ResponceOfSlots carries an event id, user display fields,
 * chosen slot ids and per-tier slot counts, and PaymentResponse returns team and slot id lists.
 */
using System;
using System.Collections.Generic;


/// <summary>
/// NonTierSlots
/// </summary>
[Serializable]
public class NonTierSlot {
    public string slot_id;
    public int parent_id;
    public string name;
    public double coin_price;
    public double currency_price;
    public string app_bundle_id;
    public string app_bundle_name;
    public double guaranteed_reward;
    public int purchased_by;
    public int reserved_by;
    /// <summary>
    /// Typed object, as is reservation_expire_time, so the runtime type of the value depends on the
    /// deserializer rather than being fixed here.
    /// </summary>
    public object purchase_time;
    public string user_name;
    public string user_image_url;
    public object reservation_expire_time;
    public bool reserved;
    public bool purchased;
    public bool is_flat_purchase;
    public List<int> team_ids;
}

[Serializable]
public class NonTierSlotData {
    public int user_id;
    public int exp_time;
    public List<NonTierSlot> slots;
}
[Serializable]
public class NonTierSlotResponce {
    public int status;
    public string message;
    public NonTierSlotData data;
    public long timestamp;
}



/// <summary>
/// TierSlots
/// </summary>
[Serializable]
public class TierSlot {
    public string id;
    public string name;
    public List<int> team_ids;
    public double coin_price;
    public double currency_price;
    public string app_bundle_id;
    public string app_bundle_name;
    public double guaranteed_reward;
    public object reservation_expire_time;
    public bool reserved;
    public bool purchased;
    /// <summary>
    /// A list of ints here, unlike the single int reserved_by on NonTierSlot.
    /// </summary>
    public List<int> reserved_by;
}

[Serializable]
public class TierSlotData {
    public int user_id;
    public int exp_time;
    public List<TierSlot> slots;
}
[Serializable]
public class TierSlotResponce {
    public int status;
    public string message;
    public TierSlotData data;
    public long timestamp;
}


/// <summary>
/// ReserverSlots
/// </summary>
[Serializable]
public class ReserverResponce {
    public int status;
    public string message;
    public long timestamp;
}

/// <summary>
/// PayementSlots
/// </summary>
[Serializable]
public class Tier {
    public string tier_id;
    public int slot_count;
}

[Serializable]
public class ResponceOfSlots {
    public string event_id;
    public bool vip_user;
    public string user_name;
    public string user_image_url;
    public bool assign_random_slot;
    public List<string> slots;
    public List<Tier> tier_slots;
}

[Serializable]
public class TeamData {
    public List<string> teams;
    public List<string> slots;
}

[Serializable]
public class PaymentResponse {
    public int status;
    public string message;
    public TeamData data;
    public long timestamp;
}

/*
 * Serializable shapes for event listings. CaseBreakerResponseModel wraps a page of Content events,
 * each with its booking and run times, slot counts and a FlatPrice. BrandResponseModel returns a
 * list of Brand names and images.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FlatPrice {
    public double coin_price;
    public double currency_price;
    public double guaranteed_reward;
    public string app_bundle_id;
    public string app_bundle_name;
}

[Serializable]
public class Content {
    public string event_id;
    public string event_name;
    public string brand_name;
    public string brand_image;
    public string slot_type;
    public bool vip_event;
    public bool got_cards;
    public string description;
    public long slot_booking_from;
    public long booking_freez_time;
    public long event_start_time;
    public long event_end_time;
    public int slots_available;
    public int user_purchased_slots;
    public string event_image;
    public FlatPrice flat_price;
    public List<string> user_purchased_slot_names;
    public string event_image_two;
    public string event_image_three;
    public string box_color;

    /// <summary>
    /// The event's whole span, end minus start, not the time left from now: with start 1000 and end
    /// 4600 it returns 3600 at any moment, in the same units as the two timestamps.
    /// </summary>
    public long RemainingTime {
        get {
            long RemainingTime = event_end_time - event_start_time;
            return RemainingTime;
        }
    }
}

[Serializable]
public class Brand {
    public string name;
    public string image;
}
[Serializable]
public class BrandResponseModel {
    public int status;
    public string message;
    public List<Brand> data;
    public long timestamp;
}

[Serializable]
public class CaseBreakerData {
    /// <summary>
    /// One page of events; the remaining fields describe the paging of the full result.
    /// </summary>
    public List<Content> content;
    public bool last;
    public int totalPages;
    public int totalElements;
    public int numberOfElements;
    public object sort;
    public bool first;
    public int size;
    public int number;
}

[Serializable]
public class CaseBreakerResponseModel {
    public int status;
    public string message;
    public CaseBreakerData data;
    public long timestamp;
}

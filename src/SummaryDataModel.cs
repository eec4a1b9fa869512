/*
 * Serializable shapes for an event summary: SummaryResponseModel wraps SummaryData, which holds
 * the current user's UserSummary, a page of other users' summaries and a coin compensation.
 * BaseCard and InsertCard declare the same card fields and differ only in id, a string in one and
 * an object in the other. UserSummary holds its own base and insert cards as Card lists instead.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BaseCard {
    public string id;
    public string card_id;
    public string player_global_id;
    public string team_id;
    public string image_url;
    public string collection_id;
    public string thumb_image_url;
    public string view_copy_image_url;
    public string card_type;
    public string card_meta_id;
    public string player_position;
    public int multiplier;
    public string card_name;
    public string team_name;
    public int card_serial_number;
    public int card_limit;
    public int power_rank;
    public string player_first_name;
    public string player_last_name;
    public int speed;
    public int skill;
    public int strength;
    public int power;
    public int hands;
}

[Serializable]
public class InsertCard {
    /// <summary>
    /// Typed object rather than string as on BaseCard, so the deserializer decides the runtime
    /// type.
    /// </summary>
    public object id;
    public string card_id;
    public string player_global_id;
    public string team_id;
    public string image_url;
    public string collection_id;
    public string thumb_image_url;
    public string view_copy_image_url;
    public string card_type;
    public string card_meta_id;
    public string player_position;
    public int multiplier;
    public string card_name;
    public string team_name;
    public int card_serial_number;
    public int card_limit;
    public int power_rank;
    public string player_first_name;
    public string player_last_name;
    public int speed;
    public int skill;
    public int strength;
    public int power;
    public int hands;
}

[Serializable]
public class UserSummary {
    public List<string> slots;
    public string id;
    public string event_id;
    public string user_id;
    public string user_name;
    public string user_image_url;
    /// <summary>
    /// Both card lists use Card, not the BaseCard or InsertCard types above.
    /// </summary>
    public List<Card> base_cards;
    public List<Card> insert_cards;
    public List<int> teams;
}

[Serializable]
public class SummaryOtherUsers {
    /// <summary>
    /// One page of other users; the remaining fields describe the paging.
    /// </summary>
    public List<UserSummary> content;
    public bool last;
    public int totalElements;
    public int totalPages;
    public bool first;
    public int numberOfElements;
    public object sort;
    public int size;
    public int number;
}

[Serializable]
public class SummaryData {
    public UserSummary current_user;
    public SummaryOtherUsers other_users;
    public Compensation compensation;
}

[Serializable]
public class Compensation {
    public double coins;
}

[Serializable]
public class SummaryResponseModel {
    public int status;
    public string message;
    public SummaryData data;
    public long timestamp;
}

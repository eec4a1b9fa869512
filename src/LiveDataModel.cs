/*
 * Serializable shapes for a live event: LiveEventResponse wraps LiveData, which lists the
 * participants and, per user_id, their base cards and one inserted card.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LiveUser {
    /// <summary>
    /// Typed object, so it holds whatever the deserializer produces for this value.
    /// </summary>
    public object id;
    public string user_id;
    public string name;
    public string image;
    public List<int> teams;
}
[Serializable]
public class UserLiveBaseCard {
    public string user_id;
    public List<Card> base_cards;
}

[Serializable]
public class UserLiveInsertCard {
    public Card card;
    public string user_id;
}

[Serializable]
public class LiveData {
    public string id;
    public string event_id;
    public bool live_in_progress;
    public long live_start_time;
    public List<LiveUser> users;
    public List<UserLiveInsertCard> insert_card_users;
    public List<UserLiveBaseCard> user_base_cards;
}

[Serializable]
public class LiveEventResponse {
    public int status;
    public string message;
    public LiveData data;
    public long timestamp;
}

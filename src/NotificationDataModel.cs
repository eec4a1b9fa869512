/*
 * Serializable shapes for notifications. NotificationResponseModel lists Notification items, each
 * with an AlertObject describing the sender and type and an Others bag of optional ids.
 * NotificationBody and NotificationResponse cover a single-notification request and its reply.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NotificationBody {
    public string notification_id;
    public string user_id;

}

/// <summary>
/// Declares no fields, so it carries no data of its own.
/// </summary>
[Serializable]
public class DetailDescription {
}

[Serializable]
public class NotificationResponse : BaseResponse {
    public DetailDescription detail_description;
    public string error;
}

[Serializable]
public class Others {
    public string following_id;
    public string t;
    public string tradeId;
    public string friend_id;
    public string contestId;
    public string bId;
    public string pId;
    public string url;
    public string senderId;
}

[Serializable]
public class Notification {
    public AlertObject alert_object;
    public string id;
    public bool is_read;
    public string message;
    public Others others;
    public long sent_time;
}

[Serializable]
public class NotificationResponseModel : BaseResponse {
    public List<Notification> data;
}

[Serializable]
public class AlertObject {
    public int level;
    public string nick_name;
    public string object_id;
    public string profile_picture;
    public string relation;
    public string notification_type;
    public string message;
}

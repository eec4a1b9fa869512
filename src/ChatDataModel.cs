/*
 * Serializable chat-list rows plus a wrapper list; each row can build a minimal user-details
 * object for the other participant.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ChatListDataModel {
    public string profileImgUrl;
    public string userName;
    public string lastMsg;
    public string time;
    public string channelURL;
    public string otherUserID;
    public int unreadMsg;

    public string lastestChatSenderUserId;

    /// <summary>
    /// Fills only user_id, profile_picture and nick_name from the row; every other
    /// UserDetailsResponseModel field keeps its default.
    /// </summary>
    public UserDetailsResponseModel UserDetails() {
        UserDetailsResponseModel _user = new UserDetailsResponseModel();
        _user.user_id = otherUserID;
        _user.profile_picture = profileImgUrl;
        _user.nick_name = userName;


        return _user;
    }
}

[Serializable]
public class ChatListResponseModel {
    public List<ChatListDataModel> data;
}

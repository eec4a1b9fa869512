// The game's player data: user lists, blocked users, other players' profiles, VIP status, remaining times, the Facebook identity and the teams replies.
using System;
using System.Collections.Generic;

/// <summary>
/// The id, nick name and picture that every list of players carries.
/// </summary>
[Serializable]
public class BaseUserDetails
{
    public string user_id;
    public string nick_name;
    public string profile_picture;
}

[Serializable]
public class BlockedUserDetails : BaseUserDetails
{
}

/// <summary>
/// One page of players and the total count of the query.
/// </summary>
[Serializable]
public class UserCountResponseModel
{
    public List<UserDetailsResponseModel> list;
    public int count;
}

[Serializable]
public class BlockedUsersData
{
    public List<BlockedUserDetails> list;
}

/// <summary>
/// A time left, in hours, minutes and seconds (VIP time, daily reward countdown).
/// </summary>
[Serializable]
public class RemainingHours
{
    public int h;
    public int m;
    public int s;

    /// <summary>
    /// The daily reward's state, which its reply gives without a time: a reward that can be
    /// claimed now is (true, true, false), one that cannot yet is (false, false, true).
    /// </summary>
    public bool isAvailable;
    public bool isClaimOn;
    public bool isWaiting;

    public RemainingHours()
    {
    }

    /// <summary>
    /// A waiting reward comes with the next day, which begins at the player's midnight (the claim
    /// sends the player's time zone): the time left is the time until then.
    /// </summary>
    public RemainingHours(bool isAvailable, bool isClaimOn, bool isWaiting)
    {
        this.isAvailable = isAvailable;
        this.isClaimOn = isClaimOn;
        this.isWaiting = isWaiting;
        if (isWaiting)
        {
            int seconds = (int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds;
            h = seconds / 3600;
            m = (seconds % 3600) / 60;
            s = seconds % 60;
        }
    }
}

/// <summary>
/// The user's VIP role; exp_at is the server time (in seconds) at which VIP ends.
/// </summary>
[Serializable]
public class UserVIPResponseData
{
    public int exp_at;

    /// <summary>
    /// The VIP time left at the given server time; zero once it has ended (or with no VIP role).
    /// </summary>
    public RemainingHours RemainingTime(int timestamp)
    {
        int seconds = Math.Max(0, exp_at - timestamp);
        RemainingHours remaining = new RemainingHours();
        remaining.h = seconds / 3600;
        remaining.m = (seconds % 3600) / 60;
        remaining.s = seconds % 60;
        return remaining;
    }
}

/// <summary>
/// The Facebook identity: the common sign-in fields and the Facebook access token.
/// </summary>
public class FacebookUserInfo : SNUserInfo
{
    public string fbAT;
}

namespace API
{
    [Serializable]
    public class AllUsersResponseModel
    {
        public int status;
        public string message;
        public string timestamp;
        public UserCountResponseModel data;
    }

    [Serializable]
    public class BlockedUserResponseModel
    {
        public int status;
        public string message;
        public long timestamp;
        public BlockedUsersData data;
    }

    [Serializable]
    public class UserResponseModel
    {
        public int status;
        public string message;
        public long timestamp;
        public UserDetailsResponseModel data;
    }

    [Serializable]
    public class OtherUserResponseModel
    {
        public int status;
        public string message;
        public long timestamp;
        public List<UserDetailsResponseModel> data;
    }

    [Serializable]
    public class UserVIPResponseModel
    {
        public int status;
        public string message;
        public long timestamp;
        public List<UserVIPResponseData> data;
    }

    [Serializable]
    public class TeamsZipResponseModel
    {
        public int status;
        public string message;
        public long timestamp;
        public TeamsZipModel data;
    }

    [Serializable]
    public class TeamResponseModel
    {
        public int status;
        public string message;
        public long timestamp;
        public TeamDetailsModel data;
    }
}

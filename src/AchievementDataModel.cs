/*
 * Serializable models for achievements: response types and request bodies written with
 * JsonUtility. AchievementDataModel holds the rules, the rewards, a status string and the user's
 * count. It derives its AchievementType lazily from the first rule's activity name, clamps
 * userCount against the first rule's count, and maps several status spellings onto
 * AchievementStatus. Body wraps the model in AchievementBody, whose AchievementAttributes turns
 * each AchievementRule into an AchievementRuleBody carrying the user's count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region Response

[Serializable]
public class AchievementDataModel
{
    public string name;
    public string _id;
    public string description;
    public List<AchievementRule> rules;
    public List<AchievementReward> rewards;
    public string thumbnailUrl;
    public string status;
    public AchievementType type;
    public AchievementProgressType progressType;
    public int userCount;

    public AchievementDataModel()
    {
        // A new model starts as InProgress with type None, so the first read of achievementType
        // resolves the type from the rules.
        status = AchievementStatus.InProgress.ToString();
        type = AchievementType.None;
        rewards = new List<AchievementReward>();
    }

    /// <summary>
    /// This reads rules[0], so rules needs at least one entry. Matching is case-sensitive, and an
    /// unknown activity name leaves type None, so the lookup runs again on every read.
    /// </summary>
    public AchievementType achievementType
    {
        get
        {
            if (type == AchievementType.None)
            {
                switch (rules[0].activity_name)
                {
                    case "completed_inserts":
                        type = AchievementType.CompleteInserts;
                        break;
                    case "open_packs":
                        type = AchievementType.OpenPacks;
                        break;
                    case "daily_logins":
                        type = AchievementType.DailyLogin;
                        break;
                    case "Trades":
                        type = AchievementType.Trades;
                        break;
                    case "Friends":
                        type = AchievementType.Friends;
                        break;
                    case "contest_ranker":
                        type = AchievementType.ContestRanker;
                        break;
                    case "contest_won":
                        type = AchievementType.ContestWon;
                        break;
                    case "cards_played":
                        type = AchievementType.CardsPlayed;
                        break;
                    case "facebook_connect":
                        type = AchievementType.FacebookLogin;
                        break;
                }
            }
            return type;
        }
    }

    /// <summary>
    /// The copy shares the rules and rewards lists with this model, so changes to their entries
    /// show in both. Reading achievementType also stores the resolved type on this instance,
    /// because the getter writes the type field.
    /// </summary>
    public AchievementDataModel Duplicate()
    {
        AchievementDataModel temp = new AchievementDataModel();
        temp.name = name;
        temp._id = _id;
        temp.status = status;
        temp.description = description;
        temp.rewards = rewards;
        temp.thumbnailUrl = thumbnailUrl;
        temp.rules = rules;
        type = achievementType;
        temp.type = achievementType;
        temp.userCount = userCount;

        return temp;
    }

    #region Other Methods
    /// <summary>
    /// Adds value, then clamps userCount into 0..rules[0].count. With a cap of 10, 8 plus 5 gives
    /// 10 and 8 minus 20 gives 0.
    /// </summary>
    public void AddCount(int value)
    {
        userCount += value;
        if (userCount < 0)
        {
            userCount = 0;
        }

        if (userCount > rules[0].count)
        {
            userCount = rules[0].count;
        }
    }

    /// <summary>
    /// Only raises the count, then caps it at rules[0].count. With userCount 4 and a cap of 10,
    /// SetCount(2) keeps 4 and SetCount(12) gives 10.
    /// </summary>
    public void SetCount(int value)
    {
        if (userCount < value)
        {
            userCount = value;
        }

        if (userCount > rules[0].count)
        {
            userCount = rules[0].count;
        }
    }

    /// <summary>
    /// Returns the first value of the first reward of the given type that has any values, or 0 when
    /// there is none. An unrecognised type string counts as Coins here.
    /// </summary>
    public int RewardForType(ScoreType scoreType)
    {
        int rewardValue = 0;
        for (int i = 0; i < rewards.Count; i++)
        {
            if (rewards[i].scoreType == scoreType && rewards[i].value.Count > 0)
            {
                rewardValue = rewards[i].value[0];
                break;
            }
        }

        return rewardValue;
    }

    /// <summary>
    /// Returns the pack list of the first Packs reward, or null when there is none.
    /// </summary>
    public List<string> PackRewards()
    {
        for (int i = 0; i < rewards.Count; i++)
        {
            if (rewards[i].scoreType == ScoreType.Packs)
            {
                return rewards[i].packs;
            }
        }

        return null;
    }

    /// <summary>
    /// Unknown or null status strings fall through to InProgress.
    /// </summary>
    public AchievementStatus GetStatus()
    {
        switch (status)
        {
            case "InProgress":
                return AchievementStatus.InProgress;
            case "ReadyClaim":
            case "Ready To Claim":
                return AchievementStatus.ReadyClaim;
            case "Completed":
            case "claimed":
                return AchievementStatus.Completed;
            default:
                return AchievementStatus.InProgress;
        }
    }
    #endregion

    #region Request
    /// <summary>
    /// Only the id, the user id and one entry per rule reach the JSON, and each entry carries the
    /// same userCount.
    /// </summary>
    public string Body(string userId)
    {
        AchievementBody body = new AchievementBody(_id, userId, status, userCount, rules);
        return JsonUtility.ToJson(body);
    }


    #endregion
}

[Serializable]
public class AchievementReward
{
    public string type;
    public List<int> value;
    public List<string> packs;

    /// <summary>
    /// Lower-case and capitalised spellings are both accepted; anything else, including null,
    /// becomes Coins.
    /// </summary>
    public ScoreType scoreType
    {
        get
        {
            switch (type)
            {
                case "coins":
                case "Coins":
                    return ScoreType.Coins;
                case "packs":
                case "Packs":
                    return ScoreType.Packs;
                case "xp":
                case "Xp":
                    return ScoreType.Xp;
                default:
                    return ScoreType.Coins;
            }
        }
    }

    /// <summary>
    /// The copy shares the value list with this reward and leaves packs unset.
    /// </summary>
    public AchievementReward Duplicate()
    {
        AchievementReward temp = new AchievementReward();
        temp.type = type;
        temp.value = value;

        return temp;
    }
}

/// <summary>
/// Per-user achievement record, listed in UserAchiementmodelResponse, with the user's count, status
/// and its own list of rules.
/// </summary>
[Serializable]
public class UserAchiementmodel
{
    public string _id;
    public string achievement_id;
    public string status;
    public string created_date_time;
    public string name;
    public int user_count;
    public List<AchievementRule> rules;
}


[Serializable]
public class UserAchiementmodelResponse : BaseResponse
{
    public List<UserAchiementmodel> data;
}

[Serializable]
public class AchievementRule
{
    public int count;
    public bool consecutive;
    public string activity_id;
    public string activity_name;
    public string _id;

    /// <summary>
    /// Copies count, consecutive and the activity fields; the rule's own _id stays unset in the
    /// copy.
    /// </summary>
    public AchievementRule Duplicate()
    {
        AchievementRule temp = new AchievementRule();
        temp.count = count;
        temp.consecutive = consecutive;
        temp.activity_name = activity_name;
        temp.activity_id = activity_id;

        return temp;
    }

    /// <summary>
    /// Pairs this rule's _id with the count supplied by the caller, not with the rule's own count.
    /// </summary>
    public AchievementRuleBody Body(int userCount)
    {
        return new AchievementRuleBody(_id, userCount);
    }
}

[Serializable]
public class AchievementActivity
{
    public string _id;
    public string name;
    public string type;

    public AchievementActivity Duplicate()
    {
        AchievementActivity temp = new AchievementActivity();
        temp._id = _id;
        temp.name = name;
        temp.type = type;

        return temp;
    }
}

[Serializable]
public class AchievementDataModelResponse : BaseResponse
{
    public List<AchievementDataModel> data;
}

[Serializable]
public class AchievementBody
{
    public AchievementAttributes attributes;

    public AchievementBody(string achievement_id, string userId, string status, int count, List<AchievementRule> rules)
    {
        attributes = new AchievementAttributes(achievement_id, userId, status, count, rules);
    }
}

[Serializable]
public class AchievementAttributes
{
    public string achievement_id;
    public string user_id;
    public List<AchievementRuleBody> rules;


    /// <summary>
    /// Builds one rule body per original rule, in the same order and all carrying count;
    /// originalRules must not be null.
    /// </summary>
    public AchievementAttributes(string achievement_id, string userId, string status, int count, List<AchievementRule> originalRules)
    {
        this.achievement_id = achievement_id;
        user_id = userId;
        rules = new List<AchievementRuleBody>();
        for (int i = 0; i < originalRules.Count; i++)
        {
            rules.Add(originalRules[i].Body(count));
        }
    }
}

[Serializable]
public class AchievementRuleBody
{
    public int count;
    public string _id;

    public AchievementRuleBody(string id, int count)
    {
        this._id = id;
        this.count = count;
    }
}

#endregion




[Serializable]
public class AchievementStatsResponse : BaseResponse
{
    public AchievementStats data;
}

/// <summary>
/// Per-category counters carried as the data of AchievementStatsResponse.
/// </summary>
[Serializable]
public class AchievementStats
{
    public int Collections;
    public int Packs;
    public int Friends;
    public int Trades;
    public int DailyLogins;
    public int FacebookLogin;
}

/*
 * Serializable models for the achievement list shown in the cells, the claim request body and the
 * claim response. Each AchievementCellData carries the user's current count and its tiers, and
 * each tier has a list of Reward entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region Response
[Serializable]
public class AchievementResponseModel : BaseResponse
{
    public List<AchievementCellData> data;
}

[Serializable]
public class AchievementSubCellData
{
    public int count;
    public bool achieved;
    public bool can_claim;
    public List<Reward> reward;
}

[Serializable]
public class Reward
{
    public int value;
    public string type;

    /// <summary>
    /// Only the lower-case strings xp, coins and pack are recognised; anything else, packs
    /// included, maps to Coins.
    /// </summary>
    public ScoreType RewardType {
        get {
            switch (type)
            {
                case "xp":
                    return ScoreType.Xp;
                case "coins":
                    return ScoreType.Coins;
                case "pack":
                    return ScoreType.Packs;
                default:
                    return ScoreType.Coins;
            }
        }
    }
}

[Serializable]
public class AchievementCellData
{
    public string name;
    public string activity_key;
    public int current_count;
    public List<AchievementSubCellData> rules;

    /// <summary>
    /// Float ratio of the current count to the tier's target. 3 of 4 gives 0.75, counts past the
    /// target give more than 1, and a target of 0 gives infinity or NaN.
    /// </summary>
    public float GetPercentage(int index)
    {
        return (float)this.current_count / (float)rules[index].count;
    }
}


#endregion


#region Request
[Serializable]
public class AchivementClaimBody
{
    public AchievementUpdateAttributes attributes;

    public AchivementClaimBody()
    {
        attributes = new AchievementUpdateAttributes();
    }
}

[Serializable]
public class AchievementUpdateAttributes
{
    public int count;
    public string activity_key;
}
#endregion


#region Response
[Serializable]
public class AchievementClaimedData
{
    public int xp;
    public int coin;
    public int level;
    public string name;
    public string description;
}

[Serializable]
public class AchievementClaimedResponseModel
{
    public int status;    
    public string message;
    public int timestamp;
    public AchievementClaimedData data;
}

#endregion

/// <summary>
/// Enums for achievement state, repeat period, goal kind and sub-kind; they have no behaviour of
/// their own.
/// </summary>
public enum AchievementStatus
{
    InProgress,
    ReadyClaim,
    Completed
}

public enum AchievementProgressType
{
    OneTime, Daily
}

public enum AchievementType
{
    None,

    DailyLogin,

    OpenPacks,

    Friends,

    Trades,

    Purchases,

    FacebookLogin,

    Collect4DailyCoins,

    Collect16DailyCoins,

    CompleteInserts,

    ContestRanker,

    ContestWon,

    CardsPlayed,
}

/// <summary>
/// Numbering starts at 1, so default(Achievements_SubType) is 0 and matches no member. The last
/// member, Arenacoins, is 19.
/// </summary>
public enum Achievements_SubType
{
    SPBattle = 1,

    PvPBattle = 2,

    LiveEvents = 3,

    Episode = 4,

    HeroDice = 5,

    TreasureDice = 6,

    AddFriends = 7,

    DailyRewards = 8,

    Player = 9,

    AnyCharacter = 10,

    MightCharacter = 11,

    MagicCharacter = 12,

    ScienceCharacter = 13,

    DarkCharacter = 14,

    FireCharacter = 15,

    FBShare = 16,

    Stars = 17,

    Trophies = 18,

    Arenacoins = 19
}

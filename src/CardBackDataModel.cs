/*
 * Serializable shapes for a player's card-back screen: CardBackDetailResponse wraps one
 * CardBackDetail. That detail carries team and player display fields, games-played figures, the
 * next scheduled game and two CardBackMoreInfo blocks. CardBackMoreInfo is one flat class that
 * holds every stat group (defense, kicking, quarterback, receiver, running back) as doubles, so
 * any position's figures fit the same shape and unrelated fields stay at their defaults.
 */
using System;

[Serializable]
public class CardBackMoreInfo {
    public int id;
    public string playerId;
    public string cardBackStatisticsType;
    public string gameStatus;

    //Defense
    public double fumbleRecoveries;
    public double passesDefended;
    public double intReturnsYards;
    public double tackles;
    public double interceptions;
    public double sacks;
    public double forcedFumbles;

    //Kicking Field Goals / Extra Points
    public double xpAttempts;
    public double xpMade;
    public double xpblocked;
    public double fgAttempts;
    public double fgMade;
    public double fgLongest;
    public double fgAvgYards;

    //Quarter Back
    public double attempts;
    public double yards;
    public double completions;
    public double touchdowns;
    public double cmpPer;
    public double rating;

    //Wide Receiver
    public double targets;
    public double longest;
    public double yardsAfterCatch;
    public double receptions;
    public double avgYards;
    public double receivingReceptions;
    public double receivingYards;
    public double receivingtouchdowns;

    //Running back
    public double rushingAttempts;
    public double rushingYards;
    public double rushingTouchdowns;
    public double ydsAtt;
}

[Serializable]
public class NextGame {
    public string home_team_name;
    public string away_team_name;
    public long scheduled;
    public string status;
}

[Serializable]
public class CardBackDetail {
    public string teamLogo;
    public string lastGameOpponent;
    public string teamBackground;
    public long lastGameTime;
    /// <summary>
    /// season and game share CardBackMoreInfo, so season totals and one game's figures are read
    /// through the same field names.
    /// </summary>
    public CardBackMoreInfo season;
    public CardBackMoreInfo game;
    public string teamName;
    public string playerName;
    public double GP;
    public double averageGP;
    public string playerPosition;
    public NextGame next_game;
}

[Serializable]
public class CardBackDetailResponse {
    public int status;
    public string message;
    public CardBackDetail data;
    /// <summary>
    /// Declared int here, while the other response envelopes declare timestamp as long.
    /// </summary>
    public int timestamp;
}

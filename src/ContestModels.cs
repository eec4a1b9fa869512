// The game's contest data: the season's contests and their matches, the user's contest team, and the per-card leaderboard points.
using System;
using System.Collections.Generic;

namespace Mobile.Contests
{
	/// <summary>
	/// The contests list: one contest per week of the season, the season's id and the years that
	/// have seasons.
	/// </summary>
	[Serializable]
	public class MobileContent
	{
		public List<ContestSchedule> mobileContests;
		public string season_id;
		public List<int> all_season_years;
	}
}

/// <summary>
/// One week's contest. status is "SCHEDULED", "RUNNING" or "COMPLETED"; start_date_time is in
/// milliseconds since the Unix epoch.
/// </summary>
[Serializable]
public class ContestSchedule
{
	public string contest_id;
	public string contest_name;
	public string status;
	public long start_date_time;
	public List<MatchDetail> matches;
}

/// <summary>
/// One match of a contest. game_status is "scheduled", "inprogress" or "complete"; match_date is
/// the kickoff in milliseconds since the Unix epoch.
/// </summary>
[Serializable]
public class MatchDetail
{
	public long match_date;
	public string game_status;
	public int home_team_id;
	public int away_team_id;
}

/// <summary>
/// Reply data of the create-team call.
/// </summary>
[Serializable]
public class createTeamID
{
	public string team_id;
}

/// <summary>
/// The user's team for a contest: one card per field position. An empty position comes as a card
/// with no plyrPos.
/// </summary>
[Serializable]
public class ContestTeam
{
	public string team_id;
	public Card quarter_back;
	public Card running_back1;
	public Card running_back2;
	public Card wide_receiver1;
	public Card wide_receiver2;
	public Card tight_end;
	public Card kicker;
	public Card flex;
	public Card defense;
}

/// <summary>
/// A user's points per card for a contest or a season, with the user's own row and the number of
/// ranks for paging.
/// </summary>
[Serializable]
public class usersData
{
	public List<CardsPoint> cards_points;
	public UserPoints user_points;
	public int maxRank;
}

/// <summary>
/// The selected user's row of the per-card leaderboard.
/// </summary>
[Serializable]
public class UserPoints
{
	public string user_nick_name;
	public string user_image_url;
	public double points;
	public int rank;
}

/// <summary>
/// One card's points in the per-card leaderboard.
/// </summary>
[Serializable]
public class CardsPoint
{
	public string player_name;
	public string player_position;
	public int team_id;
	public double points;
}

namespace API
{
	/// <summary>
	/// Reply of the per-card leaderboard calls.
	/// </summary>
	public class cardWiseResponse
	{
		public int status;
		public usersData data;

		public cardWiseResponse() { }
	}
}

// The game's user details as the user service sends them (GET /v2/user): the profile, the score
// and the covers, and the score as the score update sends it back.
using System;

/// <summary>
/// The player's profile. on_boarding is 0 while the first-run tutorial is still running; source
/// is "Guest" or "Social".
/// </summary>
[Serializable]
public class UserDetailsResponseModel
{
	public string user_id;
	public string nick_name;
	public string first_name;
	public string last_name;
	public string email_id;
	public string profile_picture;
	public string source;
	public string status;
	public string fav_team;
	public string team_id;
	public int on_boarding;
	public int on_boarding_stage;
	public int on_boarding_step_count;
	public int achievement;
	public int friends;
	public int followers;
	public int following;
	/// <summary>
	/// How this player relates to the one asking (a SocialFriendType value).
	/// </summary>
	public int relation;
	/// <summary>
	/// The server time (seconds) at which the player's free battle pack unlocks.
	/// </summary>
	public double pft;
	/// <summary>
	/// When the player joined (server seconds, as text); user lists page from the last one's.
	/// </summary>
	public string created_date_time;
	public Score score = new Score();
	public Combo combo;

	/// <summary>
	/// The name the player goes by in chat: the nick name.
	/// </summary>
	public string UserName {
		get { return nick_name; }
	}
}

[Serializable]
public class Score
{
	public int box;
	public int cards;
	public int coins;
	public int level;
	public int packs;
	public int trades;
	public int xp_points;
}

/// <summary>
/// The score as the score update sends it: no card or trade counts, which the server keeps.
/// </summary>
[Serializable]
public class ScoreWithoutCard
{
	public int box;
	public int coins;
	public int level;
	public int packs;
	public int xp_points;
}

/// <summary>
/// The player's covers for Card Hunter: sleeves (base covers) and hard covers (insert covers).
/// </summary>
[Serializable]
public class Combo
{
	public int b_cvrs;
	public int i_cvrs;
}

// The data the launch downloads: the levels, the teams list with its logo zip, and the banners.
using System;
using System.Collections.Generic;

/// <summary>
/// One level: the XP at which it ends, its colour (an HTML colour, e.g. "#F7C903") and the reward
/// points for completing it.
/// </summary>
[Serializable]
public class LevelsDetail
{
	public int end_xp;
	public string clr;
	public int pts;
}

/// <summary>
/// The teams list, and the zip of the teams' logos with its last change time.
/// </summary>
[Serializable]
public class TeamsZipModel
{
	public string zip_url;
	public string zip_last_modified_time;
	public List<TeamDetailsModel> list;
}

/// <summary>
/// A team. hideInOb hides it from the onboarding's team choice.
/// </summary>
[Serializable]
public class TeamDetailsModel
{
	public int id;
	public string name;
	public string FullTeamName;
	public bool hideInOb;
}

/// <summary>
/// A banner: its image, what a tap opens ("pack", "coin", "box", "pack_wars", "casebreak") and
/// its creation time.
/// </summary>
[Serializable]
public class BannerDetailsModel
{
	public string a_img;
	public string link_to;
	public string c_dt;
}

[Serializable]
public class BannerResponseModel
{
	public int status;
	public string message;
	public long timestamp;
	public List<BannerDetailsModel> data;
}

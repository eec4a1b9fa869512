/*
 * Plain data shapes for the arena feature's server traffic; almost all are marked [Serializable]
 * so Unity's JsonUtility, which the landing screen uses, can fill their public fields by name.
 * Most response types share one envelope of status, message, a data payload and a timestamp, and
 * only the payload type changes: countries, map regions, landing page, states, paged arena lists,
 * pull-back details, battles, leaderboard, lock, revived cards and power-ups. A few classes are
 * request bodies that callers build and serialize out instead, such as the battle initiation, the
 * submitted war and the combo attribute list. Arena_Models itself holds no state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Has no members; it gives the file a MonoBehaviour whose name matches the file, which Unity needs
/// before a script file can be attached to objects.
/// </summary>
public class Arena_Models : MonoBehaviour
{

}



#region Request Models

[Serializable]
public class Coutries
{
    public int status;
    public string message;
    public List<CountryData> data;
    public long timestamp;
}

[Serializable]
public class CountryData
{
    public int c_id;
    public string c_name;
    public string c_code;
}


#endregion
#region Request Models
[Serializable]
public class Maps
{
    public int status;
    public string message;
    public List<MapData> data;
    public long timestamp;
}

[Serializable]
public class MapData
{
    public int r_id;
    public string r_name;
    public int team_id;
    public string img;
    public string img_color;
    public string ol_color;
    public List<float> img_coord;
    public List<float> logo_coord;
    public List<float> name_coord;
    public float name_angle;
    public int a_count;
}
#endregion

#region LandingPageData
[Serializable]
public class ArenaLandingPageData
{
    /// <summary>
    /// A value of 401 makes the landing-page loader show message in a warning alert and stop
    /// without touching the view.
    /// </summary>
    public int status;
    public string message;
    /// <summary>
    /// Its w_d_team_id picks both the logo sprite and the full team name shown on the landing
    /// screen.
    /// </summary>
    public NewsData data;
    public long timestamp;
}

[Serializable]
public class NewsData
{
    public int w_d_team_id;
    public List<AOwner> a_owners;
}

[Serializable]
public class AOwner
{
    public int u_id;
    public string u_name;
    public string u_image;
    public int a_id;
    public string a_name;
    public int team_id;
}

#endregion

#region Areanas

#region States
[Serializable]
public class Areana_State
{
    public int s_id;
    public string s_name;
    public string s_code;
}

[Serializable]
public class States
{
    public int status;
    public string message;
    public List<Areana_State> data;
    public long timestamp;
}
#endregion

#region All Areanas
[Serializable]
public class AreanaContent
{
    public int a_id;
    public string a_name;
    public string o_user_name;
    public string o_profile_image;
    public float avg_p_rank;
    public int o_team_id;
    public int c_team_id;
    public bool in_progress;
    public bool is_owner;
    public string s_name;
    public string r_name;
}

/// <summary>
/// One page of arenas: content holds this page's entries, while totalElements, totalPages, number,
/// size, first and last place the page within the whole list.
/// </summary>
[Serializable]
public class AreanData
{
    public List<AreanaContent> content;
    public int totalElements;
    public int totalPages;
    public bool last;
    public object sort;
    public bool first;
    public int numberOfElements;
    public int size;
    public int number;
}

[Serializable]
public class Areans
{
    public int status;
    public string message;
    public AreanData data;
    public long timestamp;
}
#endregion

#region PullBack
[Serializable]
public class PullBackData
{
    public int u_id;
    public string u_name;
    public string u_image;
    public int a_id;
    public string a_name;
    public int team_id;
    public List<Card> cards;
    /// <summary>
    /// Starts as an empty string rather than null.
    /// </summary>
    public string s_name = string.Empty;
}

[Serializable]
public class PullBackDetails
{
    public int status;
    public string message;
    public PullBackData data;
    public long timestamp;
}
#endregion

#region Combat Field Strategy

/// <summary>
/// Same fields as InitiateArenaBattle, except that c_fav_team_id is an int here and a string there,
/// and card_ids is not created up front.
/// </summary>
[Serializable]
public class ArenaFieldBody
{
    public int a_id;
    public string c_user_name;
    public string c_profile_image;
    public int c_fav_team_id;
    public List<string> card_ids;
}

[Serializable]
public class ArenaBattleData
{
    public int war_id;
    public int o_user_id;
    public string o_name;
    public string o_profile_pic;
    public int o_team_id;
    public int c_user_id;
    public long war_end_time;
    public List<Card> o_cards;
}

[Serializable]
public class ArenaBattleResponse
{
    public int status;
    public string message;
    public ArenaBattleData data;
    public long timestamp;
}
#endregion

#endregion

#region leaderBoard 

[Serializable]
public class LeaderBoardItem
{
    public int t_id;
    public int a_count;
}

[Serializable]
public class LeaderBoard
{
    public int status;
    public string message;
    public List<LeaderBoardItem> data;
    public long timestamp;
}

#endregion
#region Initiate Arena Battle
[Serializable]
public class InitiateArenaBattle
{
    public int a_id;
    public string c_user_name;
    public string c_profile_image;
    public string c_fav_team_id;
    /// <summary>
    /// Created empty so callers can add card ids straight away without a null check.
    /// </summary>
    public List<string> card_ids = new List<string>();
}

/// <summary>
/// Same field layout as ArenaBattleData; its wrapper ArenaBattle has no timestamp field.
/// </summary>
[Serializable]
public class ArenaPackBattleData
{
    public int war_id;
    public int o_user_id;
    public string o_name;
    public string o_profile_pic;
    public int o_team_id;
    public int c_user_id;
    public long war_end_time;
    public List<Card> o_cards;
}

[Serializable]
public class ArenaBattle
{
    public int status;
    public string message;
    public ArenaPackBattleData data;
}


#endregion
#region SubmitWar

[Serializable]
public class AreanaBattleCard
{
    public string o_card_id;
    public string c_card_id;
    public string param1;
    public string param2;
}

[Serializable]
public class SubmitWar
{
    public int war_id;
    public List<AreanaBattleCard> battle_cards;

    /// <summary>
    /// Takes the war id and starts battle_cards as an empty list, so each card pair can be added
    /// straight after construction.
    /// </summary>
    public SubmitWar(int warid)
    {
        war_id = warid;
        battle_cards = new List<AreanaBattleCard>();
    }
}

#endregion

#region ArenaBattleSummary
[Serializable]
public class SummarData
{
    public string msg;
    public string header;
    public long energy_exp_at;
}

[Serializable]
public class ArenaBattleSummary
{
    public int status;
    public string message;
    public SummarData data;
    public long timestamp;
}



#endregion
#region Lock

[Serializable]
public class LockData
{
    public long war_expire_time;
}

public class LockAreana
{
    public int status;
    public string message;
    public LockData data;
    public long timestamp;
}


#endregion
#region ReviveCard
[Serializable]
public class plRes
{
    /// <summary>
    /// Any value other than 200 hides the revive badge on the landing screen.
    /// </summary>
    public int status;
    public string message;
    public int timestamp;
    public List<Card> data;
}


#endregion

#region Powerups



#region ComboPowerUps
[Serializable]
public class PowerData
{
    public string _id;
    public string cmb_id;
    public string nm;
    public string desc;
    public string a_img;
    public string clr;
    public int price_type;
    public int price;
    public int coins;
    public int boost;
    public int bars;
    public int jucs;
    public int b_cvrs;
    public int i_cvrs;
    public string pm_id;
    public int status;
    public DateTime s_dt;
    public DateTime e_dt;
    public DateTime c_dt;
    public DateTime u_dt;
    public object app_bndl_id;
    public int p_cnt;
}

[Serializable]
public class comboResponse
{
    public int status;
    public string message;
    public int timestamp;
    public List<PowerData> data;
}


#endregion

#region BoolPowerups
[Serializable]
public class powerUpsData
{
    public int t;
    public int b;
    public int j;
    public int bt;
    public int b_t;
    public int j_t;
    public int bt_t;
    public int p;
    public int i_c;
    public int b_c;
}

[Serializable]
public class powerUpsResponse
{
    public int status;
    public string message;
    public int timestamp;
    public powerUpsData data;
}



#endregion
#endregion

#region CombocardsAttribute
[Serializable]
public class CombocardsAttribute
{
    public string c_id;
    public int bars;
    public int jucs;
    public int boost;
}

[Serializable]
public class ComboSelectedCards
{
    /// <summary>
    /// Created empty so callers can add attributes straight away.
    /// </summary>
    public List<CombocardsAttribute> attributes = new List<CombocardsAttribute>();
}
#endregion

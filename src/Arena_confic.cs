/*
 * Holds the arena, leaderboard and combo API endpoint strings as a ScriptableObject asset.
 * Instance loads it lazily from Resources and passes it to AppConfig.Instance.Rebase once before
 * returning the cached object.
 */
using System;
using UnityEngine;
using P31.ScriptableObjectDB;
[Serializable]
public class Arena_confic : ScriptableObject
{

    static Arena_confic _instance;

    /// <summary>
    /// MAP_DATA is expected to contain a "^" placeholder, which the map download replaces with a
    /// country id.
    /// </summary>
    [Header("API")]
    public string MAP_DATA;

    public string LANDING_PAGE;
    public string LIST_OF_CONTRIES;
    public string LIST_OF_REGIONS;
    public string LIST_OF_STATES;
    public string LIST_OF_ARENAS;
    public string INITIATE_BATTLE;
    public string SUBMIT_WAR;

    public string GET_MY_ARENAS;
    public string PULL_BACK_DETAILS;
    public string PULL_BACK_CARDS;
    public string CreateBattle;
    public string BlockAreana;
    public string ReleaseAreana;
    public string PACKBATTLETUTORIAL;
    public string QUITBATTLE;

    [Header("LeaderBoard")]
    public string RegionLevelLeaderBoard;
    public string CountryLevelLeaderBoard;
    public string WorldLeaderBoard;
    [Header("COMBOS")]
    public string GETCOMBOLIST;
    public string BUYWITHCOINS;
    public string BUYWITHCASH;
    public string GET_LESS_ENEGRY_CARDS;
    public string APPLY_BAR_TO_CARDS;
    public string GET_ALL_POWER_UPS;

    public static Arena_confic Instance
    {
        get
        {
            // The load and the Rebase call happen only on the first access that finds no cached
            // asset; later reads return the same object.
            if (_instance == null)
            {
                // The "as" cast yields null if the asset is missing or of another type, so the
                // next access tries to load it again.
                _instance = Resources.Load("Configuration/Arena_config") as Arena_confic;
                AppConfig.Instance.Rebase(_instance);
            }
            return _instance;
        }

    }

}

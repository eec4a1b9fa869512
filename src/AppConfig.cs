using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's settings asset (Resources/AppConfig): the servers' URLs and the paths of the files it
/// saves. Every server URL, here and in the other settings assets, starts with serverBaseURL; the
/// run's GAME_SERVER_URL setting, when given, takes that base's place (Rebase). The saved files lie
/// under Application.persistentDataPath.
/// </summary>
public class AppConfig : ScriptableObject
{
	static AppConfig instance;

	public static AppConfig Instance {
		get {
			if (instance == null) {
				instance = Resources.Load<AppConfig> ("AppConfig");
				instance.Rebase (instance);
				string match = Environment.GetEnvironmentVariable ("GAME_MATCH_ADDRESS");
				if (!string.IsNullOrEmpty (match))
					instance.packWarsMatchAddress = match;
			}
			return instance;
		}
	}

	public string serverBaseURL;

	public string skRemoteConfigURL;
	public string remoteConfigURLForLogin;
	public string remoteConfigURLForLogOut;
	public string remoteConfigURLForUser;
	public string remoteConfigURLForPurchaseWithCoin;
	public string remoteConfigURLForStaging;
	public string remoteConfigURLForStoreBrand;
	public string remoteConfigURLForIAPPurchase;
	public string remoteConfigURLForTrade;
	public string remoteConfigURLForOnboardingTrade;
	public string remoteConfigURLForTeamsList;
	public string remoteConfigURLForBanners;
	public string remoteConfigURLForCardBack;
	public string remoteConfigURLForAvatarPics;
	public string remoteConfigURLForTapjoyClaim;
	public string remoteCaseBreakerURL;
	public string remoteContestsDataURL;
	public string remoteContestseligibleTeamCardsURL;
	public string remoteLatestInsertCardsURL;
	public string remoteNotificationURL;
	public string remoteTicketURL;
	public string connectivityCheckURL;
	public string newsFeedURL;
	public string contactEmailURL;
	public string faqURL;
	public string privacyPolicyURL;
	public string storeUrl;
	public string winperLeaderBoard;
	public string leaderBoardBP;
	public string listingpackwarinstore;
	public string listingpackwarininventory;
	public string createbattle;
	public string fetchcardsinbattle;
	public string updatebattle;
	public string exchangecards;
	public string fetchPendingbattleinfo;
	public string freeBattlePack;
	public string userbattlesHistory;
	public string battleSummary;
	/// <summary>Where a Pack Wars match is opened and joined (host:port, ConnectionSetup); the run's GAME_MATCH_ADDRESS setting takes its place.</summary>
	public string packWarsMatchAddress;
	public string GetUserDetails;
	public string GetUserCovers;
	public string GetFeaturePoints;
	public string ClaimCovers;
	public string ReduceCoversToUser;
	public string purchaseCover;
	public string CardHunterSettings;
	public string CaptureCard;
	public string LockCard;
	public string GetAchievementsList;
	public string UpdateAchivementClaim;

	public string ANDROID_PUBLIC_KEY;
	public string googleTranslateAPIKey;
	public string googleTranslateURL;
	public string LOGO_IMAGES_FOLDER;

	public string TokenPath { get { return SavedFile ("token" + Encrypted); } }
	public string LinkTokenPath { get { return SavedFile ("linkToken" + Encrypted); } }
	public string UserInfoPath { get { return SavedFile ("userInfo"); } }
	public string SessionInfoPath { get { return SavedFile ("session" + Encrypted); } }
	public string GameInfoPath { get { return SavedFile ("gameInfo" + Encrypted); } }
	public string TimeStampsPath { get { return SavedFile ("timestamps" + Encrypted); } }
	public string LevelsInfoPath { get { return SavedFile ("levels" + Encrypted); } }
	public string TeamsInfoPath { get { return SavedFile ("teams" + Encrypted); } }
	public string SchedulesInfoPath { get { return SavedFile ("schedules" + Encrypted); } }
	public string AchievementInfoPath { get { return SavedFile ("achievements"); } }
	public string LoginBannersInfoPath { get { return SavedFile ("loginBanners" + Encrypted); } }
	public string LaunchBannersCachePath { get { return SavedFile ("LaunchBanners"); } }
	public string ProfilePicsPath { get { return SavedFile ("ProfilePics"); } }
	public string LogoImagesPath { get { return SavedFile (LOGO_IMAGES_FOLDER); } }

	/// <summary>FileEncryptor writes to a path with this ending; the files it keeps are named with it.</summary>
	const string Encrypted = ".talsarel.me";

	static string SavedFile (string name)
	{
		return Path.Combine (Application.persistentDataPath, name);
	}

	/// <summary>Points a settings asset's server URLs at the run's server (the GAME_SERVER_URL setting)
	/// instead of serverBaseURL; without the setting they stay as they are.</summary>
	public void Rebase (ScriptableObject settings)
	{
		string baseURL = Environment.GetEnvironmentVariable ("GAME_SERVER_URL");
		if (settings == null || string.IsNullOrEmpty (baseURL))
			return;
		baseURL = baseURL.TrimEnd ('/');
		foreach (var field in settings.GetType ().GetFields ()) {
			string value = field.GetValue (settings) as string;
			if (field.FieldType == typeof(string) && value != null && field.Name != "serverBaseURL" && value.StartsWith (serverBaseURL))
				field.SetValue (settings, baseURL + value.Substring (serverBaseURL.Length));
		}
	}
}

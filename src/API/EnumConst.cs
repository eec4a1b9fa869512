/*
 * Shared vocabulary for the whole app: enums for UI states, alert styles, sound effects, trades,
 * scenes, screens and API results, plus constant strings for contest positions, view names and key
 * names, a few data structs and two callback contracts. Nothing here runs. Other code compares
 * against these values, so what matters is the text of each constant and the integer behind each
 * enum member. An enum member without an explicit value takes the previous value plus one,
 * starting at zero. Reordering or inserting members therefore changes the numbers that anything
 * kept or sent by number depends on.
 */
using UnityEngine;

/// <summary>
/// Members are numbered 0 to 13 in order. OKCancel (7) and OkCancel (8) are separate values, so a
/// check for one never matches the other.
/// </summary>
public enum AlertType
{
    NoInternet,
    Information,
    Confirmation,
    Question,
    Message,
    Default,
    OK,
    OKCancel,
    OkCancel,
    YesOrNo,
    WarningOk,
    Neutral,
    OneButton,
    toggle
}

public enum ArenaUiState
{
    LandingPage,
    Map,
    MyArenaList,
    MyArenaView,
    ZoneView,
    CardSelect,
    BattleView,
    WordLeaderboard,
    PowerUpScreen
}

public enum BattleStatus
{
    Won,
    Loss,
    Draw
}

public enum CardHunterState
{
    Map,
    ArView,
    CardCollection
}

public enum CardParameter
{
    skl,
    hnds,
    pow,
    strn,
    speed,
    /// <summary>
    /// skl to speed are 0 to 4 and None is 5, so default(CardParameter) is skl, not None.
    /// </summary>
    None
}
public enum CommonSortStatus
{
    Ascending,
    Descending,
    None,
}

/// <summary>
/// Values are explicit and have gaps: 0 and 3 to 9 have no member, so default(ContactusType) or a
/// cast from those numbers gives an unnamed value. TapHereToSelect sits at -1, below every other
/// member.
/// </summary>
public enum ContactusType
{
    TapHereToSelect = -1,
    GeneralInquiry = 1,
    Feedback = 2,
    ReportAProblem = 10,
    AccessIssue = 11,
    LoginIssue = 12,
    PurchaseIssue = 13,
    TechnicalIssue = 14,
    Cards=15,
    Rewards=16,
    StoreIssue=17,
    Coins=18,
    Packs=19,
    UserProfile=20,
    Tapjoy=21,
    Others=22,
    Inbox=23,
    none = 24
}

public enum CoverType
{
    baseCove,
    insertCover,
    none,
}

public enum CurrencyType
{
    Coins,
    XP,
}

public enum EHeaderType
{
    None,
    Token,
    Login,
    Generic,
    Basic,
    CardHunter
}

public enum EPackType
{
    Regular,
    BattlePacks,
    ContestPacks,
    OnboardingPacks,
    CardHunterPacks,
    BoxPacks
}

public enum ESocialNetworkType
{
    None,
    Facebook,
    Twitter,
    Instagram,
    GPlus
}

public enum ESoundEffect
{
    card_battle_vs,
    generic_swipe,
    generic_tap_held,
    packs_card_to_inventory,
    store_card_flip,
    level_Up,
    button_tap,
    claim_Reward,
    tab_tap,
    trade_card_select,
    store_pack_card_closing,
    home_launch,
    swipe_cards_album,
    leftmenu_Popup,
    generic_popup,
    generic_tab_2,
    card_Popup,
    pack_Purchase,
    coins_Purchase,
    claim_Coins,
    screen_Transition,
    box_Opening,
    trade_card_deSelect,
    special_Card,
    caseBreakerLive,
    baseCard_highlight,
    insertCard_highlight,
    card_add_to_player,
    card_movement,
    user_highlight,
    card_scroll,
    user_scroll,
    cards_reveal,
    cards_travel,
    caseBreaker_open,
    caseBreaker_completed,
    bounceEffect,
    tap_Box,
    tap_Pack,
    comboClip,
    swipe_Tutorials,
    filter_Open,
    filter_Close,
    trade_SlideUp,
    vip_Transition,
    achievementClaim,
    cardCollect,
    cardFall,
    cardLevitate,
    cardToSlot,
    cardError
}

public enum ETradeBigCardType
{
    Wishlist,
    HaveIt
}

public enum ETradeFilterType
{
    All, Alerts
}

public enum ETradeState
{
    /// <summary>
    /// pending starts at 1, so waiting is 2 and successful is 7. default(ETradeState) is 0 and
    /// matches no member.
    /// </summary>
    pending=1, waiting, Accpeted, Acknowledge, Rejected, Closed, successful
}

public enum ETradeType
{
    /// <summary>
    /// This is a plain enum, not [Flags], so All is its own value 2 rather than a combination of
    /// Open and Direct.
    /// </summary>
    Open=0,Direct,All,MoneyTrade
}

public enum E_CARDS_TAB
{
    All,
    Have,
    Need
}

public enum FilterType
{
    All,
    Collection,
    Contest,
    Trade,
    TradeNeedCard
}

public enum GameLoadingBarType
{
    AnalyticsInitilized,
    SKOperationsInitialized,
    SKOperationsFinished,
    LOGOImagesDownloaded,
    BannerImagesDownloaded,
    FirstLaunchAPICalls,
    Finished
}
public enum GameSaveType
{
    Local,
    Server,
    BackUp
}

/// <summary>
/// Contract for whatever handles cell selection in a table view. OnGetControllerData returns a
/// non-generic Hashtable, so callers read its values as object and must cast them.
/// </summary>
public interface ISelectCell {
    void OnSelectCell (TableViewCell selectedCell, bool isCellSelected);
    bool CanSelectCell(TableViewCell selectedCell);
    System.Collections.Hashtable OnGetControllerData ();
}

public enum NotificationType
{
    Trade,
    Contest,
    Chat,
    Social,
    Achievements
}

/// <summary>
/// Each position filter is a comma-separated list of position codes. running_back1 and
/// running_back2 hold identical text, as do wide_receiver1 and wide_receiver2. flex lists
/// running-back, wide-receiver and tight-end codes together. The *_pos strings below name the
/// lineup slots with matching names.
/// </summary>
public static class ContestsConst
{
    public const string quarter_back = "QB";
    public const string running_back1 = "FB,FB/RB,H/B,H/B/T,HB,RB,RB/ST,RB";
    public const string running_back2 = "FB,FB/RB,H/B,H/B/T,HB,RB,RB/ST,RB";
    public const string wide_receiver1 = "WR,WR/CB,WR/KR,WR/PR,WR/RB,WR/RS";
    public const string wide_receiver2 = "WR,WR/CB,WR/KR,WR/PR,WR/RB,WR/RS";
    public const string tight_end = "TE,TE/DT,TE/FB,TE/LS,TEW";
    public const string kicker = "K";
    public const string flex = "FB,FB/RB,H/B,H/B/T,HB,RB,RB/ST,RB/,WR,WR/CB,WR/KR,WR/PR,WR/RB,WR/RS,TE,TE/DT,TE/FB,TE/LS,TEW";
    public const string defense = "CB,CB/RS,CB/S,DB,DE,DE/LB,DL,DT,FS,ILB,LB,LB/DE,MLB,OLB,RS,S,SS";
    /// <summary>
    /// 15 * 60 is 900, which matches the 15-minute note when counted in seconds.
    /// </summary>
    public const int LOCK_TIME = 15 * 60; //15 mins

    public const string quarter_back_pos = "quarter_back";
    public const string running_back1_pos = "running_back1";
    public const string running_back2_pos = "running_back2";
    public const string wide_receiver1_pos = "wide_receiver1";
    public const string wide_receiver2_pos = "wide_receiver2";
    public const string tight_end_pos = "tight_end";
    public const string kicker_pos = "kicker";
    public const string flex_pos = "flex";
    public const string defense_pos = "defense";

    /// <summary>
    /// There are two sets of status text: upper-case RUNNING, COMPLETED and SCHEDULED, and the
    /// lower-case statuses below. Ordinary string comparison is case-sensitive, so scheduled and
    /// SCHEDULED are different values.
    /// </summary>
    public const string RUNNING = "RUNNING";
    public const string COMPLETED = "COMPLETED";
    public const string SCHEDULED = "SCHEDULED";
    public const string season_id = "season_id";
    public const string contest_id = "contest_id";
    public const string contest_id_leaderBoard = "contest_id_leaderBoard";
    public const string closed = "closed";
    public const string complete = "complete";
    public const string cancelled = "cancelled";
    public const string inprogress = "inprogress";
    public const string halftime = "halftime";
    public const string scheduled = "scheduled";
    public const string postponed = "postponed";
    public const string delayed = "delayed";
    public const string flexschedule = "flexschedule";
    public const string timetbd = "timetbd";
}
public static class LocalStatus
{
    /// <summary>
    /// A mutable static field shared by all code for the life of the app domain. It starts as null
    /// until some code assigns it.
    /// </summary>
    public static string collectionIdSelected = null;
}

public static class EldalixConstants
{
    /// <summary>
    /// Ends in a slash, so concatenating a view name gives a full path; for example,
    /// VIEWS_RESOURCES_PREFABS_PATH + HOME_VIEW is Prefabs/Views/HomePanel.
    /// </summary>
    public const string VIEWS_RESOURCES_PREFABS_PATH = "Prefabs/Views/";

    public const string ACCOUNT_CREATION_TEXT = "SIGN INTO YOUR ACCOUNT";
    public const string CREATE_ACCOUNT_TEXT = "CREATE AN ACCOUNT";
    public const string FORGOT_PASSWORD = "FORGOT PASSWORD";

    public const string HOME_VIEW = "HomePanel";
    public const string ALBUM_VIEW = "AlbumPanel";
    public const string TRADE_VIEW = "TradeViewPanel";
    public const string STORE_VIEW = "StorePanel";
    public const string INVENTORY_VIEW = "InventoryPanel";
    public const string CONTEST_VIEW = "ContestPanel";
    public const string PACKWARS_VIEW = "PackWarViewPanel";
    public const string PROFILE_VIEW = "ProfilePanel";
    public const string INBOX_VIEW = "InboxPanel";
    public const string SOCIAL_VIEW = "SocialPanel";
    public const string ACHIEVEMENTS_VIEW = "AchievementsPanel";
    public const string SETTINGS_VIEW = "SettingsPanel";
    public const string NEWS_VIEW = "NewsFeedPanel";
    public const string CASEBREAKER_VIEW = "CaseBreakerPanel";
    public const string ARENA_VIEW = "ArenaPanelView";
    public const string CARDHUNTER_VIEW = "cardHunterView";
    /// <summary>
    /// The key strings, not the constant names, are the actual keys; SelectedHelmeyUrl, for
    /// instance, holds the text SelectedHelmetUrl. If a string changes, anything already keyed by
    /// the old text no longer matches.
    /// </summary>
    public const string EmailIdKey = "EmailId";
    public const string PasswordKey = "Password";
    public const string LastNameKey = "LastName";
    public const string FirstNameKey = "FirstName";
    public const string NICK_NAME_KEY = "NickName";
    public const string LOGIN_KEY = "IsLoggedIn";
    /// <summary>
    /// The logged-in flag value is the string TRUE, not a bool.
    /// </summary>
    public const string LOGIN_STATUS = "TRUE";
    public const string SelectedPlayerKey = "SelectedPlayer";
    public const string SelectedTeamKey = "SelectedTeam";
    public const string SelectedTeamLogoUrl = "SelectedTeamLogoUrl";
    public const string SelectedHelmeyUrl = "SelectedHelmetUrl";

    public const string AVAILABLE_SOON = "Available soon!";
    public const string AVAILABLE_NOW = "Available now!";
    public const string AVAILABLE_IN = "Available in";

    public const string PLAYER_SELECTION_PANEL_TITLE = "CHOOSE YOUR FAVOURITE PLAYER";
    public const string TEAM_SELECTION_PANEL_TITLE = "ChooseYourFavTeam";

    public const string COLLECTION_IMAGE_KEY = "CollectionImage";
    public const string COLLECTION_ID_KEY = "CollectionId";
    public const string COLLECTION_NAME_KEY = "CollectionName";
    public const int SOCIAL_ALLUSERS_LIMIT = 200;

    public const string TEMP_TOKEN = "Bearer YOUR_TEMP_TOKEN";

    public const string ONBOARDPOPUP = "ONBOARDPOPUP";
    
    public const string TRADE_PREFFERED_CARDS = "preferredCards";
    public const string TRADE_PROPOSED_CARDS = "proposedCards";
    public const string LOAD_TAB = "loadTab";
    public const string DATA = "Data";
    /// <summary>
    /// Uses Unity rich-text color tags and \n breaks, so it shows as intended only in a text
    /// component with rich text enabled.
    /// </summary>
    public const string ONBOARDING_REGISTER_POPUP_DESC = "THIS SECTION IS ONLY FOR \n<color=#F7C903FF>REGISTERED USERS</color>\nSIGN UP NOW TO GET\nFULL ACCESS!!";
    public const string ONBOARDING_GUEST_POPUP_DESC = "SIGN UP TO GET\n<color=#F7C903FF>5000 COINS</color>\n& FULL ACCESS";

    public const string IOS_URL = "App Store: https://appstore.example/developer/example-studio";
    public const string ANDROID_URL = "Play Store: https://playstore.example/developer?id=ExampleStudio";

    public const string DEFAULT_ALERT_DESCRIPTION = "Under Maintenance";
}

public enum EldalixSN
{
    Eldalix_FB,
    Eldalix_Twitter,
    Eldalix_GPlus,
    Eldalix_Instagram
}

/// <summary>
/// A value type, so assigning or passing it copies every field. In a default instance the ints are
/// 0 and the strings are null.
/// </summary>
public struct PlayerCardData
{   
    public int mainID;
    public string productID;
    public string playerID;
    public string playerName;
    public string year;
    public string teamCodeID;
    public string cardSetID;
    public string cardSetName;
    public string player_position;
    public string player_global_id;
    public int album_name;
    public int team_ID;
}

public enum PowerType
{
    bars,
    jucs,
    boost
}

public enum PurchaseType
{
    IAP,
    Coins
}

/// <summary>
/// None is -1, below VeryHigh at 0, so None comes first when ordering by numeric value.
/// </summary>
public enum QueuePriority
{
    None = -1,
    VeryHigh, /* 0 */
    High, /* 1 */
    Medium, /* 2 */
    Low /* 3 */
}

namespace API
{
    /// <summary>
    /// Takes no arguments and returns nothing. A multicast instance runs every attached handler in
    /// order.
    /// </summary>
    public delegate void OnSKOperationsCompleted();

    public enum APIStatus
    {
        /// <summary>
        /// Most results pair a success with the failure right after it, e.g. USER_DETAILS_SUCCESS 2
        /// and USER_DETAILS_FAILED 3. The trade members from 17 on are single actions with no
        /// paired failure.
        /// </summary>
        NONE,
        NO_INTERNET,                    /* 1 */
        USER_DETAILS_SUCCESS,           /* 2 */
        USER_DETAILS_FAILED,            /* 3 */
        DOWNLOAD_GAMEINFO_SUCCESS,      /* 4 */
        DOWNLOAD_GAMEINFO_FAILED,       /* 5 */
        ADD_USER_SUCCESS,               /* 6 */
        ADD_USER_FAILED,                /* 7 */
        UPLOAD_SESSION_SUCCESS,         /* 8 */
        UPLOAD_SESSION_FAILED,          /* 9 */
        DOWNLOAD_SESSION_SUCESS,        /* 10 */
        DOWNLOAD_SESSION_FAILED,        /* 11 */
        READYTO_LAUNCH_GAME,            /* 12 */
        IMAGE_VERSIONS_DOWNLOAD_SUCCESS,/* 13 */
        IMAGE_VERSIONS_DOWNLOAD_FAILED, /* 14 */
        SEND_SUPPORT_MAIL_SUCCESS,      /* 15 */
        SEND_SUPPORT_MAIL_FAILED,       /* 16 */

        CREATE_TRADE,                   /* 17 */
        GET_TRADES_LIST,                /* 18 */
        SEND_OFFER,                     /* 19 */
        ACCEPT_TRADE,                   /* 20 */
        CANCEL_TRADE                    /* 21 */
    }

    public enum ELoginType
    {
        None,
        Email,
        Social,
        Guest
    }
}

public enum ScoreType
{
    Box,
    Cards,
    Coins,
    Xp,
    Level,
    Packs,
    Trades,
    Achievements
}

public enum ScreenId
{
    Home,
    Profile,
    Album,
    Social,
    Store,
    Trade,
    CaseBreaker,
    Packwars,
    Arena,
    Inventory,
    SocialForum,
    Inbox,
    CardHunterUnity,
    Settings,
    CardHunterIOS,
    /// <summary>
    /// Home through CardHunterIOS run 0 to 14, None is set to 15, and Contest follows at 16.
    /// </summary>
    None=15,
    Contest
}
public enum SceneType
{
    None = -1,
    Video,
    Launch,
    Transition,
    LoginScene,
    HomeScene,
    ProfileScene,
    AlbumScene,
    SocialScene,
    StoreScene,
    TradeScene,
    CaseBreakerScene,
    PackwarScene,
    ArenaScene,
    InventoryScene,
    InboxScene,
    CardHunterUnity = 16,
    /// <summary>
    /// Values do not follow declaration order. InboxScene is 14, then CardHunterUnity 16,
    /// SettingsScene 15 and ContestScene 17, so 15 names SettingsScene even though it is listed
    /// later.
    /// </summary>
    SettingsScene = 15,
    ContestScene = 17
}

public enum SocialFriendType
{
    None,
    Friend,
    Follower,
    Following,
    Block
}

public enum SocialTab
{
    AllUsers,
    Friends,
    Followers,
    Following,
    PrivateChat,
    CommunityChat
}

public enum StageIndex
{
    /// <summary>
    /// Starts at 1, so default(StageIndex) is 0, which has no name.
    /// </summary>
    STAGEONE = 1,
    STAGETWO = 2,
    STAGETHREE = 3,
    STAGEFOUR = 4
}

public enum State
{
    CardSelect = 0,
    DuplicateCardSelect = 1,
    CardConfirm = 2
}

public enum StoreItemType
{
    Coins,
    Boxes,
    Packs,
    VIP
}

/// <summary>
/// [System.Serializable] lets Unity serialize this struct inside a component field, so steps can be
/// set up in the Inspector. highlightitems holds Canvas references and is null until assigned.
/// </summary>
[System.Serializable]
public struct TutorialStep
{
    public Vector3 position;
    public Vector3 handDirection;
    public string info;
    public Vector3 handPosition;
    public Canvas[] highlightitems;
}

public enum TutorialState
{
    PackSelect,
    CardSelect,
    ParamterSelect,
    CardConfirm,
    SecoundCardConfirm
}

/// <summary>
/// Builds a flat snapshot of a user's profile, score counts, language and device settings in one
/// pass from a UserDetailsResponseModel plus session flags. Its yes/no flags isVip and isGuestUser
/// are stored as "YES"/"NO" strings rather than booleans.
/// </summary>
class BrandKinesisUserInfo {
	public string appuID;
	public string email;
	public string lastName;
	public string firstName;
	public string phone;
	public string userName;
	public string token;
	public string facebookID;
	public string twitterID;
	public string googleplusID;
	public string instagramID;
	public string favoriteTeam;
	public int level;
	public int cardsCount;
	public int tradesCount;
	public int friendsCount;
	public int followersCount;
	public int followingCount;
	public int coins;
	public string userType;
	public string isVip;
	public int currentXp;
	public string teamId;
	public string isGuestUser;
	public string participationInForumchat;
	public string participationInPrivatechat;
	public int seasonalPosition;
	public bool notificationStatus;
	public int sleevesCover;
	public int hardCovers;
	public string language;
	public string advertisingId;


	/// <summary>
	/// The constructor does not assign phone, the social IDs, seasonalPosition or the chat
	/// participation fields, so they keep their default values.
	/// </summary>
	public BrandKinesisUserInfo (UserDetailsResponseModel userDetails, string token, bool isVip, bool isRegisteredUser, bool isLogout, string language) {
		if (isRegisteredUser) {
			this.appuID = userDetails.user_id;
		}

		// This check runs after the registered-user branch, so a logout always leaves appuID
		// empty. An unregistered user who is not logging out keeps it null.
		if (isLogout) {
			this.appuID = string.Empty;
		}

		this.email = userDetails.email_id;
		this.lastName = userDetails.last_name;
		this.firstName = userDetails.first_name;
		this.userName = userDetails.nick_name;
		this.token = token;
		this.sleevesCover = userDetails.combo.b_cvrs;
		this.hardCovers = userDetails.combo.i_cvrs;
		// advertisingId and notificationStatus are read from other managers at construction time,
		// so later changes there are not reflected.
		this.advertisingId = AnalyticsManager.advertisingId;
		this.isGuestUser = !isRegisteredUser ? "YES" : "NO";
		this.favoriteTeam = userDetails.fav_team;
		this.level = userDetails.score.level;
		this.cardsCount = userDetails.score.cards;
		this.tradesCount = userDetails.score.trades;
		this.friendsCount = userDetails.friends;
		this.followersCount = userDetails.followers;
		this.followingCount = userDetails.following;
		this.coins = userDetails.score.coins;
		this.userType = userDetails.status;
		this.currentXp = userDetails.score.xp_points;
		this.teamId = userDetails.team_id;
		this.isVip = isVip == true ? "YES" : "NO";
		this.language = language;
		this.notificationStatus = NotificationManager.Instance.IsNotificationEnabled;
	}



}

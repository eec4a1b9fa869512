// The device user's saved info (the old user service's id and profile names) and the JSON keys
// that the user and score requests send.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The user that the old user service registered for this device, saved as JSON in
/// AppConfig.UserInfoPath (a plain file, which the sign-up screen deletes on a new login).
/// </summary>
[Serializable]
public class UserInfo
{
	public string udid;
	public string defaultProfileName;
	public string ProfileName;

	public static void Write (UserInfo userInfo)
	{
		string path = AppConfig.Instance.UserInfoPath;
		Directory.CreateDirectory (Path.GetDirectoryName (path));
		File.WriteAllText (path, JsonUtility.ToJson (userInfo));
	}

	/// <summary>
	/// The saved info, or an empty one when none is saved.
	/// </summary>
	public static UserInfo Read ()
	{
		string path = AppConfig.Instance.UserInfoPath;
		if (File.Exists (path)) {
			UserInfo userInfo = JsonUtility.FromJson<UserInfo> (File.ReadAllText (path));
			if (userInfo != null) {
				return userInfo;
			}
		}
		return new UserInfo ();
	}
}

/// <summary>
/// The key under which the user and purchase requests send their attributes (as JSON text).
/// </summary>
public static class UserRequestKeys
{
	public const string attributes = "attributes";
}

/// <summary>
/// The keys of the user details' attributes, as UserDetailsResponseModel names them.
/// </summary>
public static class UserDetailsRequestKeys
{
	public const string device_token = "device_token";
	public const string email_id = "email_id";
	public const string fav_team = "fav_team";
	public const string first_name = "first_name";
	public const string last_name = "last_name";
	public const string nick_name = "nick_name";
	public const string on_boarding = "on_boarding";
	public const string on_boarding_stage = "on_boarding_stage";
	public const string on_boarding_step_count = "on_boarding_step_count";
	public const string profile_picture = "profile_picture";
	public const string source = "source";
	public const string team_id = "team_id";
}

/// <summary>
/// The keys of the score's fields, as Score names them.
/// </summary>
public static class ScoreKeys
{
	public const string level = "level";
}

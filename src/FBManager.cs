using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Facebook login for the social networking manager. SetScreen starts the login for the screen that
/// asked; the answer reaches that screen's signUp callback: a FacebookUserInfo, or null when the login
/// is cancelled.
/// </summary>
public class FBManager
{
	public FacebookUserInfo userInfo;
	public List<FacebookUserInfo> FriendUserFacebookInfos = new List<FacebookUserInfo> ();

	public void Init ()
	{
	}

	public void SetScreen (object screen, bool isLoginScreen)
	{
		SignIn.SignInService.LogIn ("FACEBOOK", (account) => {
			userInfo = account == null ? null : new FacebookUserInfo {
				id = account.Id, firstName = account.FirstName, lastName = account.LastName,
				email = account.Email, authToken = account.Token, fbAT = account.Token
			};
			SignUpScreen signUpScreen = screen as SignUpScreen;
			if (signUpScreen != null && signUpScreen.signUp != null)
				signUpScreen.signUp (ESocialNetworkType.Facebook, userInfo);
		});
	}

	public void Logout ()
	{
		userInfo = null;
	}

	/// <summary>Sharing goes to the Facebook share dialog, which is not on these machines.</summary>
	public void Share (string link, string title, string description, string sharelink)
	{
		Debug.Log ("Facebook share: " + link);
	}

	public Texture getProfilePic ()
	{
		return null;
	}
}

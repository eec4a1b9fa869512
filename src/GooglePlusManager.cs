using UnityEngine;

/// <summary>
/// Google sign-in for the social networking manager. Login answers the screen's signUp callback with an
/// SNUserInfo, or null when the sign-in is cancelled.
/// </summary>
public class GooglePlusManager
{
	public SNUserInfo sninfo;

	public void Init ()
	{
	}

	public void Login (object screen, bool isLoginScreen)
	{
		SignIn.SignInService.LogIn ("GOOGLE", (account) => {
			sninfo = account == null ? null : new SNUserInfo {
				id = account.Id, firstName = account.FirstName, lastName = account.LastName,
				email = account.Email, authToken = account.Token
			};
			SignUpScreen signUpScreen = screen as SignUpScreen;
			if (signUpScreen != null && signUpScreen.signUp != null)
				signUpScreen.signUp (ESocialNetworkType.GPlus, sninfo);
		});
	}

	public void Logout ()
	{
		sninfo = null;
	}

	public void SetProfile (string str)
	{
	}
}

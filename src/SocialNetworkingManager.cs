/*
 * Forwards social login, logout, sharing and profile requests to one of three static provider
 * managers, chosen by currentActiveSN. Only the Facebook and Google Plus branches act. Facebook
 * handles sharing, login, logout, user details, friends and the profile picture. Google Plus
 * handles login, logout, setting the profile and user details. The Twitter and Instagram branches
 * are empty. The instance survives scene loads and is located once with FindObjectOfType. Methods
 * that return data give null whenever the active network has no handler.
 */
using System.Collections.Generic;
using UnityEngine;


public class SocialNetworkingManager : MonoBehaviour
{
    public enum LoginStatusCode { LoggingOut = 0, NotLoggedIn = 1, LoggedIn = 2, UserCancelled = 3, WaitingForConnection = 4, Initialized = 5 }
    
    public enum ESocialNetworkType
    {
        Facebook = 0, 
        Twitter, 
        Instagram, 
        GPlus
    }

    /// <summary>
    /// Returned by getFriends as stored; it starts null.
    /// </summary>
    protected Dictionary<string, object> FriendsList;
    /// <summary>
    /// Provider managers are static, so every instance shares them and they are created with the
    /// class.
    /// </summary>
    public  static FBManager    paninifb        = new FBManager();
    public static TwitterManager   paninitwitter  = new TwitterManager();
    public static GooglePlusManager paninigplus = new GooglePlusManager();
    public LoginStatusCode      status;
    /// <summary>
    /// Returned by gerUserDetails; this is separate from the provider data that getUserDetails
    /// returns.
    /// </summary>
    protected SNUserInfo        userInfo = new SNUserInfo();
    /// <summary>
    /// True only on LAN or carrier reachability; assigning a value has no effect.
    /// </summary>
    protected static bool       Connected
    {
        get
        {
            return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
        }
        set
        {
        }
    }
    public EldalixSN  currentActiveSN;

    #region Singleton
    private static SocialNetworkingManager _instance = null;
        public static SocialNetworkingManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<SocialNetworkingManager>();

                return _instance;
            }
        }
    #endregion

    public SNUserInfo gerUserDetails()
    {
        return userInfo;
    }
    public Dictionary<string, object> getFriends()
    {
        return FriendsList;
    }

    #region Life Cycle Methods

    //********************************
    // called on script load.
    //********************************
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    #endregion

    /// <summary>
    /// Only Facebook shares; other networks ignore the call.
    /// </summary>
    public void Share(string link, string title, string description, string sharelink)
    {
        switch (currentActiveSN)
        {
            case EldalixSN.Eldalix_FB:
                {
                    paninifb.Share(link, title, description, sharelink);
                }
                break;
            case EldalixSN.Eldalix_Twitter:
                {
                }
                break;
            case EldalixSN.Eldalix_GPlus:
                {
                }
                break;
            case EldalixSN.Eldalix_Instagram:
                {
                }
                break;
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Only Google Plus accepts a profile string.
    /// </summary>
    public void SetProfile(string str)
    {
        switch (currentActiveSN)
        {
            case EldalixSN.Eldalix_FB:
                {
                }
                break;
            case EldalixSN.Eldalix_Twitter:
                {
                }
                break;
            case EldalixSN.Eldalix_GPlus:
                {
                    paninigplus.SetProfile(str);
                }
                break;
            case EldalixSN.Eldalix_Instagram:
                {
                }
                break;
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Facebook is initialized and then given the screen; Google Plus is initialized and then logs
    /// in. Other networks, including any value outside the four listed, do nothing.
    /// </summary>
    public void Login(object screen, bool isLoginScreen)
	{
        switch (currentActiveSN)
        {
            case EldalixSN.Eldalix_FB:
                {
                    paninifb.Init();
                    paninifb.SetScreen(screen, isLoginScreen);
                }
                break;
            case EldalixSN.Eldalix_Twitter:
                {
                }
                break;
            case EldalixSN.Eldalix_GPlus:
                {
                    paninigplus.Init();
                    paninigplus.Login(screen, isLoginScreen);
                }
                break;
            case EldalixSN.Eldalix_Instagram:
                {
                break;
            }
        }
    }

 

    /// <summary>
    /// Facebook and Google Plus log out; other networks do nothing.
    /// </summary>
    public void Logout()
    {
        switch (currentActiveSN)
        {
            case EldalixSN.Eldalix_FB:
                {
                    paninifb.Logout();
                }
                break;
            case EldalixSN.Eldalix_Twitter:
                {
                }
                break;
            case EldalixSN.Eldalix_GPlus:
                {
                    paninigplus.Logout();
                }
                break;
            case EldalixSN.Eldalix_Instagram:
                {
                }
                break;
            default:
                {
                    break;
                }
        }
    }


    /// <summary>
    /// Returns the active provider's own user object, Facebook userInfo or Google Plus sninfo, not
    /// this class's userInfo; other networks get null.
    /// </summary>
    public object getUserDetails()
    {
        switch (currentActiveSN)
        {
            case EldalixSN.Eldalix_FB:
                {
                    return paninifb.userInfo;
                }
            case EldalixSN.Eldalix_Twitter:
                {
                }
                break;
            case EldalixSN.Eldalix_GPlus:
                {
                    return paninigplus.sninfo;
                }
            case EldalixSN.Eldalix_Instagram:
                {
                }
                break;
            default:
                {
                    break;
                }
        }

        return null;
    }


    /// <summary>
    /// Only Facebook supplies friend data.
    /// </summary>
    public object getFriendsInfo()
    {
        switch (currentActiveSN)
        {
            case EldalixSN.Eldalix_FB:
                {
                    return paninifb.FriendUserFacebookInfos;  
                }
            case EldalixSN.Eldalix_Twitter:
                {
                }
                break;
            case EldalixSN.Eldalix_GPlus:
                {
                }
                break;
            case EldalixSN.Eldalix_Instagram:
                {
                }
                break;
            default:
                {
                    break;
                }
        }
        return null;
    }


    /// <summary>
    /// Only a Facebook picture is converted. The sprite covers the 256 by 256 region from the
    /// texture's bottom-left corner, with its pivot at the centre and 100 pixels per unit. Null is
    /// returned when there is no texture or it is not a Texture2D.
    /// </summary>
    public Sprite getProfilePic()
	{
		Texture2D tx = null;

		switch (currentActiveSN)
		{
			case EldalixSN.Eldalix_FB:
				{
					tx = paninifb.getProfilePic() as Texture2D;
				}
				break;
			case EldalixSN.Eldalix_Twitter:
				{
				}
				break;
			case EldalixSN.Eldalix_GPlus:
				{
				}
				break;
			case EldalixSN.Eldalix_Instagram:
				{
				}
				break;
			default:
				{
					break;
				}
		}

		Sprite spriteFromTex = null;
		if (tx != null)
		{
			spriteFromTex = Sprite.Create(tx, new Rect(0, 0, 256, 256), new Vector2(0.5f, 0.5f), 100);
		}

		return spriteFromTex;
	}
}


/// <summary>
/// Plain record of a signed-in user's details and credentials.
/// </summary>
public class SNUserInfo
{
    public string id;
    public string firstName;
    public string lastName;
    public string email;
    public string gender;
    public string contactno;
    public Texture profilePicture;
    public string profilePicURL;
    public string authToken;
    public string secret;
}

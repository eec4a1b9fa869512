/*
 * Runs the sign-up screen. It checks and submits the email/password form through the API handler,
 * and it handles Facebook and Google sign-in, which can end on a nickname panel or move to another
 * scene. SocialNetworkingSingUp saves the network type, the social profile and the login type in
 * fields, and SaveButtonAction and LoadHomeView read them later. The encrypted token file at
 * TokenPath is read to pick up a guest id and is rewritten after a successful sign-up. FixedUpdate
 * handles placeholders, live warnings and shifting the panel above the on-screen keyboard, using
 * the placeholder texts and parent references that Start caches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using API;
using DG.Tweening;
using SendBird.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using P31RestKit;
using static API.APIHandler;

/// <summary>
/// Expected to sit under a LaunchScreen object: Start reads that parent component and the Canvas
/// above its top panel, and later methods use both without null checks.
/// </summary>
public class SignUpScreen : MonoBehaviour
{
    public GameObject go_SignUpPanel;
    public GameObject go_NickNamePanel;
    /// <summary>
    /// An Animator on the profile picture despite the name. It starts disabled. SaveButtonAction
    /// enables it when no picture is set, and choosing a picture or focusing the nickname field
    /// disables it again.
    /// </summary>
    public Animator go_ProfilePicImage;

    public InputField firstNameInputField;
    public InputField lastNameInputField;
    public InputField emailInputField;
    public InputField passwordInputField;
    public InputField confirmPasswordInputField;
    public InputField nickNameInputField;

    public Text titleText;
    public Text warningText;
    public Text nickNameWarningText;

    public Image profileImage;

    /// <summary>
    /// Scene-authored placeholder texts, captured in Start. FixedUpdate blanks a field's live
    /// placeholder while it is focused and writes these back once the field is unfocused and empty.
    /// </summary>
    string str_PlaceHolderTextForFirstNameField;
    string str_PlaceHolderTextForLastNameField;
    string str_PlaceHolderTextForEmailField;
    string str_PlaceHolderTextForPasswordField;
    string str_PlaceHolderTextForConfirmPassword;
    string str_PlaceHolderTextForNickName;

    /// <summary>
    /// Text components of each field's placeholder, fetched once in Start so FixedUpdate can edit
    /// them every tick.
    /// </summary>
    Text firstNamePlaceHolderText;
    Text lastNamePlaceHolderText;
    Text emailPlaceHolderText;
    Text passwordPlaceHolderText;
    Text confirmPasswordPlaceHolderText;
    Text nickNamePlaceHolderText;

    LaunchScreen launchScreenObj;

    /// <summary>
    /// Set by SocialNetworkingSingUp only when the server reports a Guest-sourced account with a
    /// nickname. SaveButtonAction then passes it to LoadHomeView, and only the Social value does
    /// anything there.
    /// </summary>
    ELoginType loginType;
    ESocialNetworkType socialNetworkType;
    /// <summary>
    /// Holds the FacebookUserInfo or SNUserInfo from the last social sign-up. LoadHomeView casts it
    /// back with 'as', so a type that does not match the network gives null.
    /// </summary>
    object userSocialData;

    public delegate void SignUp(ESocialNetworkType type, object info);
    /// <summary>
    /// Start adds SocialNetworkingSingUp to this delegate with +=, so invoking it with a network
    /// type and profile object runs the social sign-up path.
    /// </summary>
    public SignUp signUp;

    /// <summary>
    /// Canvas that holds the top panel, passed to GetScreenRect in moveKeyBoardUp.
    /// </summary>
    Canvas canvasUI;
    GameManager gameManager;

    void Start()
    {
        AnalyticsManager.FirePage("SIGNUP");
        AnalyticsManager.FireActivity("signUp");

        gameManager = GameManager.getInstance();
        // Keeps the profile-picture animation off until SaveButtonAction finds no picture chosen.
        go_ProfilePicImage.enabled = false;

        signUp += SocialNetworkingSingUp;

        gameManager.stopLoadingSpinner();

        firstNamePlaceHolderText = firstNameInputField.placeholder.GetComponent<Text>();
        lastNamePlaceHolderText = lastNameInputField.placeholder.GetComponent<Text>();
        emailPlaceHolderText = emailInputField.placeholder.GetComponent<Text>();
        passwordPlaceHolderText = passwordInputField.placeholder.GetComponent<Text>();
        confirmPasswordPlaceHolderText = confirmPasswordInputField.placeholder.GetComponent<Text>();
        nickNamePlaceHolderText = nickNameInputField.placeholder.GetComponent<Text>();

        // Start runs before the first FixedUpdate, so these reads get the authored placeholder
        // text before anything blanks it.
        str_PlaceHolderTextForFirstNameField = firstNamePlaceHolderText.text;
        str_PlaceHolderTextForLastNameField = lastNamePlaceHolderText.text;
        str_PlaceHolderTextForEmailField = emailPlaceHolderText.text;
        str_PlaceHolderTextForPasswordField = passwordPlaceHolderText.text;
        str_PlaceHolderTextForConfirmPassword = confirmPasswordPlaceHolderText.text;
        str_PlaceHolderTextForNickName = nickNamePlaceHolderText.text;

        go_NickNamePanel.SetActive(false);
        warningText.gameObject.SetActive(false);

        // The parent must carry a LaunchScreen. The canvas is taken from the parent of that
        // screen's top panel.
        launchScreenObj = transform.parent.GetComponent<LaunchScreen>();
        canvasUI = launchScreenObj.topPanel.gameObject.transform.parent.GetComponent<Canvas>();

        UIManager.Instance.SetNavigationalTopPanel(launchScreenObj.topPanel);
        UIManager.Instance.SetNavigationalTopCanvas(launchScreenObj.topPanel.transform.parent);

        // Removes any stored achievement info when the sign-up screen opens. The File.Exists guard
        // skips the call when there is nothing to delete.
        if (File.Exists(AppConfig.Instance.AchievementInfoPath))
        {
            File.Delete(AppConfig.Instance.AchievementInfoPath);
        }
    }

    public void ExistingUserButtonAction()
    {
        // File.Delete does nothing when the file is absent, but it throws if the directory in the
        // path does not exist.
        File.Delete(AppConfig.Instance.LinkTokenPath);

        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        gameManager.startLoadingSpinner(launchScreenObj.topPanel.transform.parent);
        LoadLoginScreen(true);
    }

    /// <summary>
    /// Clears the stored token and user-info files, shows the LaunchScreen panel again, optionally
    /// hands off to its existing-user flow, and then destroys this screen.
    /// </summary>
    void LoadLoginScreen(bool isExistingUser)
    {
        File.Delete(AppConfig.Instance.TokenPath);
        File.Delete(AppConfig.Instance.UserInfoPath);

        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        launchScreenObj.go_LaunchScreenPanel.SetActive(true);
        if (isExistingUser)
        {
            launchScreenObj.ExistingUserButtonAction();
        }
        // Destroy takes effect at the end of the frame, so code that runs after LoadLoginScreen in
        // the same call can still read this component's fields.
        Destroy(gameObject);
    }

    public void SignUpButtonAction()
    {
        string passwordValidationInfo = string.Empty;
        // Moves the warning label to a fixed anchored position before any message can be shown.
        warningText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -382);

        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        // The && chain short-circuits: ValidatePassword runs only for a non-empty password, and
        // IsValidEmail only for a non-empty email. Every condition must hold before a request is
        // sent.
        if (!firstNameInputField.text.Equals(string.Empty) && !lastNameInputField.text.Equals(string.Empty) &&
            !passwordInputField.text.Equals(string.Empty) && ValidatePassword(passwordInputField.text, out passwordValidationInfo) && 
            !confirmPasswordInputField.text.Equals(string.Empty) && confirmPasswordInputField.text.Equals(passwordInputField.text) &&
            !emailInputField.text.Equals(string.Empty) && IsValidEmail(emailInputField.text)
            )
        {
            GameManager.getInstance().startLoadingSpinner(launchScreenObj.topPanel.transform.parent);

            var apiHandler = gameManager.apiHandler;
            RegisterModel model = new RegisterModel
            {
                firstName = firstNameInputField.text,
                secondName = lastNameInputField.text,
                email = emailInputField.text,
                password = passwordInputField.text
            };

            // If a stored token carries a guest id, the id is attached to the registration
            // request.
            if(File.Exists(AppConfig.Instance.TokenPath))
            {
                string str_TokenJson = FileEncryptor.Read(AppConfig.Instance.TokenPath);

                TokenModel tokenModel = JsonUtility.FromJson<TokenModel>(str_TokenJson);
                if(!string.IsNullOrEmpty(tokenModel.guestId))
                {
                    model.guestId = tokenModel.guestId;
                }
            }

            apiHandler.RegisterUser(model, true,(bool isSuccess) => 
            {
                // The result may arrive off Unity's main thread, and UI and scene objects may only
                // be touched on the main thread, so all handling is queued through the dispatcher.
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (isSuccess)
                    {
                    
                        // Reads the token file, sets isSignedUp and writes it back encrypted
                        // before returning to the launch screen.
                        string str_TokenJson = FileEncryptor.Read(AppConfig.Instance.TokenPath);
                        TokenModel tokenModel = JsonUtility.FromJson<TokenModel>(str_TokenJson);
                        tokenModel.isSignedUp = true;
                        FileEncryptor.Write(AppConfig.Instance.TokenPath, JsonUtility.ToJson(tokenModel));
                        LoadLoginScreen(true);

                        // Runs after LoadLoginScreen has called Destroy. The destruction is
                        // deferred, so emailInputField.text is still readable here.
                        Dictionary<string, object> analyticsData = new Dictionary<string, object>();
                        analyticsData.Add("SignUpThrough", "Email");
                        analyticsData.Add("Email", emailInputField.text);
                        analyticsData.Add("Status", "Success");
                        AnalyticsManager.FireAnalyticsEvent("SignUp", analyticsData);
                    
                    }
                    else
                    {
                        Dictionary<string, object> analyticsData = new Dictionary<string, object>();
                        analyticsData.Add("SignUpThrough", "Email");
                        analyticsData.Add("Email", emailInputField.text);
                        analyticsData.Add("Status", "Fail");
                        AnalyticsManager.FireAnalyticsEvent("SignUp", analyticsData);
                    }
                    // The spinner started before the request is stopped on both success and
                    // failure.
                    GameManager.getInstance().stopLoadingSpinner();
                });
            });
        }
        else
        {
            // The first failing rule sets the message, in this order: email, password, confirm
            // empty, mismatch, names. For example, with a valid email and passwords but an empty
            // last name, the first four tests pass and the last branch shows MandatoryFields.
            if(emailInputField.text.Equals(string.Empty) || !IsValidEmail(emailInputField.text))
            {
                warningText.gameObject.SetActive(true);
                warningText.text = LocalizationManager.Instance.GetText("ValidEmail");
            }
            else if(!ValidatePassword(passwordInputField.text, out passwordValidationInfo))
            {
                // For an empty password, ValidatePassword returns false with its own "should not
                // be empty" text, so that case is reported here and not by the final branch.
                warningText.gameObject.SetActive(true);
                warningText.text = passwordValidationInfo;
            }
            else if (confirmPasswordInputField.text.Equals(string.Empty))
            {
                warningText.gameObject.SetActive(true);
                warningText.text = LocalizationManager.Instance.GetText("keyConfirmPassword");
            }
            else if (!passwordInputField.text.Equals(confirmPasswordInputField.text))
            {
                warningText.gameObject.SetActive(true);
                warningText.text = LocalizationManager.Instance.GetText("PasswordNotMatch");
            }
            else if (firstNameInputField.text.Equals(string.Empty) || lastNameInputField.text.Equals(string.Empty) ||
                    emailInputField.text.Equals(string.Empty) || passwordInputField.text.Equals(string.Empty) ||
                    confirmPasswordInputField.text.Equals(string.Empty))
            {
                warningText.gameObject.SetActive(true);
                warningText.text = LocalizationManager.Instance.GetText("MandatoryFields");
            }
        }
    }

    public void CancelButtonAction(bool isExistingUser = false)
    {
        // Leaves for the home scene with no payload, without touching the token files.
        gameManager.sceneController.SwitchScene(SceneType.HomeScene, null);
    }

    /// <summary>
    /// Confirms the nickname step shown after a social sign-up. A nickname and a non-empty
    /// profile_picture in the cached user details are both required before LoadHomeView runs.
    /// </summary>
    public void SaveButtonAction()
    {
        // SocialNetworkingSingUp writes the network's picture URL into this same field when the
        // profile has a picture.
        string str_Source = GameManager.getInstance().dataHandler.GetLatestUserDetails().profile_picture;
        if (nickNameInputField.text.Equals(string.Empty))
        {
            nickNameWarningText.gameObject.SetActive(true);
            nickNameWarningText.text = LocalizationManager.Instance.GetText("NicknameShouldNotBeEmpty");
            // Stops the spinner when the nickname is empty, then shows a warning.
            GameManager.getInstance().stopLoadingSpinner();
        }
        else if (string.IsNullOrEmpty(str_Source))
        {
            nickNameWarningText.gameObject.SetActive(true);
            // Starts the profile-picture animation and shows the ChooseAvatarImage warning.
            go_ProfilePicImage.enabled = true;
            nickNameWarningText.text = LocalizationManager.Instance.GetText("ChooseAvatarImage");
        }
        else
        {
            LoadHomeView(loginType, socialNetworkType);
        }
    }

    /// <summary>
    /// Sends the nickname, social names and current onboarding values to the server, then stores
    /// them locally and opens the home scene. Only the Social login type with Facebook or GPlus
    /// sends anything.
    /// </summary>
    void LoadHomeView(ELoginType _Type, ESocialNetworkType _SnType)
    {
        // Filled only in the Facebook and GPlus branches. For any other login type the method
        // returns without a request.
        Dictionary<string, string> updateDetailsDict = new Dictionary<string, string>();

        if (_Type.Equals(ELoginType.Social))
        {
            // Branches on the socialNetworkType field. SaveButtonAction passes that same field as
            // _SnType, so the two agree.
            if (socialNetworkType.Equals(ESocialNetworkType.Facebook))
            {
                UserDetailsResponseModel userDetails = gameManager.dataHandler.GetLatestUserDetails();
                FacebookUserInfo fbUserData = userSocialData as FacebookUserInfo;

                // The onboarding fields and profile picture are copied from the cached details, so
                // the update sends the current values along with the new nickname and names.
                JSONObject userDetailsObject = new JSONObject();

                userDetailsObject.AddField(UserDetailsRequestKeys.nick_name, nickNameInputField.text);
                userDetailsObject.AddField(UserDetailsRequestKeys.first_name, fbUserData.firstName);
                userDetailsObject.AddField(UserDetailsRequestKeys.last_name, fbUserData.lastName);
                userDetailsObject.AddField(UserDetailsRequestKeys.source, "Social");
                userDetailsObject.AddField(UserDetailsRequestKeys.on_boarding, userDetails.on_boarding);
                userDetailsObject.AddField(UserDetailsRequestKeys.on_boarding_stage, userDetails.on_boarding_stage);
                userDetailsObject.AddField(UserDetailsRequestKeys.on_boarding_step_count, userDetails.on_boarding_step_count);
                userDetailsObject.AddField(UserDetailsRequestKeys.profile_picture, userDetails.profile_picture);

                // email_id is added only when the social profile has an email.
                if (!string.IsNullOrEmpty(fbUserData.email))
                {
                    userDetailsObject.AddField(UserDetailsRequestKeys.email_id, fbUserData.email);
                }

                // The whole attribute set travels as one serialized JSON string under the
                // attributes key.
                updateDetailsDict.Add(UserRequestKeys.attributes, userDetailsObject.ToString());
                GameManager.getInstance().startLoadingSpinner(launchScreenObj.topPanel.transform.parent);
                gameManager.apiHandler.UpdateUserDetails(updateDetailsDict, null, string.Empty, string.Empty, false, (bool isSuccess) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (isSuccess)
                        {
                            // In this branch the spinner is stopped before the local update and
                            // scene switch. In the failure path it is stopped alone.
                            GameManager.getInstance().stopLoadingSpinner();
                            // Rebuilds local details from the JSON that was sent. Numbers come
                            // back as floats through .n and are cast to int, so an
                            // on_boarding_stage of 3 is stored as 3.0 and read back as 3. Only
                            // these eight fields are copied, so email_id and any other field keep
                            // their defaults in the new object.
                            UserDetailsResponseModel userInfo = new UserDetailsResponseModel();
                            userInfo.nick_name = userDetailsObject[UserDetailsRequestKeys.nick_name].str;
                            userInfo.first_name = userDetailsObject[UserDetailsRequestKeys.first_name].str;
                            userInfo.last_name = userDetailsObject[UserDetailsRequestKeys.last_name].str;
                            userInfo.source = userDetailsObject[UserDetailsRequestKeys.source].str;
                            userInfo.on_boarding = (int)userDetailsObject[UserDetailsRequestKeys.on_boarding].n;
                            userInfo.on_boarding_stage = (int)userDetailsObject[UserDetailsRequestKeys.on_boarding_stage].n;
                            userInfo.on_boarding_step_count = (int)userDetailsObject[UserDetailsRequestKeys.on_boarding_step_count].n;
                            userInfo.profile_picture = userDetailsObject[UserDetailsRequestKeys.profile_picture].str;

                            gameManager.dataHandler.SetLocalUserDetails(userInfo);
                            gameManager.sceneController.SwitchScene(SceneType.HomeScene, null);
                        }
                        else
                        {
                            GameManager.getInstance().stopLoadingSpinner();
                        }
                    });
                });
            }
            else if (socialNetworkType.Equals(ESocialNetworkType.Twitter))
            {
                // Twitter sign-up sends no update and stays on this screen.
                return;
            }
            else if (socialNetworkType.Equals(ESocialNetworkType.GPlus))
            {
                // Same request as the Facebook branch, built from SNUserInfo. Here the spinner is
                // stopped after the callback handles either outcome.
                UserDetailsResponseModel userDetails = gameManager.dataHandler.GetLatestUserDetails();
                SNUserInfo gConnectUserData = userSocialData as SNUserInfo;

                JSONObject userDetailsObject = new JSONObject();

                userDetailsObject.AddField(UserDetailsRequestKeys.nick_name, nickNameInputField.text);
                userDetailsObject.AddField(UserDetailsRequestKeys.first_name, gConnectUserData.firstName);
                userDetailsObject.AddField(UserDetailsRequestKeys.last_name, gConnectUserData.lastName);
                userDetailsObject.AddField(UserDetailsRequestKeys.source, "Social");
                userDetailsObject.AddField(UserDetailsRequestKeys.on_boarding, userDetails.on_boarding);
                userDetailsObject.AddField(UserDetailsRequestKeys.on_boarding_stage, userDetails.on_boarding_stage);
                userDetailsObject.AddField(UserDetailsRequestKeys.on_boarding_step_count, userDetails.on_boarding_step_count);
                userDetailsObject.AddField(UserDetailsRequestKeys.profile_picture, userDetails.profile_picture);

                if (!string.IsNullOrEmpty(gConnectUserData.email))
                {
                    userDetailsObject.AddField(UserDetailsRequestKeys.email_id, gConnectUserData.email);
                }

                updateDetailsDict.Add(UserRequestKeys.attributes, userDetailsObject.ToString());
                GameManager.getInstance().startLoadingSpinner(launchScreenObj.topPanel.transform.parent);
                gameManager.apiHandler.UpdateUserDetails(updateDetailsDict, null, string.Empty, string.Empty, false, (bool isSuccess) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (isSuccess)
                        {
                            UserDetailsResponseModel userInfo = new UserDetailsResponseModel();
                            userInfo.nick_name = userDetailsObject[UserDetailsRequestKeys.nick_name].str;
                            userInfo.first_name = userDetailsObject[UserDetailsRequestKeys.first_name].str;
                            userInfo.last_name = userDetailsObject[UserDetailsRequestKeys.last_name].str;
                            userInfo.source = userDetailsObject[UserDetailsRequestKeys.source].str;
                            userInfo.on_boarding = (int)userDetailsObject[UserDetailsRequestKeys.on_boarding].n;
                            userInfo.on_boarding_stage = (int)userDetailsObject[UserDetailsRequestKeys.on_boarding_stage].n;
                            userInfo.on_boarding_step_count = (int)userDetailsObject[UserDetailsRequestKeys.on_boarding_step_count].n;
                            userInfo.profile_picture = userDetailsObject[UserDetailsRequestKeys.profile_picture].str;

                            gameManager.dataHandler.SetLocalUserDetails(userInfo);
                            gameManager.sceneController.SwitchScene(SceneType.HomeScene, null);
                        }

                        GameManager.getInstance().stopLoadingSpinner();
                    });
                });
            }
            else if (socialNetworkType.Equals(ESocialNetworkType.Instagram))
            {

            }
        }
    }

    /// <summary>
    /// Marks Facebook as the active network, shows the spinner and starts the network's login with
    /// this screen as the caller.
    /// </summary>
    public void OnFBLogin()
    {
        SocialNetworkingManager.Instance.currentActiveSN = EldalixSN.Eldalix_FB;
        gameManager.startLoadingSpinner(launchScreenObj.topPanel.transform.parent);
        SocialNetworkingManager.Instance.Login(this, false);
    }

    /// <summary>
    /// Builds a social login request from the network profile, logs in, updates the stored token,
    /// then fetches user details to pick the next screen. Only Facebook and GPlus fill the request;
    /// other types send it with just loginType set.
    /// </summary>
    public void SocialNetworkingSingUp(ESocialNetworkType type, object _info)
    {
        // Stored before the null check, so the field changes even when the login is abandoned.
        socialNetworkType = type;
        // A null profile ends the attempt and stops the spinner started by OnFBLogin or
        // OnGPlusLogin.
        if (_info == null)
        {
            gameManager.stopLoadingSpinner();
            return;
        }

        var apiHandler = gameManager.apiHandler;
        SocialLoginModel model = new SocialLoginModel();
        model.loginType = "byUserId";

        if (type.Equals(ESocialNetworkType.Facebook))
        {
            // A direct cast, so a profile of another type throws InvalidCastException instead of
            // yielding null.
            FacebookUserInfo fbInfo = (FacebookUserInfo)_info;

            model.socialNetworkId = fbInfo.id;
            model.oAuthProvider = "Facebook";
            model.firstName = fbInfo.firstName;
            model.lastName = fbInfo.lastName;
            model.at = fbInfo.fbAT;

            // Checks profilePicture but uses profilePicURL. The URL is written into the cached
            // details, which is what SaveButtonAction later checks for a non-empty picture.
            if (fbInfo.profilePicture != null)
            {
                GameManager.getInstance().dataHandler.GetLatestUserDetails().profile_picture = fbInfo.profilePicURL;
                GameManager.getInstance().SetProfilePic(fbInfo.profilePicURL, type, (sprite) =>
                {
                    // The sprite arrives later and this screen may be destroyed by then. Unity's
                    // == makes a destroyed Image compare equal to null, so the check skips it.
                    if (profileImage != null)
                        profileImage.sprite = sprite;
                });
            }
            // With no email, username stays unset, and the success handler later copies that unset
            // value into tokenModel.email.
            if (!string.IsNullOrEmpty(fbInfo.email))
            {
                model.username = fbInfo.email;
            }

            if (File.Exists(AppConfig.Instance.TokenPath))
            {
                string str_TokenJson = FileEncryptor.Read(AppConfig.Instance.TokenPath);

                TokenModel tokenModel = JsonUtility.FromJson<TokenModel>(str_TokenJson);
                if (!string.IsNullOrEmpty(tokenModel.guestId))
                {
                    model.guestId = tokenModel.guestId;
                }
            }

            // Saved so LoadHomeView can reuse the names and email when the nickname is confirmed.
            userSocialData = fbInfo;
        }
        else if (type.Equals(ESocialNetworkType.GPlus))
        {
            SNUserInfo gInfo = (SNUserInfo)_info;

            model.socialNetworkId = gInfo.id;
            model.oAuthProvider = "GooglePlus";
            model.firstName = gInfo.firstName;
            model.lastName = gInfo.lastName;
            model.at = gInfo.authToken;

            if (gInfo.profilePicture != null)
            {
                GameManager.getInstance().dataHandler.GetLatestUserDetails().profile_picture = gInfo.profilePicURL;
                GameManager.getInstance().SetProfilePic(gInfo.profilePicURL, type, (sprite) =>
                {
                    if (profileImage != null)
                        profileImage.sprite = sprite;
                });
            }
            if (!string.IsNullOrEmpty(gInfo.email))
            {
                model.username = gInfo.email;
            }

            if (File.Exists(AppConfig.Instance.TokenPath))
            {
                string str_TokenJson = FileEncryptor.Read(AppConfig.Instance.TokenPath);

                TokenModel tokenModel = JsonUtility.FromJson<TokenModel>(str_TokenJson);
                if (!string.IsNullOrEmpty(tokenModel.guestId))
                {
                    model.guestId = tokenModel.guestId;
                }
            }
            userSocialData = gInfo;
        }

        apiHandler.UserLogin(ELoginType.Social, model, (isSuccess, tokenModel) =>
        {
            if (isSuccess)
            {
                // On success the token is marked as logged in and signed up, and the guest id is
                // cleared.
                tokenModel.isLoggedIn = true;
                tokenModel.guestId = string.Empty;
                tokenModel.isSignedUp = true;
                tokenModel.email = model.username;

                // Keeps the names the server returned and falls back to the social profile only
                // when they are empty.
                if (string.IsNullOrEmpty(tokenModel.firstName))
                {
                    tokenModel.firstName = model.firstName;
                }

                if (string.IsNullOrEmpty(tokenModel.lastName))
                {
                    tokenModel.lastName = model.lastName;
                }

                tokenModel.eLoginType = ELoginType.Social;
                tokenModel.eSocialNetworkType = socialNetworkType;

                string userDataToken = JsonUtility.ToJson(tokenModel);
                // Serialized with JsonUtility and written encrypted, replacing any earlier token
                // file.
                FileEncryptor.Write(AppConfig.Instance.TokenPath, userDataToken);

                if (type.Equals(ESocialNetworkType.Facebook))
                {
                    // Safe to cast again here because the outer type test matches the branch that
                    // filled the model.
                    FacebookUserInfo fbInfo = (FacebookUserInfo)_info;

                    Dictionary<string, object> analyticsData = new Dictionary<string, object>();
                    analyticsData.Add("SignUpThrough", "Facebook");
                    if (fbInfo.email != null)
                        analyticsData.Add("Email", fbInfo.email);
                    analyticsData.Add("Status", "Success");
                    AnalyticsManager.FireAnalyticsEvent("SignUp", analyticsData);
                }
                else if (type.Equals(ESocialNetworkType.GPlus))
                {
                    SNUserInfo gInfo = (SNUserInfo)_info;

                    Dictionary<string, object> analyticsData = new Dictionary<string, object>();
                    analyticsData.Add("SignUpThrough", "GPlus");
                    if (gInfo.email != null)
                        analyticsData.Add("Email", gInfo.email);
                    analyticsData.Add("Status", "Success");
                    AnalyticsManager.FireAnalyticsEvent("SignUp", analyticsData);
                }

                // The fetched details decide the next screen. Source "Guest" with a non-empty
                // nickname shows the nickname panel. Otherwise an empty fav_team goes to
                // LoginScene and a set one goes to HomeScene.
                apiHandler.GetUserDetails(false, (status, userData) =>
                {
                    if (status)
                    {
                        gameManager.dataHandler.SetLocalUserDetails(userData); 
                        if (!string.IsNullOrEmpty(userData.nick_name) && userData.source.Equals("Guest"))
                        {
                            // Saved for SaveButtonAction, which passes them to LoadHomeView once
                            // the nickname is confirmed.
                            loginType = ELoginType.Social;
                            socialNetworkType = type;
                            go_NickNamePanel.SetActive(true);
                            go_SignUpPanel.SetActive(false);

                            AnalyticsManager.FirePage("NICK_NAME");
                            AnalyticsManager.FireActivity("nickName");
                        }
                        else if (string.IsNullOrEmpty(userData.fav_team))
                        {
                            gameManager.sceneController.SwitchScene(SceneType.LoginScene, null);
                        }
                        else
                        {
                            gameManager.sceneController.SwitchScene(SceneType.HomeScene, null);
                        }
                    }
                    // Stops the spinner whether or not the details call succeeded. A failed call
                    // leaves the sign-up panel as it was.
                    gameManager.stopLoadingSpinner();
                });
            }
            else
            {
                // The failure event carries no email. For a type other than Facebook or GPlus it
                // carries only Status.
                Dictionary<string, object> analyticsData = new Dictionary<string, object>();
                if (type.Equals(ESocialNetworkType.Facebook))
                {
                    analyticsData.Add("SignUpThrough", "Facebook");
                }
                else if (type.Equals(ESocialNetworkType.GPlus))
                {
                    analyticsData.Add("SignUpThrough", "GPlus");
                }
                analyticsData.Add("Status", "Fail");
                AnalyticsManager.FireAnalyticsEvent("SignUp", analyticsData);

                gameManager.stopLoadingSpinner();
            }
        });
    }

    public void OnGPlusLogin()
    {
        // Same as OnFBLogin, with Google as the active network.
        SocialNetworkingManager.Instance.currentActiveSN = EldalixSN.Eldalix_GPlus;
        gameManager.startLoadingSpinner(launchScreenObj.topPanel.transform.parent);
        SocialNetworkingManager.Instance.Login(this, false);
    }

    public void OnTwitterLogin()
    {
        // Twitter is not wired to a login. It shows a message alert with one OK button and no
        // callback.
        UIManager.Instance.alertViewController.CreateAlert(
            LocalizationManager.Instance.GetText("twitter").ToUpper(),
            LocalizationManager.Instance.GetText("Comingsoon!"),
            AlertType.Message,
            new List<string> { LocalizationManager.Instance.GetText("Ok").ToUpper() },
            null
        );
    }

    public void ProfileImageButtonAction()
    {
        go_ProfilePicImage.enabled = false;
        profileImage.color = Color.white;
        // Loads the picture picker prefab from Resources, so it must exist at
        // Prefabs/Login/ProfilePicView with a ProfilePicSelectionController on it.
        GameObject profilePicturesView = Instantiate(Resources.Load("Prefabs/Login/ProfilePicView")) as GameObject;
        // Passing false keeps the prefab's local layout instead of preserving its world position
        // under the new parent.
        profilePicturesView.transform.SetParent(transform, false);
        ProfilePicSelectionController selectionController = profilePicturesView.GetComponent<ProfilePicSelectionController>();

        string str_Source = GameManager.getInstance().dataHandler.GetLatestUserDetails().profile_picture;
        // Only the file name of the current picture is passed as the preselection, so
        // "avatars/pic3.png" becomes "pic3.png".
        selectionController.SetDefaultProfilePic(Path.GetFileName(str_Source), (string selectedPicName) =>
        {
            // An empty selection or a destroyed image leaves the current picture unchanged.
            if (profileImage != null && !string.IsNullOrEmpty(selectedPicName))
            {
                GameManager.getInstance().GetProfilePic(selectedPicName, true, (sprite) =>
                {
                    if (profileImage != null)
                    {
                        profileImage.sprite = sprite;
                        warningText.gameObject.SetActive(false);
                    }
                });
            }
        });
    }

    bool IsValidEmail(string _email)
    {
        Regex r = new Regex(@"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
        return r.IsMatch(_email);
    }

    public void OnStartEdit()
    {
    }

    public void OnEndEdit()
    {
    }

    /// <summary>
    /// Each physics tick, every field either blanks its placeholder and lifts the panel while
    /// focused, or restores its placeholder when empty. Later checks overwrite earlier ones: with
    /// an invalid email and a short, unfocused password, the email warning is set and then replaced
    /// by the password message in the same tick.
    /// </summary>
    void FixedUpdate()
    {
        if(firstNameInputField.isFocused)
        {
            firstNamePlaceHolderText.text = string.Empty;
            warningText.gameObject.SetActive(false);

            moveKeyBoardUp(firstNameInputField.GetComponent<RectTransform>());
        }
        else if (firstNameInputField.text.Equals(string.Empty))
        {
            firstNamePlaceHolderText.text = str_PlaceHolderTextForFirstNameField;
        }

        if (lastNameInputField.isFocused)
        {
            lastNamePlaceHolderText.text = string.Empty;
            warningText.gameObject.SetActive(false);

            moveKeyBoardUp(lastNameInputField.GetComponent<RectTransform>());
        }
        else if (lastNameInputField.text.Equals(string.Empty))
        {
            lastNamePlaceHolderText.text = str_PlaceHolderTextForLastNameField;
        }

        if (emailInputField.isFocused)
        {
            emailPlaceHolderText.text = string.Empty;
            warningText.gameObject.SetActive(false);

            moveKeyBoardUp(emailInputField.GetComponent<RectTransform>());
        }
        else if (emailInputField.text.Equals(string.Empty))
        {
            emailPlaceHolderText.text = str_PlaceHolderTextForEmailField;
        }
        else if(!IsValidEmail(emailInputField.text))
        {
            warningText.gameObject.SetActive(true);
            warningText.text = LocalizationManager.Instance.GetText("ValidEmail");
        }

        if (passwordInputField.isFocused)
        {
            passwordPlaceHolderText.text = string.Empty;
            warningText.gameObject.SetActive(false);

            moveKeyBoardUp(passwordInputField.GetComponent<RectTransform>());

            // The warning hidden just above is shown again at once if the email is invalid, so it
            // stays visible while the password is edited.
            if (!IsValidEmail(emailInputField.text))
            {
                warningText.gameObject.SetActive(true);
                warningText.text = LocalizationManager.Instance.GetText("ValidEmail");
            }
        }
        else if (passwordInputField.text.Equals(string.Empty))
        {
            passwordPlaceHolderText.text = str_PlaceHolderTextForPasswordField;
        }
        else
        {
            // An unfocused, non-empty password is checked every tick, and its message replaces any
            // email warning set earlier in this pass.
            string passwordValidationInfo = string.Empty;
            if (!ValidatePassword(passwordInputField.text, out passwordValidationInfo))
            {
                warningText.gameObject.SetActive(true);
                warningText.text = passwordValidationInfo;
            }
        }

        if (confirmPasswordInputField.isFocused)
        {
            confirmPasswordPlaceHolderText.text = string.Empty;
            warningText.gameObject.SetActive(false);

            moveKeyBoardUp(confirmPasswordInputField.GetComponent<RectTransform>());

            // While the confirmation is being edited, the main password is checked again, and its
            // error is shown after the warning is hidden.
            string passwordValidationInfo = string.Empty;
            if (!ValidatePassword(passwordInputField.text, out passwordValidationInfo))
            {
                warningText.gameObject.SetActive(true);
                warningText.text = passwordValidationInfo;
            }
        }
        else if (confirmPasswordInputField.text.Equals(string.Empty))
        {
            confirmPasswordPlaceHolderText.text = str_PlaceHolderTextForConfirmPassword;
        }

        if (nickNameInputField.isFocused)
        {
            nickNamePlaceHolderText.text = string.Empty;
            warningText.gameObject.SetActive(false);
            // Focusing the nickname stops the picture animation that SaveButtonAction may have
            // started and resets the image tint.
            go_ProfilePicImage.enabled = false;
            profileImage.color = Color.white;

            moveKeyBoardUp(nickNameInputField.GetComponent<RectTransform>());
        }
        else if (nickNameInputField.text.Equals(string.Empty))
        {
            nickNamePlaceHolderText.text = str_PlaceHolderTextForNickName;
        }

        if (TouchScreenKeyboard.visible)
        {
            Invoke("OnStartEdit", 0.8f);
        }
        else if (!TouchScreenKeyboard.visible)
        {
            OnEndEdit();
        }
    }

    //Function to validate the Password
    public static bool ValidatePassword(string password, out string ErrorMessage)
    {
        // Static, and shared by SignUpButtonAction and FixedUpdate. It returns false with a
        // localized message in ErrorMessage, or true with ErrorMessage empty.
        string input = password;
        ErrorMessage = string.Empty;

        if (string.IsNullOrEmpty(input))
        {
            ErrorMessage = LocalizationManager.Instance.GetText("PasswordShouldNotBeEmpty");
            return false;
        }
        // The character pattern is anchored at both ends, so every character must be a letter,
        // digit or one of the listed symbols. "pass word" fails on the space.
        Regex hasNoSpaces = new Regex(@"^[A-Za-z0-9\[\]/!$%^&*()\-_+{};:'£@#.?]*$");
        // Not anchored, so IsMatch succeeds whenever any five consecutive characters exist. With
        // the check above this works as a minimum length: "abcd" fails, while "abcde" and a
        // 30-character password pass.
        Regex hasLimitedChars = new Regex(@".{5,20}");

        if (!hasNoSpaces.IsMatch(input))
        {
            // Both failures report the same NumberOfCharacters text.
            ErrorMessage = LocalizationManager.Instance.GetText("NumberOfCharacters");
            return false;
        }
        else if (!hasLimitedChars.IsMatch(input))
        {
            ErrorMessage = LocalizationManager.Instance.GetText("NumberOfCharacters");
            return false;
        }
        else
        {
            return true;
        }
    }

    /// Move an object up when keyboard is visible by the percentage computed from its RectTransform
    /// and Canvas position and size
    void moveKeyBoardUp(RectTransform childRectTransform)
    {
        // Runs only while the keyboard is shown. Otherwise the panel is tweened back to its rest
        // position.
        if (TouchScreenKeyboard.visible)
        {
            Canvas canvas = canvasUI;

            //Reset the layout of the chosen object to the standard before moving it up
            GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            //Gets the Rect of the childRectTransform in screen coordinates
            Rect origRect = childRectTransform.GetScreenRect(canvas);

            // Both sizes are turned into percentages of screen height. Example: a 2000 px screen
            // and an 800 px keyboard give 40. A field rect with y 1300 and height 100 gives (2000
            // - 1400) / 2000 * 100 = 30.
            float keyboardHeight = TouchScreenKeyboard.area.height;
            float keyboardPercentToMove = (keyboardHeight / Screen.height) * 100;
            float objectBottomPercentFromBottom = ((Screen.height - (origRect.y + origRect.height)) / Screen.height) * 100;

            // The panel moves only when the keyboard percentage exceeds the field's gap from the
            // bottom. A field already above the keyboard is returned to 0.
            if (keyboardPercentToMove > objectBottomPercentFromBottom)
            {
                float difference = keyboardPercentToMove - objectBottomPercentFromBottom;
                // The gap is scaled by this panel's height. In the example the difference is 10,
                // and a 1800 px tall panel gives 18 * 10 = 180.
                float heightToMove = ((GetComponent<RectTransform>().rect.height / 100) * difference);
                //Select this object's RectTransform, set its anchored position to the dynamic height and animate it over 0.2f seconds
                Vector2 newAnchorPos = Vector2.zero;
                newAnchorPos.y = heightToMove;
                // DOTween animates the anchored Y to the computed height over 0.2 seconds.
                GetComponent<RectTransform>().DOAnchorPosY(heightToMove, 0.2f);
            }
            else
            {
                GetComponent<RectTransform>().DOAnchorPosY(0, 0.2f);
            }
        }
        //Reset to standard stayed layout if editting operation is done
        else
        {
            // When the keyboard is hidden, the panel is tweened back to Y 0 over the same 0.2
            // seconds.
            GetComponent<RectTransform>().DOAnchorPosY(0, 0.2f);
        }
    }
}

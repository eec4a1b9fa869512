// The Login scene's first screen: the launch panel a player without an account lands on, which
// leads to signing up, to logging in as an existing user or to playing as a guest, and the team
// choice that a logged-in player without a favourite team makes before the Home scene opens.
using System;
using System.Collections.Generic;
using System.IO;
using API;
using UnityEngine;

/// <summary>
/// Root of the Login scene. SignUpScreen and LoginScreen are made as its children and hide its
/// launch panel while they show; both put the panel back when they go.
/// </summary>
public class LaunchScreen : MonoBehaviour
{
    /// <summary>
    /// The launch panel with the sign-up, existing-user and guest buttons.
    /// </summary>
    public GameObject go_LaunchScreenPanel;
    /// <summary>
    /// The scene's handler, with its canvases and top bar.
    /// </summary>
    public SceneHandler sceneHandler;
    /// <summary>
    /// The scene's top bar (the scene handler's); its parent is the top canvas, where spinners
    /// and alerts go.
    /// </summary>
    [NonSerialized] public TopPanel topPanel;

    const string SignUpScreenPath = "Prefabs/Login/SignUpScreen";
    const string LoginScreenPath = "Prefabs/Login/LoginScreen";
    const string SelectionPanelPath = "Prefabs/Login/SelectionPanel";

    GameManager gameManager;

    void Awake()
    {
        topPanel = sceneHandler.topPanel;
    }

    void Start()
    {
        AnalyticsManager.FirePage("LAUNCH");

        gameManager = GameManager.getInstance();
        gameManager.stopLoadingSpinner();

        UIManager.Instance.SetNavigationalTopPanel(topPanel);
        UIManager.Instance.SetNavigationalTopCanvas(topPanel.transform.parent);
        // The scene is ready: the transition that brought it in can end.
        sceneHandler.OnSceneLoaded();

        // A player who is logged in but has no favourite team yet (the sign-up and login flows
        // send them here) picks the team first; anyone else, a guest who came to sign up
        // included, gets the launch panel.
        UserDetailsResponseModel userDetails = gameManager.dataHandler.GetLatestUserDetails();
        if (File.Exists(AppConfig.Instance.TokenPath) && userDetails != null && string.IsNullOrEmpty(userDetails.fav_team))
        {
            ShowTeamSelection();
        }
        else
        {
            go_LaunchScreenPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Opens the sign-up screen. A sign-up carries the guest id of the saved token (and reads the
    /// token back once it succeeds), so a player without one plays as a guest first.
    /// </summary>
    public void SignUpButtonAction()
    {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        if (File.Exists(AppConfig.Instance.TokenPath))
        {
            OpenSignUpScreen();
        }
        else
        {
            GuestLogin(OpenSignUpScreen);
        }
    }

    void OpenSignUpScreen()
    {
        go_LaunchScreenPanel.SetActive(false);
        // SignUpScreen finds this screen as its parent.
        Instantiate(Resources.Load(SignUpScreenPath), transform, false);
    }

    /// <summary>
    /// Opens the login screen. SignUpScreen calls it too, after starting a spinner that the login
    /// screen stops when it starts.
    /// </summary>
    public void ExistingUserButtonAction()
    {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        go_LaunchScreenPanel.SetActive(false);
        // LoginScreen finds this screen as its parent.
        Instantiate(Resources.Load(LoginScreenPath), transform, false);
    }

    /// <summary>
    /// Plays without an account: logs in as a guest, then goes on with the player's details.
    /// </summary>
    public void GuestButtonAction()
    {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        GuestLogin(LoadUserDetails);
    }

    /// <summary>
    /// Logs in with this device's id as the guest id and saves the token, which keeps the guest
    /// id: a later sign-up sends it, so the guest's progress is kept. loggedIn runs once the
    /// token is saved; on failure the API handler shows the server's message.
    /// </summary>
    void GuestLogin(Action loggedIn)
    {
        gameManager.startLoadingSpinner(topPanel.transform.parent);

        GuestLoginModel model = new GuestLoginModel();
        model.loginType = "byGuestId";
        model.guestId = SystemInfo.deviceUniqueIdentifier;

        gameManager.apiHandler.UserLogin(ELoginType.Guest, model, true, (bool isSuccess, TokenModel tokenModel) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                gameManager.stopLoadingSpinner();

                Dictionary<string, object> analyticsData = new Dictionary<string, object>();
                analyticsData.Add("LoginThrough", "Guest");
                analyticsData.Add("Status", isSuccess ? "Success" : "Fail");
                AnalyticsManager.FireAnalyticsEvent("Login", analyticsData);

                if (!isSuccess || this == null)
                {
                    return;
                }

                tokenModel.isLoggedIn = true;
                tokenModel.isSignedUp = false;
                tokenModel.isGuestGameSession = true;
                if (string.IsNullOrEmpty(tokenModel.guestId))
                {
                    tokenModel.guestId = model.guestId;
                }
                tokenModel.eLoginType = ELoginType.Guest;
                FileEncryptor.Write(AppConfig.Instance.TokenPath, JsonUtility.ToJson(tokenModel));

                loggedIn();
            });
        });
    }

    /// <summary>
    /// Runs once a token is saved: fetches the player's details, then a player with a favourite
    /// team starts the game (Home) and one without picks the team here. A guest has no details
    /// until the team choice adds them, so a guest whose details cannot be had picks the team
    /// too; for anyone else a failed fetch (the API handler shows why) brings the launch panel
    /// back.
    /// </summary>
    public void LoadUserDetails()
    {
        gameManager.startLoadingSpinner(topPanel.transform.parent);
        gameManager.dataHandler.GetUpdatedUserDetails(true, (UserDetailsResponseModel userDetails) =>
        {
            if (this == null)
            {
                return;
            }
            gameManager.stopLoadingSpinner();
            if (userDetails == null)
            {
                TokenModel tokenModel = JsonUtility.FromJson<TokenModel>(FileEncryptor.Read(AppConfig.Instance.TokenPath));
                if (tokenModel != null && !string.IsNullOrEmpty(tokenModel.guestId))
                {
                    ShowTeamSelection();
                }
                else
                {
                    go_LaunchScreenPanel.SetActive(true);
                }
                return;
            }

            if (string.IsNullOrEmpty(userDetails.fav_team))
            {
                ShowTeamSelection();
            }
            else
            {
                gameManager.StartGame();
            }
        });
    }

    /// <summary>
    /// The onboarding's team choice: the panel saves the team to the profile and opens the Home
    /// scene when the top bar's right (next) button is tapped.
    /// </summary>
    void ShowTeamSelection()
    {
        go_LaunchScreenPanel.SetActive(false);
        topPanel.SetImage(ButtonSide.Right, TopBarImages.Next);

        GameObject selectionObj = Instantiate(Resources.Load(SelectionPanelPath), transform, false) as GameObject;
        selectionObj.GetComponent<SelectionPanel>().SetData(topPanel);
    }
}

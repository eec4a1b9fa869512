// The Login scene's login screen: an existing player logs in with email and password (or asks
// for a new password), and the saved token lets the game go on.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using API;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Made by LaunchScreen as its child, over its hidden launch panel.
/// </summary>
public class LoginScreen : MonoBehaviour
{
    public InputField emailInputField;
    public InputField passwordInputField;
    public Text warningText;

    LaunchScreen launchScreenObj;
    GameManager gameManager;

    void Start()
    {
        AnalyticsManager.FirePage("LOGIN");
        AnalyticsManager.FireActivity("login");

        gameManager = GameManager.getInstance();
        // SignUpScreen's existing-user button starts a spinner before this screen is made.
        gameManager.stopLoadingSpinner();

        // This screen must be a child of a LaunchScreen.
        launchScreenObj = transform.parent.GetComponent<LaunchScreen>();
        warningText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Checks the fields, then logs in. On success the token is saved (as a signed-up, logged-in
    /// player) and the launch screen goes on with the player's details; on failure the API
    /// handler shows the server's message and this screen stays.
    /// </summary>
    public void LoginButtonAction()
    {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);

        string email = emailInputField.text.Trim();
        string password = passwordInputField.text;
        if (string.IsNullOrEmpty(email) || !IsValidEmail(email))
        {
            ShowWarning(LocalizationManager.Instance.GetText("ValidEmail"));
            return;
        }
        if (string.IsNullOrEmpty(password))
        {
            ShowWarning(LocalizationManager.Instance.GetText("PasswordShouldNotBeEmpty"));
            return;
        }
        warningText.gameObject.SetActive(false);

        gameManager.startLoadingSpinner(launchScreenObj.topPanel.transform.parent);

        EmailLoginModel model = new EmailLoginModel();
        model.loginType = "byEmail";
        model.username = email;
        model.password = password;

        gameManager.apiHandler.UserLogin(ELoginType.Email, model, true, (bool isSuccess, TokenModel tokenModel) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                Dictionary<string, object> analyticsData = new Dictionary<string, object>();
                analyticsData.Add("LoginThrough", "Email");
                analyticsData.Add("Email", email);

                if (!isSuccess)
                {
                    analyticsData.Add("Status", "Fail");
                    AnalyticsManager.FireAnalyticsEvent("Login", analyticsData);
                    gameManager.stopLoadingSpinner();
                    return;
                }

                // A login replaces any guest session: the token no longer carries a guest id.
                tokenModel.isLoggedIn = true;
                tokenModel.isSignedUp = true;
                tokenModel.isGuestGameSession = false;
                tokenModel.guestId = string.Empty;
                tokenModel.email = email;
                tokenModel.eLoginType = ELoginType.Email;
                FileEncryptor.Write(AppConfig.Instance.TokenPath, JsonUtility.ToJson(tokenModel));

                analyticsData.Add("Status", "Success");
                AnalyticsManager.FireAnalyticsEvent("Login", analyticsData);

                launchScreenObj.LoadUserDetails();
                Destroy(gameObject);
            });
        });
    }

    /// <summary>
    /// Asks the server to mail a new password to the email in the field; the API handler shows
    /// the server's answer.
    /// </summary>
    public void ForgotPasswordButtonAction()
    {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);

        string email = emailInputField.text.Trim();
        if (string.IsNullOrEmpty(email) || !IsValidEmail(email))
        {
            ShowWarning(LocalizationManager.Instance.GetText("ValidEmail"));
            return;
        }
        warningText.gameObject.SetActive(false);

        gameManager.startLoadingSpinner(launchScreenObj.topPanel.transform.parent);
        gameManager.apiHandler.ForgotPassword(email, (bool isSuccess) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                gameManager.stopLoadingSpinner();
            });
        });
    }

    /// <summary>
    /// Back to the launch panel (the device's back key does the same).
    /// </summary>
    public void CancelButtonAction()
    {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        launchScreenObj.go_LaunchScreenPanel.SetActive(true);
        Destroy(gameObject);
    }

    void ShowWarning(string message)
    {
        warningText.gameObject.SetActive(true);
        warningText.text = message;
    }

    bool IsValidEmail(string _email)
    {
        Regex r = new Regex(@"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
        return r.IsMatch(_email);
    }
}

/*
 * Collects a support request (email, contact number, description and a topic picked from a
 * localized dropdown) and sends it to the server through the game's API handler. Start fills the
 * dropdown and sets the topic caption to the prompt text. OnSubmitButtonAction shows a warning
 * alert when a field is empty or the email fails the pattern. Otherwise it posts the request with
 * the current user's details and shows a spinner until the callback returns. The callback is
 * queued onto the main thread, fires analytics only on success, and closes all subviews either
 * way.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UI;
using UnityEngine.UI;

public class ContactSupportView : MonoBehaviour {

	[Header ("Hand Refs")]
	public InputField emailIdInputfield;
	public InputField contactNo_InputField;
	public InputField description_InputField;
	public Text selectIssueText;
	public Dropdown m_dropDown;

	/// <summary>
	/// Placeholder Text components of the email and contact fields, and their text as it stood when
	/// Start ran.
	/// </summary>
	Text emailPlaceHolderText;
	Text contactPlaceHolderText;
	string str_emailPlaceHolderText;
	string str_contactPlaceHolderText;

	void Start () {
        // The options are rebuilt on every Start, so the dropdown always holds exactly the
        // localized entries below, in this order. The topic label is the dropdown's caption, which
        // shows the option chosen.
        m_dropDown.captionText = selectIssueText;
        m_dropDown.ClearOptions ();

        string tapToSelect = LocalizationManager.Instance.GetText ("TapToSelectATop");
        string general = LocalizationManager.Instance.GetText ("SettingsDropdownText1");
        string feeaddback = LocalizationManager.Instance.GetText ("SettingsDropdownText2");
        string reportAProblem = LocalizationManager.Instance.GetText ("SettingsDropdownText3");
        string accessIssue = LocalizationManager.Instance.GetText ("SettingsDropdownText4");
        string loginIssue = LocalizationManager.Instance.GetText ("SettingsDropdownText5");
        string purchaseIssue = LocalizationManager.Instance.GetText ("SettingsDropdownText6");
        string technicalIssue = LocalizationManager.Instance.GetText ("SettingsDropdownText7");
        string cards = LocalizationManager.Instance.GetText ("Cards");
        string rewards = LocalizationManager.Instance.GetText ("SettingsDropdownText8");
        string storeIssue = LocalizationManager.Instance.GetText ("SettingsDropdownText9");
        string coins = LocalizationManager.Instance.GetText ("Coins");
        string packs = LocalizationManager.Instance.GetText ("Packs");
        string userProfile = LocalizationManager.Instance.GetText ("SettingsDropdownText10");
        string tapJoy = LocalizationManager.Instance.GetText ("SettingsDropdownText11");
        string others = LocalizationManager.Instance.GetText ("SettingsDropdownText12");
        string inbox = LocalizationManager.Instance.GetText ("SettingsDropdownText13");
        // The only option that is not localized; it is always the last entry.
        string noneString = "None";

        List<string> m_DropOptions = new List<string> () { tapToSelect, general, feeaddback, reportAProblem, accessIssue,
            loginIssue, purchaseIssue, technicalIssue, cards, rewards, storeIssue,
            coins, packs, userProfile, tapJoy, others, inbox, noneString
        };

        m_dropDown.AddOptions (m_DropOptions);

		// The placeholder is read as a Text component, so each field's placeholder must carry a
		// Text for the next two lines to work.
		emailPlaceHolderText = emailIdInputfield.placeholder.GetComponent<Text> ();
		contactPlaceHolderText = contactNo_InputField.placeholder.GetComponent<Text> ();

		str_emailPlaceHolderText = emailPlaceHolderText.text;
		str_contactPlaceHolderText = contactPlaceHolderText.text;
        // The caption shows the localized prompt, matching option 0, until the player picks a
        // topic.
        selectIssueText.text = LocalizationManager.Instance.GetText ("TapToSelectATop");
	}

	public void OnSubmitButtonAction() {
		// The tap sound plays before validation, so a rejected submit still gives feedback.
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        // An empty field, or a caption still equal to the English prompt string, stops the submit
        // with the mandatory-fields alert, and nothing is sent.
        if (string.IsNullOrEmpty(emailIdInputfield.text) || string.IsNullOrEmpty(contactNo_InputField.text) || string.IsNullOrEmpty(description_InputField.text) || selectIssueText.text.Equals("Tap here to select a topic")) {
            UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("Information").ToUpper(), LocalizationManager.Instance.GetText("MandatoryFields"), AlertType.WarningOk, new List<string>(){LocalizationManager.Instance.GetText("Ok").ToUpper()});
        } else {
            // A filled but malformed email gets its own alert instead of the mandatory-fields one.
            if (!IsValidEmail(emailIdInputfield.text)) {
                UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("Information").ToUpper(), LocalizationManager.Instance.GetText("ValidEmail"), AlertType.WarningOk, new List<string>(){LocalizationManager.Instance.GetText("Ok").ToUpper()});
            } else {
                if (IsValidEmail(emailIdInputfield.text)) {
                    // User details are fetched at submit time. The spinner is parented to the
                    // current view's top canvas so it covers the screen while the request runs.
                    UserDetailsResponseModel user = GameManager.getInstance().dataHandler.GetLatestUserDetails();
                    GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
                    // The topic is sent as the integer value of the ContactusType, formatted as
                    // text. For example, the caption "Feedback" maps to ContactusType.Feedback,
                    // and that enum's integer is what is sent.
                    GameManager.getInstance().apiHandler.UpdateContactTokenDetails(true, user.user_id, user.UserName, user.nick_name, user.score.level, emailIdInputfield.text, ((int)GetContactusType(selectIssueText.text)).ToString(), 
                                               contactNo_InputField.text, description_InputField.text, (bool status) => {
                        // Everything in the callback touches Unity UI or scene objects, so it is
                        // queued on the main-thread dispatcher rather than run where the callback
                        // is invoked.
                        UnityMainThreadDispatcher.Instance().Enqueue(() => {
                            if (status) {
                                UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("Information").ToUpper(), LocalizationManager.Instance.GetText("MessageSuccess").ToUpper(),
                                                                                   AlertType.WarningOk, new List<string>(){LocalizationManager.Instance.GetText("Ok").ToUpper()});
                                
                                // Analytics records the email and the caption text exactly as
                                // displayed, so the issue type is the localized label, not the
                                // enum.
                                Dictionary<string, object> param = new Dictionary<string, object>();
                                param.Add("Email", emailIdInputfield.text);
                                param.Add("issueType", selectIssueText.text);

                                    AnalyticsManager.FireAnalyticsEvent("ContactSupport", param);
                            }
                            // These run whether the request succeeded or not. On failure no alert
                            // is shown; the spinner stops and the subviews close.
                            GameManager.getInstance().stopLoadingSpinner();
                            UIManager.Instance.DismissAllSubviews();
                        });
                    });
                }
            }
        }
    }

    bool IsValidEmail(string _email) {
        return Regex.IsMatch(_email, "^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$");
    }

	/// <summary>
	/// Plays only the tap sound, for controls on this panel that need feedback without other
	/// behaviour.
	/// </summary>
	public void OnTapActions()
	{
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
	}

	/// <summary>
	/// Clears the three input fields and puts the caption back to the localized prompt. The
	/// placeholder references are looked up again here as well.
	/// </summary>
	void ResetData() {
		emailIdInputfield.text = string.Empty;
        emailPlaceHolderText = emailIdInputfield.placeholder.GetComponent<Text> ();
        contactPlaceHolderText = contactNo_InputField.placeholder.GetComponent<Text> ();
		contactNo_InputField.text = string.Empty;
		description_InputField.text = string.Empty;
        selectIssueText.text = LocalizationManager.Instance.GetText ("TapToSelectATop");
	}

    /// <summary>
    /// Exact, case-sensitive match of the caption against fixed strings. For example, "Inbox" gives
    /// ContactusType.Inbox, while "inbox", "None" or any label in another language gives the
    /// GeneralInquiry fallback below.
    /// </summary>
    ContactusType GetContactusType(string type) {
        switch (type) {
            case "Tap here to select a topic" : {
                return ContactusType.TapHereToSelect;
            }

            case "General Inquiry": {
                return ContactusType.GeneralInquiry;
            }

            case "Feedback": {
                return ContactusType.Feedback;
            }

            case "ReportAProblem": {
                return ContactusType.ReportAProblem;
            }

            case "AccessIssue": {
                return ContactusType.AccessIssue;
            }

            case "LoginIssue": {
                return ContactusType.LoginIssue;
            }

            case "PurchaseIssue": {
                return ContactusType.PurchaseIssue;
            }

            case "TechnicalIssue": {
                return ContactusType.TechnicalIssue;
            }

            case "Cards": {
                return ContactusType.Cards;
            }

            case "Rewards": {
                return ContactusType.Rewards;
            }

            case "StoreIssue": {
                return ContactusType.StoreIssue;
            }

            case "Coins": {
                return ContactusType.Coins;
            }

            case "Packs": {
                return ContactusType.Packs;
            }

            case "User Profile": {
                return ContactusType.UserProfile;
            }

            case "Tapjoy": {
                return ContactusType.Tapjoy;
            }

            case "Others": {
                return ContactusType.Others;
            }

            case "Inbox" : {
                return ContactusType.Inbox;
            }

            case "none" : {
                return ContactusType.none;
            }
        }
        return ContactusType.GeneralInquiry;
    }
}

/*
 * Drives the settings screen. It shows the app version, paints the sound and notification switches
 * from stored state, and routes button indices to sub-screens, alerts, logout, the redeem page and
 * the language panel. Each switch is a pair of toggles: index 1 means on and uses the left
 * sprites, index 0 means off and uses the right sprites. The chosen side gets white text and the
 * other side gets blueColor. Sound is kept in PlayerPrefs under "Sound" (1 for on), and
 * notifications in NotificationManager. Each change reports both states to analytics.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI.Scroller;
using UnityEngine.UI;

public class SettingsTableView : MonoBehaviour {

	[Header ("Hand Refs")]
	public Sprite left_onSprite;
	public Sprite left_offSprite;
	public Sprite right_onSprite;
	public Sprite right_offSprite;
	/// <summary>
	/// Two toggles each: index 0 is the off side and index 1 the on side. Both lists must hold at
	/// least two entries.
	/// </summary>
	public List<Toggle> notification_toggles;
	public List<Toggle> sound_toggles;
	public GameObject guestUser;
	public GameObject non_guestUser;
	public GameObject changePasswordObject;
	public Text versionText;


	/// <summary>
	/// Text color for the unselected side of a switch.
	/// </summary>
	Color blueColor = new Color32(0, 0, 0, 255);
	/// <summary>
	/// Found once in Start; when none exists, OnTapAction ignores every tap.
	/// </summary>
	TopPanel topPanel;
    public RectTransform webViewnews;

	void Start () {
        topPanel = FindObjectOfType<TopPanel> ();
		versionText.text = LocalizationManager.Instance.GetText("version") + " " +  UnityEngine.Application.version;
		Initialize ();
	}

	void Initialize () {
		// GetInt returns 0 for a missing key, so sound shows as off until a value has been stored.
		if (PlayerPrefs.GetInt ("Sound") == 1) {
			sound_toggles [1].GetComponent<Image> ().sprite = left_onSprite;
			sound_toggles [1].GetComponentInChildren<Text> ().color = Color.white;
			sound_toggles [0].GetComponent<Image> ().sprite = right_offSprite;
			sound_toggles [0].GetComponentInChildren<Text> ().color = blueColor;
		} else {
			sound_toggles [0].GetComponent<Image> ().sprite = right_onSprite;
			sound_toggles [0].GetComponentInChildren<Text> ().color = Color.white;
			sound_toggles [1].GetComponent<Image> ().sprite = left_offSprite;
			sound_toggles [1].GetComponentInChildren<Text> ().color = blueColor;
		}

		if (NotificationManager.Instance.IsNotificationEnabled) {
			notification_toggles [1].GetComponent<Image> ().sprite = left_onSprite;
			notification_toggles [1].GetComponentInChildren<Text> ().color = Color.white;
			notification_toggles [0].GetComponent<Image> ().sprite = right_offSprite;
			notification_toggles [0].GetComponentInChildren<Text> ().color = blueColor;
		} else {
			notification_toggles [0].GetComponent<Image> ().sprite = right_onSprite;
			notification_toggles [0].GetComponentInChildren<Text> ().color = Color.white;
			notification_toggles [1].GetComponent<Image> ().sprite = left_offSprite;
			notification_toggles [1].GetComponentInChildren<Text> ().color = blueColor;
		}
	}

	/// <summary>
	/// Index map: 0 tutorial, 1 contact, 2 FAQ (title left unchanged), 3 change password, 4 blocked
	/// users, 5 nothing, 6 logout prompt, 7 guest exit to login, 8 redeem page, 9 terms of service,
	/// 10 language panel. Any other index does nothing.
	/// </summary>
	public void OnTapAction(int index) {
		GameManager.getInstance ().soundManager.PlaySound (ESoundEffect.button_tap);
		if (topPanel != null) {
			switch (index) {
				case 0 : {
						AnalyticsManager.FirePage("TUTORIAL");
						ShowTutorialScreen();
                        topPanel.titleText.text = LocalizationManager.Instance.GetText("Tutorials");
						break;
					}
				case 1 : {
						AnalyticsManager.FirePage("CONTACT/SUPPORT");
						ShowContactSupportScreen();
                        topPanel.titleText.text = LocalizationManager.Instance.GetText("ContactSupport");
						break;
					}
				case 2 : {
						AnalyticsManager.FirePage("FAQ");
						ShowFAQsScreen ();
						break;
					}
				case 3 : {
                      // Unregistered users get a warning alert instead of the password screen;
                      // case 4 applies the same rule.
                      if (!GameManager.getInstance().IsRegisteredUser()) {
                            string message = LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!";
                            GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), message, false);
                        } else {
                            AnalyticsManager.FirePage("CHANGE_PASSWORD");
                            OnChangePassword();
                        }
						break;
					}
				case 4 : {
						if (!GameManager.getInstance().IsRegisteredUser()) {
                            string message = LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!";
                            GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), message, false);
                        } else {
							AnalyticsManager.FirePage("BLOCKED_USERS");
							ShowBlockedUsersScreen();
							topPanel.titleText.text = LocalizationManager.Instance.GetText("BlockedUsers");
						}
						break;
					}
				case 5 : {
						return;
					}
				case 6: {
					Logout();
						break;
					}
				case 7: {
						// The guest button is made non-interactive before the scene switch, so it
						// cannot be pressed again while the switch is under way.
						guestUser.GetComponent<Button>().interactable = false;
						UIManager.Instance.LogoutAction();
						GameManager.getInstance ().sceneController.SwitchScene (SceneType.LoginScene);
						break;
					}
				case 8: {
						Dictionary<string, object> param =  new Dictionary<string, object>();
						AnalyticsManager.FireAnalyticsEvent("RedeemCode", param);
						Application.OpenURL("https://promocode.example");
						break;
                    }
                case 9: {
                        ShowTermsOfServiceScreen();
                        topPanel.titleText.text = LocalizationManager.Instance.GetText("Termsofservice");
                        break;
                    }
                case 10: {
                        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
                        // The language panel is instantiated under the navigation top panel rather
                        // than opened through CreateSubScreen.
                        var go = Instantiate(Resources.Load("Prefabs/Settings/SelectLanguagePanel"), UIManager.Instance.UINatigationController.topPanel.transform, false);
						break;
					}
				default: {
						break;
					}
			}
		}
	}

	void ShowTutorialScreen() {
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
		UIManager.Instance.CreateSubScreen ("Prefabs/Settings/TutorialScrollPanel");
	}

	void ShowBlockedUsersScreen() {
		GameManager.getInstance ().soundManager.PlaySound (ESoundEffect.button_tap);
		UIManager.Instance.CreateSubScreen("Prefabs/Settings/BlockedUserPanel");
	}

	void ShowContactSupportScreen() {
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
		UIManager.Instance.CreateSubScreen("Prefabs/Settings/ContactSupportPanel");
	}

    void ShowTermsOfServiceScreen() {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        UIManager.Instance.CreateSubScreen("Prefabs/Settings/TOSViewPanel");
    }

    void ShowFAQsScreen() {
        UIManager.Instance.CreateSubScreen("Prefabs/Settings/FAQPanel");
    }

	void ShowPrivacyPolicyScreen() {
	
	}

	void OnChangePassword() {
		GameManager.getInstance ().soundManager.PlaySound (ESoundEffect.button_tap);
		var go = Instantiate (Resources.Load ("Prefabs/Settings/ChangePasswordPanel"), UIManager.Instance.UINatigationController.topPanel.transform, false);
	}

	/// <summary>
	/// Only the event of a toggle turning on is handled; the event of the other toggle turning off
	/// falls through, so one flip gives one update. The new state is read from the on-side toggle,
	/// index 1, not from the toggle passed in.
	/// </summary>
	public void OnNotificationToggleAction(Toggle toggle) {
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
		if(toggle.isOn) {
			toggle.GetComponentInChildren<Text>().color = Color.white;
			if(notification_toggles[1].isOn) {
				NotificationManager.Instance.IsNotificationEnabled = true;
				notification_toggles[1].GetComponent<Image>().sprite = left_onSprite;
				notification_toggles[0].GetComponent<Image>().sprite = right_offSprite;
				notification_toggles[0].GetComponentInChildren<Text>().color = blueColor;
				// Enabling registers for push. Disabling cancels the pending notifications.
				NotificationManager.Instance.RegisterDeviceForPushNotifications();
			} else {
				NotificationManager.Instance.IsNotificationEnabled = false;
				notification_toggles[1].GetComponent<Image>().sprite = left_offSprite;
				notification_toggles[1].GetComponentInChildren<Text>().color = blueColor;
				notification_toggles[0].GetComponent<Image>().sprite = right_onSprite;
			}
			// Reports the current on/off state of both switches, read from their index-1 toggles.
			AnalyticsManager.FireUserSettingsInfo(notification_toggles[1].isOn,sound_toggles[1].isOn);
		}
	}

	/// <summary>
	/// Same flow as the notification handler, but the state is written to PlayerPrefs "Sound" as 1
	/// or 0.
	/// </summary>
	public void OnSoundToggleAction(Toggle toggle) {
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
		if (toggle.isOn) {
			toggle.GetComponentInChildren<Text>().color = Color.white;
			if (sound_toggles[1].isOn) {
				PlayerPrefs.SetInt("Sound", 1);
				sound_toggles[1].GetComponent<Image>().sprite = left_onSprite;
				sound_toggles[0].GetComponent<Image>().sprite = right_offSprite;
				sound_toggles[0].GetComponentInChildren<Text>().color = blueColor;
			} else {
				PlayerPrefs.SetInt("Sound", 0);
				sound_toggles[1].GetComponent<Image>().sprite = left_offSprite;
				sound_toggles[1].GetComponentInChildren<Text>().color = blueColor;
				sound_toggles[0].GetComponent<Image>().sprite = right_onSprite;
			}
			AnalyticsManager.FireUserSettingsInfo(notification_toggles[1].isOn,sound_toggles[1].isOn);
		}
	}

	/// <summary>
	/// Asks for confirmation with the buttons "NO" and "YES"; GameManager's logout runs only when
	/// the OK side is pressed.
	/// </summary>
	void Logout() {
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
		UIManager.Instance.alertViewController.CreateAlert ("Logout", "Are you sure you would like to logout?", AlertType.OkCancel, new List<string>() { "NO", "YES" },
			(bool isOkButtonPressed) => {
				if (isOkButtonPressed) {
					GameManager.getInstance().Logout();
				}
			});
	}
}

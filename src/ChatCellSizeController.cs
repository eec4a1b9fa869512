/*
 * Fills one chat message cell: it sets the sender's display name and profile picture, shows the
 * message text and time, and then sets the cell's layout height from its background size. SetView
 * is the entry point. Your own messages are shown as typed. Other people's messages go through the
 * Process coroutine, which asks a translation endpoint for the current language and falls back to
 * the original text on error. Both text paths end in SetCellSize, which waits a frame before it
 * reads the background's height. TapAction opens the profile of the user whose id SetView stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChatCellSizeController : MonoBehaviour
{
    #region Initialization

    #endregion

    #region Public properties
    public LayoutElement layoutElement;
    public RectTransform backGround;
    public Image profileImage;
    public Text nickNameText, descriptionText, timeText;
    public Button tapButton;
    /// <summary>
    /// Holds the sender id with any "_fifa" part cut off, and TapAction opens the profile for this
    /// id.
    /// </summary>
    private string user_id;

    #endregion

    #region Private Properties

    #endregion

    #region Private Functions

    #endregion

    #region Public Functions
    public void SetView(string user_id, string profile_picture, string nick_name, string msg, string timeStr, bool isOwnText)
    {
        // Cuts off the last five characters, so "abc_fifa" (8 characters) becomes "abc".
        if (user_id.Contains("_fifa"))
        {
            this.user_id = user_id.Substring(0, (user_id.Length - 5));
        }
        else
        {
            this.user_id = user_id;
        }

        // When profile_picture is null, the name and picture are left as they are, and only the
        // message and time are set.
        if (profile_picture != null)
        {
            var userdetails = GameManager.getInstance().dataHandler.GetLatestUserDetails();
            string username = userdetails.user_id;
            // An empty nick name means the user's details must be fetched. The reply is queued
            // onto the main thread because Unity objects may only be changed there. The `this !=
            // null` check uses Unity's destroyed-object test, so a cell destroyed before the reply
            // arrives is skipped.
            if (string.IsNullOrEmpty(nick_name))
            {
                GameManager.getInstance()
                .apiHandler
                .GetUserForId(this.user_id,true ,(model) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if(model != null && this!= null)
                        {
                            nick_name = model.nick_name;
                            this.name = nick_name;
                            nickNameText.text = nick_name;
                            profile_picture = model.profile_picture;
                            // The flag is true when the player's user id equals the user_id
                            // parameter as it was passed in, with any suffix still attached.
                            GameManager.getInstance().GetProfilePic(model.profile_picture, username.Equals(user_id), (sprite) =>
                            {
                                if (profileImage != null)
                                {
                                    profileImage.sprite = sprite;
                                }
                            });
                        }
                    });
                });
                
            }
            else
            {
                GameManager.getInstance().GetProfilePic(profile_picture, username.Equals(user_id), (sprite) =>
                {
                    if (profileImage != null)
                    {
                        profileImage.sprite = sprite;
                    }
                });
                nickNameText.text = nick_name;
            }
        }
        if (isOwnText)
        {
            descriptionText.text = msg;
            StartCoroutine(SetCellSize());
        }
        else
        {
            StartCoroutine(Process(LocalizationManager.Instance.GetCurrentLanguage(), msg));
        }
        timeText.text = timeStr;
    }

    /// <summary>
    /// Waits one frame so the layout has sized the background to the new text before its height is
    /// read. For example, a background 200 high gives a preferredHeight of 200 / 2 + 30 = 130.
    /// </summary>
    IEnumerator SetCellSize()
    {
        yield return null;

        layoutElement.preferredHeight = backGround.sizeDelta.y / 2 + 30;
    }

    #region UI Action Methods

    /// <summary>
    /// The button stays disabled while the profile screen is created, so a quick double tap cannot
    /// open two screens. EnableButton turns it back on 0.1 s later.
    /// </summary>
    public void TapAction()
    {
        if (!tapButton.interactable)
            return;

        tapButton.interactable = false;

        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        GameObject friendsProfileViewPanelObject =  UIManager.Instance.CreateSubScreen("Prefabs/User_Profile/FriendsProfileViewPanel", 2, null, true);
        OtherUserProfileView friendsProfileViewPanel = friendsProfileViewPanelObject.GetComponent<OtherUserProfileView>();
        friendsProfileViewPanel.SetView(user_id, null);
        Invoke("EnableButton", 0.1f);
    }

    void EnableButton()
    {
        // Clears any other EnableButton calls still pending, so a single restore ends them all.
        CancelInvoke(nameof(EnableButton));
        tapButton.interactable = true;
    }

    #endregion

    /// <summary>
    /// The text is URL-escaped, and a null text is sent as empty. On success the JSON is read
    /// through TranslationRoot and the first translation is shown. On a request error the original
    /// text is shown instead. Both branches then resize the cell.
    /// </summary>
    public IEnumerator Process(string targetLang, string sourceText)
    {
        var sourceLang = "auto";
        string url = AppConfig.Instance.googleTranslateURL + "?q=" + Uri.EscapeDataString(sourceText ?? string.Empty) + "&target=" + targetLang + "&key=" + AppConfig.Instance.googleTranslateAPIKey;

        WWW www = new WWW(url);
        yield return www;

        if (www.isDone)
        {

            if (string.IsNullOrEmpty(www.error))
            {

                TranslationRoot responseObject = JsonUtility.FromJson<TranslationRoot>(www.text);
                descriptionText.text = responseObject.data.translations[0].translatedText;
                StartCoroutine(SetCellSize());
            }
            else
            {
                descriptionText.text = sourceText;
                StartCoroutine(SetCellSize());
            }
        }
    }


    #endregion
}

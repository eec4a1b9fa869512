/*
 * Runs the community forum screen on one SendBird open channel. Each time the object is enabled it
 * fetches the player's details. While no channel has been entered, it connects to SendBird when
 * needed, enters the channel and loads recent history as cells under content. It also registers a
 * handler that appends incoming messages. currentChannel stays null until the channel is entered,
 * and both sending and history loading check it. Update shrinks the scroll view while the input
 * field has focus, restores the saved size afterwards and scrolls to the newest message each time.
 */
#region 

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SendBird;

#endregion

public class CommunityChat : MonoBehaviour
{
    /// <summary>
    /// Parent for every chat cell; history, sent and received messages are all instantiated under
    /// it in the order they are created.
    /// </summary>
    public RectTransform content;
    /// <summary>
    /// OnEnable overwrites this with the same literal, so a value set in the inspector has no
    /// effect once the object is enabled.
    /// </summary>
    public string channelUrl = "panini_fifa";
    public InputField msg;
    public List<ChatListDataModel> chatMsgList = null;
    public GameObject PlayerPrefab;
    public GameObject FriendPrefab;
    UserDetailsResponseModel userDetails;

    public GameObject SendMsgBtn;

    public int msgtoDisp = 10;

    /// <summary>
    /// Created on the first OnEnable and given the player's user id on each successful details
    /// fetch.
    /// </summary>
    List<string> GrpChatUserIDS;
    SendBirdClient.ChannelHandler channelHandler;
    /// <summary>
    /// Null until GetForum has entered the channel. getOldMsgForum loads only while it is null, and
    /// SendMsgBtnAction sends only once it is set.
    /// </summary>
    OpenChannel currentChannel;
    TopPanel toppanel;
    OpenChannelListQuery mChannelListQuery;
    Vector2 prevPosIPField;
    Vector2 prevPosSendBtn;

    public ScrollRect scrollrect;
    /// <summary>
    /// Scroll view size captured in OnEnable; Update restores it after the input field loses focus.
    /// </summary>
    Vector2 scrollViewSize;

    GameObject SendMsgButton;
    public Image sendMsgActive_Icon;
    public InputField ip;
    public Image BackGroundImg;
    public GameObject PlaceHolder;
    public Text inputFieldText;
    public GameObject sendMsgInfo;

    void OnEnable()
    {
        channelUrl = "panini_fifa";

        if (scrollrect != null)
        {
            scrollViewSize = scrollrect.GetComponent<RectTransform>().sizeDelta;
        }

        TopPanel toppanel = FindObjectOfType<TopPanel>();
        if (toppanel != null)
        {
            toppanel.titleText.gameObject.SetActive(true);
            toppanel.titleText.text = LocalizationManager.Instance.GetText("Forum");
            toppanel.searchInputField.gameObject.SetActive(false);
        }

        if (GrpChatUserIDS == null)
        {
            GrpChatUserIDS = new List<string>();
        }


        // The player's details are needed first: getOldMsgForum connects with user_id and GetForum
        // compares senders against it, so both run only inside this callback. On null details the
        // spinner is stopped and nothing is loaded or registered.
        GameManager.getInstance().dataHandler.GetUpdatedUserDetails(true, delegate (UserDetailsResponseModel details)
        {
            if (details != null)
            {
                userDetails = details;

                getOldMsgForum();
                GrpChatUserIDS.Add(userDetails.user_id);


                Initialize();
            }
            else
            {
                GameManager.getInstance().stopLoadingSpinner();
            }
        });
    }


    /// <summary>
    /// Repeats the title setup from OnEnable; Unity calls Start once, after the first OnEnable.
    /// </summary>
    private void Start()
    {
        TopPanel toppanel = FindObjectOfType<TopPanel>();
        if (toppanel != null)
        {
            toppanel.titleText.gameObject.SetActive(true);
            toppanel.titleText.text = LocalizationManager.Instance.GetText("Forum");
            toppanel.searchInputField.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Builds a handler that appends a friend-style cell for each user message on the entered open
    /// channel. It registers the handler under the fixed key "CommunityChat", which OnDestroy uses
    /// to remove it. Each OnEnable calls this again with a new handler under the same key.
    /// </summary>
    void Initialize()
    {
        channelHandler = new SendBirdClient.ChannelHandler();
        channelHandler.OnMessageReceived = (BaseChannel channel, BaseMessage message) =>
        {
            // Drops group-channel traffic and messages from other open channels by comparing the
            // URL with the entered channel.
            if (channel.IsOpenChannel() && currentChannel.Url == channel.Url)
            {
                if (message is UserMessage)
                {
                    UserMessage userMessage = (UserMessage)message;
                    GameObject go = Instantiate(FriendPrefab, content.transform, false);
                    go.name = userMessage.Sender.Nickname;
                    // Indices follow the order in which GetComponentsInChildren returns the friend
                    // prefab's Text components: 0 nickname, 1 message, 2 time. Reordering that
                    // prefab's hierarchy changes which field gets which value.
                    Text[] txt = go.GetComponentsInChildren<Text>();
                    txt[1].text = userMessage.Message;
                    txt[2].text = ConvertToToTimestamp(userMessage.CreatedAt);
                    txt[0].text = userMessage.Sender.Nickname;

                    // pic[2] is the avatar slot in the friend prefab; the bool passed to
                    // GetProfilePic says whether the sender is the current player.
                    Image[] pic = go.GetComponentsInChildren<Image>();
                    string playerid = GameManager.getInstance().dataHandler.GetLatestUserDetails().user_id;
                    GameManager.getInstance().GetProfilePic(userMessage.Sender.ProfileUrl, userMessage.Sender.UserId.Equals(playerid), delegate (Sprite sprite)
                    {
                        if (pic != null)
                        {
                            pic[2].sprite = sprite;
                        }
                    });
                }

                // Reassigns the channel from the event; the URL check above means it refers to the
                // same channel that was entered.
                currentChannel = (OpenChannel)channel;
            }
        };
        SendBirdClient.AddChannelHandler("CommunityChat", channelHandler);
    }

    private void OnDestroy()
    {
        SendBirdClient.RemoveChannelHandler("CommunityChat");
    }

    /// <summary>
    /// Expects msg to hold a space with at least two characters before it, otherwise Substring
    /// throws. It compares the first two characters of msg with the first two of the current UTC
    /// time string, which uses the current culture's DateTime format. On a mismatch it returns the
    /// whole current UTC time string; on a match it returns the part of msg after the first space.
    /// </summary>
    public string checkToDisplayTime(string msg)
    {
        if (msg == null)
        {
            return string.Empty;
        }

        string combinedString = msg;
        int firstspace = combinedString.IndexOf(" ") + 1;

        string TimeFromServer = combinedString.Substring(0, firstspace);
        string Time = combinedString.Substring(firstspace, combinedString.Length - firstspace);

        string currentUTCTime = System.DateTime.UtcNow.ToString();

        string CurrUTCDateHour = currentUTCTime.Substring(0, 2);

        string hourfromserver = TimeFromServer.Substring(0, 2);

        if (!hourfromserver.Equals(CurrUTCDateHour))
        {
            msg = currentUTCTime;
        }
        else
        {
            msg = Time;
        }

        return msg;
    }


    public void CancelMsgBtnAction()
    {
        msg.text = string.Empty;
    }

    /// <summary>
    /// Sends only when there is text and an entered open channel, passing the current UTC time
    /// string as the message data. On a SendBird error the callback returns early and the typed
    /// text stays. On success it appends a player cell, clears the input and scrolls down.
    /// </summary>
    public void SendMsgBtnAction()
    {
        if (msg != null && msg.text != string.Empty && currentChannel != null && currentChannel.IsOpenChannel())
        {

            currentChannel.SendUserMessage(msg.text, System.DateTime.UtcNow.ToString(), delegate (UserMessage userMessage, SendBirdException e)
            {
                if (e != null)
                {
                    return;
                }

                GameObject playerGameObject = Instantiate(PlayerPrefab, content.transform, false);
                // The player prefab orders its Text components differently from the friend prefab:
                // 0 time, 1 nickname, 2 message; pic[4] is its avatar image.
                Text[] txt = playerGameObject.GetComponentsInChildren<Text>();

                txt[2].text = userMessage.Message;
                txt[0].text = ConvertToToTimestamp(userMessage.CreatedAt);
                txt[1].text = userMessage.Sender.Nickname;

                Image[] pic = playerGameObject.GetComponentsInChildren<Image>();

                // Without a profile picture URL the cell keeps the prefab's default image.
                if (userDetails.profile_picture != null)
                {
                    string playerid = GameManager.getInstance().dataHandler.GetLatestUserDetails().user_id;
                    GameManager.getInstance().GetProfilePic(userDetails.profile_picture, userDetails.user_id.Equals(playerid), delegate (Sprite sprite)
                    {
                        if (pic != null)
                        {
                            pic[4].sprite = sprite;
                        }
                    });


                }

                msg.text = string.Empty;

                StartCoroutine(setToLastMsg());
                sendMsgActive_Icon.enabled = false;
            });
            // Set as soon as the send is requested, before and regardless of the SendBird result.
            GameManager.getInstance().groupChat = "YES";
        }
    }

    /// <summary>
    /// Does nothing once a channel has been entered, so re-enabling the screen does not reload
    /// history. Otherwise it shows the spinner and connects first when the SendBird connection is
    /// not open, then calls GetForum. GetForum stops the spinner after loading or on a SendBird
    /// error.
    /// </summary>
    public void getOldMsgForum()
    {

        if (currentChannel == null)
        {
            GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
            if (SendBirdClient.GetConnectionState() != SendBirdClient.ConnectionState.OPEN)
            {
                // The SendBird user id is the app user id with "_fifa" appended. GetForum strips
                // that suffix to recognise the user's own messages.
                SendBirdClient.Connect(userDetails.user_id + "_fifa", delegate (User user, SendBirdException _e)
                {
                    // A failed connection only shows an informational alert; GetForum is still
                    // called after it, whatever button is pressed.
                    if (_e != null)
                    {
                        List<string> buttonTitles;
                        buttonTitles = new List<string>();
                        buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
                        UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("Chat").ToUpper(), LocalizationManager.Instance.GetText("UserNotRegisteredForChat").ToUpper(), AlertType.Information, buttonTitles, delegate (bool isOkButtonPressed)
                        {
                            if (isOkButtonPressed)
                            {
                                return;
                            }
                        });
                    }

                    GetForum();
                });

            }
            else
            {
                GetForum();
            }
        }
    }

    /// <summary>
    /// Chains three SendBird callbacks: fetch the channel by channelUrl, enter it, then load up to
    /// 100 earlier messages. currentChannel is set only after a successful Enter, so
    /// SendMsgBtnAction cannot send before then.
    /// </summary>
    void GetForum()
    {
        OpenChannel.GetChannel(channelUrl, delegate (OpenChannel openChannel, SendBirdException e)
        {
            if (e != null)
            {
                GameManager.getInstance().stopLoadingSpinner();
                return;
            }

            // Enter the open channel
            openChannel.Enter(delegate (SendBirdException e1)
            {
                if (e1 != null)
                {
                    GameManager.getInstance().stopLoadingSpinner();
                    return;
                }

                // Set global channel variable
                currentChannel = openChannel;

                // Show contents to UI
                PreviousMessageListQuery prevMessageListQuery = currentChannel.CreatePreviousMessageListQuery();
                if (!currentChannel.IsOpenChannel())
                {
                    return;
                }

                // The false argument leaves the library's reverse flag off, and the loop builds
                // cells in the order the list is returned. Non-user messages get no cell.
                prevMessageListQuery.Load(100, false, delegate (List<BaseMessage> messages, SendBirdException e2)
                {
                    if (e2 != null)
                    {
                        GameManager.getInstance().stopLoadingSpinner();
                        return;
                    }

                    for (var i = 0; i < messages.Count; i++)
                    {
                        var userMessage = messages[i] as UserMessage;
                        if (userMessage != null)
                        {

                            GameObject playerGameObject;
                            string userId = userMessage.Sender.UserId;
                            // Removes the last five characters, e.g. "123_fifa" becomes "123",
                            // before comparing with the app user id.
                            if (userId.Contains("_fifa"))
                            {
                                userId = userId.Substring(0, userId.Length - 5);
                            }

                            // Own messages use PlayerPrefab with the player's nickname as object
                            // name, all others use FriendPrefab; the last SetView argument marks
                            // which.
                            if (userId.Equals(userDetails.user_id))
                            {
                                playerGameObject = Instantiate(PlayerPrefab, content.transform, false);
                                playerGameObject.name = userDetails.nick_name;

                                playerGameObject.GetComponent<ChatCellSizeController>().SetView(userMessage.Sender.UserId, userMessage.Sender.ProfileUrl, userMessage.Sender.Nickname, userMessage.Message, ConvertToToTimestamp(userMessage.CreatedAt), true);
                            }
                            else
                            {
                                playerGameObject = Instantiate(FriendPrefab, content.transform, false);
                                playerGameObject.name = userMessage.Sender.Nickname;
                                playerGameObject.GetComponent<ChatCellSizeController>().SetView(userMessage.Sender.UserId, userMessage.Sender.ProfileUrl, userMessage.Sender.Nickname, userMessage.Message, ConvertToToTimestamp(userMessage.CreatedAt), false);
                            }
                        }
                    }

                    // Unity cannot start a coroutine on an inactive object, and this callback may
                    // arrive after the screen was hidden.
                    if (this.gameObject.activeInHierarchy)
                    {
                        StartCoroutine(setToLastMsg());
                    }

                    GameManager.getInstance().stopLoadingSpinner();
                });
            });
        });
    }


    /// <summary>
    /// value is milliseconds since the Unix epoch, as CreatedAt provides. The local
    /// DateTime.ToString() result is split at its first space, and the date part keeps that
    /// trailing space. Without any space, firstspace is 0, the date part is empty and the whole
    /// string counts as the time.
    /// </summary>
    string ConvertToToTimestamp(long value)
    {
        System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        System.DateTime date = epoch.AddMilliseconds(value).ToLocalTime();

        string combinedString = date.ToString();
        int firstspace = combinedString.IndexOf(" ") + 1;

        string firstDateTime = combinedString.Substring(0, firstspace);
        string time = combinedString.Substring(firstspace, combinedString.Length - firstspace);


        // Compares the local calendar date of the message with today's local date. A match shows
        // only the time; otherwise only the date is shown.
        if (date.Date != System.DateTime.Now.Date)
        {
            return firstDateTime;
        }

        return time;
    }


    /// <summary>
    /// Waits half a second so the layout can grow with new cells, then sets the normalized position
    /// to 0, the bottom of a vertical ScrollRect.
    /// </summary>
    IEnumerator setToLastMsg()
    {
        yield return new WaitForSeconds(0.5f);
        scrollrect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// True while the view is shrunk for the focused input field, so the resize happens once per
    /// focus change rather than every frame.
    /// </summary>
    bool once;

    /// <summary>
    /// Fraction of the height removed while typing: a height of 1000 becomes 1000 - 1000 * 0.15 =
    /// 850.
    /// </summary>
    float decScrollContent = 0.15f;

    void Update()
    {
        if (msg.isFocused)
        {
            if (!once)
            {
                once = true;

                float shrunkHeight;
                shrunkHeight = scrollrect.GetComponent<RectTransform>().sizeDelta.y - scrollrect.GetComponent<RectTransform>().sizeDelta.y * decScrollContent;

                scrollrect.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollrect.GetComponent<RectTransform>().sizeDelta.x, shrunkHeight);
                StartCoroutine(setToLastMsg());

            }
        }
        else
        {
            // Restores the size captured in OnEnable instead of reversing the shrink, so any size
            // change made in the meantime is discarded.
            if (once)
            {
                scrollrect.GetComponent<RectTransform>().sizeDelta = scrollViewSize;
                once = false;
                StartCoroutine(setToLastMsg());
            }
        }
    }
}

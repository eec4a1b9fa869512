/*
 * Runs a one-to-one chat screen on a SendBird group channel between the player and one friend. The
 * caller sets the friend through SetFrndProfile before Start, because Initialize reads friend to
 * build the member list of suffixed ids. Initialize asks SendBird for the channel and, once it
 * exists, loads history into cells under content. It also registers a live handler under the key
 * "OneToOneChat", which OnDestroy removes. Sending appends a player cell, and Update shrinks the
 * scroll view while the input field has focus.
 */
#region 
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SendBird;
#endregion

public class OneToOneChat : MonoBehaviour
{
    public RectTransform content;
    public InputField msg;
    public List<ChatListDataModel> chatMsgList = null;
    public GameObject prefab;
    public GameObject friendPrefab;
    UserDetailsResponseModel userDetails;
    /// <summary>
    /// Member ids passed to CreateChannelWithUserIds, each carrying the chat suffix; setFrndID and
    /// Initialize can both add the friend, so it may appear twice.
    /// </summary>
    List<string> GrpChatUserIDS;
    SendBirdClient.ChannelHandler channelHandler;
    UserDetailsResponseModel friend;
    /// <summary>
    /// Null until CreateChannelWithUserIds succeeds; sending, history loading and the live handler
    /// all check it first.
    /// </summary>
    GroupChannel currentChannel;

    /// <summary>
    /// Index of the first message the next history load turns into a cell; starts at 0 and becomes
    /// the clamped msgToDisp after each load.
    /// </summary>
    private int lastloadedmsgCount;
    /// <summary>
    /// Number of messages requested and shown; raised to intialMsgLimit before each load and cut to
    /// the returned count afterwards.
    /// </summary>
    private int msgToDisp;

    public int intialMsgLimit = 30;

    public int nextReloadMsg = 5;

    Vector2 prevPosIPField;
    Vector2 prevPosSendBtn;

    public GameObject SendMsgBtn;

    string friendName = string.Empty;


    public ScrollRect scrollrect;
    Vector2 scrollViewSize;

    public Image sendMsgAvtive_Icon;
    public InputField ip;
    public Image BackGroundImg;
    public GameObject PlaceHolder;
    public Text inputFieldText;
    public GameObject sendMsgInfo;

    private void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        if (scrollrect != null)
        {
            scrollViewSize = scrollrect.GetComponent<RectTransform>().sizeDelta;
        }

        if (GrpChatUserIDS == null)
        {
            GrpChatUserIDS = new List<string>();
        }

        // The player's id joins the member list inside this callback, with the chat suffix
        // appended.
        GameManager.getInstance().dataHandler.GetUpdatedUserDetails(false, delegate (UserDetailsResponseModel details)
        {
            if (details != null)
            {
                userDetails = details;
                GrpChatUserIDS.Add(userDetails.user_id + "_fifa");
            }
        });

        // Created here, before getMsgFromFrnd assigns its OnMessageReceived, which needs a
        // non-null handler.
        channelHandler = new SendBirdClient.ChannelHandler();

        // Without a friend set through SetFrndProfile only the player's id can be in the list. The
        // friend's id is used as is when it already contains the suffix; otherwise the suffix is
        // appended.
        if (friend != null && friend.user_id != null)
        {
            if (friend.user_id.Contains("_fifa"))
            {
                GrpChatUserIDS.Add(friend.user_id);
            }
            else
            {
                GrpChatUserIDS.Add(friend.user_id + "_fifa");
            }

            TopPanel toppanel = FindObjectOfType<TopPanel>();
            if (toppanel != null)
            {
                toppanel.titleText.gameObject.SetActive(true);
                toppanel.titleText.text = friendName;
            }
        }

        // create one to one 
        GroupChannel.CreateChannelWithUserIds(GrpChatUserIDS, true, delegate (GroupChannel channel, SendBirdException e)
        {
            if (e != null)
            {
                return;
            }

            // Set current channel
            currentChannel = channel;
            currentChannel.MarkAsRead();

            // Show contents to UI
            getOldMsgFromFrnd();
        });

        // Listen for new messages
        getMsgFromFrnd();

        // Set push preferance to On when app is Inactive
        if (currentChannel != null)
        {
            currentChannel.SetPushPreference(true, delegate (SendBirdException e)
           {
               if (e != null)
               {
                   return;
               }
           });
        }


        SendBirdClient.AddChannelHandler("OneToOneChat", channelHandler);

        TopPanel toppanelOld = FindObjectOfType<TopPanel>();
    }

    private void OnDestroy()
    {
        SendBirdClient.RemoveChannelHandler("OneToOneChat");
    }

    /// <summary>
    /// Appends the suffixed id of a profile already set through SetFrndProfile, even if the list
    /// already holds it, and shows frndname as the header title.
    /// </summary>
    public void setFrndID(string frndid, string frndname)
    {
        if (GrpChatUserIDS == null)
        {
            GrpChatUserIDS = new List<string>();
        }
        if (friend != null)
        {
            if (friend.user_id.Contains("_fifa"))
            {
                GrpChatUserIDS.Add(friend.user_id);
            }
            else
            {
                GrpChatUserIDS.Add(friend.user_id + "_fifa");
            }
        }


        friendName = frndname;

        TopPanel toppanel = FindObjectOfType<TopPanel>();
        if (toppanel != null)
        {
            toppanel.titleText.gameObject.SetActive(true);
            toppanel.titleText.text = friendName;
        }
    }


    /// <summary>
    /// A null profile is ignored. This must run before Start for the friend to join the channel
    /// members.
    /// </summary>
    public void SetFrndProfile(UserDetailsResponseModel frnd)
    {
        if (frnd != null)
        {
            friend = frnd;
            friendName = friend.nick_name;
            TopPanel toppanel = FindObjectOfType<TopPanel>();
            if (toppanel != null)
            {
                toppanel.titleText.gameObject.SetActive(true);
                toppanel.titleText.text = friendName;
            }
        }
    }

    public void CancelMsgBtnAction()
    {
        msg.text = string.Empty;
    }

    /// <summary>
    /// The cell is added only after SendBird confirms the message. The scroll and icon change
    /// happen right after the request, and oneChat is set even when no channel exists yet.
    /// </summary>
    public void SendMsgBtnAction()
    {
        if (msg.text != null && msg.text != string.Empty)
        {
            // Holds the name, picture URL and text that the success callback reads.
            ChatListDataModel chatListModel = new ChatListDataModel();
            chatListModel.userName = userDetails.nick_name;
            if (userDetails.profile_picture != null)
            {
                chatListModel.profileImgUrl = userDetails.profile_picture;
            }
            chatListModel.lastMsg = msg.text;

            if (currentChannel != null)
            {
                // Send message to SendBird server
                currentChannel.SendUserMessage(chatListModel.lastMsg, System.DateTime.UtcNow.ToString(), delegate (UserMessage userMessage, SendBirdException e)
                {
                    if (e != null)
                    {
                        return;
                    }

                    GameObject playerGameObject = Instantiate(prefab, content.transform, false);
                    playerGameObject.name = chatListModel.userName;
                    playerGameObject.GetComponent<ChatCellSizeController>().SetView(userDetails.user_id, userDetails.profile_picture, userDetails.nick_name, msg.text, ConvertToToTimestamp(userMessage.CreatedAt), true);

                    msg.text = string.Empty;
                });
                StartCoroutine(setToLastMsg());
                sendMsgAvtive_Icon.enabled = false;
            }
            GameManager.getInstance().oneChat = "YES";
        }
    }

    /// <summary>
    /// Replaces the handler's OnMessageReceived; channelHandler must already exist, as Initialize
    /// ensures.
    /// </summary>
    public void getMsgFromFrnd()
    {
        // Accepts user messages from the open channel (currentChannel) only. The header shows
        // the latest sender's nickname.
        channelHandler.OnMessageReceived = (BaseChannel channel, BaseMessage message) =>
        {
            // Matches a group channel whose URL equals the created channel; each user message
            // there becomes a friend cell. Messages from any other channel skip this block but
            // still trigger the scroll below.
            if (channel.IsGroupChannel() && currentChannel != null && currentChannel.Url == channel.Url)
            {
                if (message is UserMessage)
                {
                    UserMessage userMessage = (UserMessage)message;
                    GameObject frndGameObject = Instantiate(friendPrefab, content.transform, false);
                    frndGameObject.name = userMessage.Sender.Nickname;
                    frndGameObject.GetComponent<ChatCellSizeController>().SetView(userMessage.Sender.UserId, userMessage.Sender.ProfileUrl, userMessage.Sender.Nickname, userMessage.Message, ConvertToToTimestamp(userMessage.CreatedAt), false);

                    TopPanel toppanel = FindObjectOfType<TopPanel>();
                    if (toppanel != null)
                    {
                        toppanel.titleText.gameObject.SetActive(true);
                        toppanel.titleText.text = userMessage.Sender.Nickname;
                    }
                }
                // Reached for any message of the open channel, including non-user ones.
                currentChannel.MarkAsRead();
            }
            StartCoroutine(setToLastMsg());
        };
    }

    /// <summary>
    /// Same conversion as the community screen: milliseconds since the Unix epoch to local time,
    /// returning the date part for other days and the time part for today.
    /// </summary>
    string ConvertToToTimestamp(long value)
    {
        System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        System.DateTime date = epoch.AddMilliseconds(value).ToLocalTime();

        string combinedString = date.ToString();
        int firstspace = combinedString.IndexOf(" ") + 1;

        string firstDateTime = combinedString.Substring(0, firstspace);
        string time = combinedString.Substring(firstspace, combinedString.Length - firstspace);

        if (date.Date != System.DateTime.Now.Date)
        {
            return firstDateTime;
        }

        return time;
    }

    /// <summary>
    /// Requests at least intialMsgLimit messages and turns those from lastloadedmsgCount up to the
    /// returned count into cells. Example: the first call requests 30 and gets 12 back, so
    /// msgToDisp becomes 12, cells 0 to 11 are built and lastloadedmsgCount becomes 12. A later
    /// call requests 30 again and starts at index 12.
    /// </summary>
    public void getOldMsgFromFrnd()
    {
        if (currentChannel != null)
        {
            PreviousMessageListQuery prevMessageListQuery = currentChannel.CreatePreviousMessageListQuery();
            if (msgToDisp < intialMsgLimit)
            {
                msgToDisp = intialMsgLimit;
            }

            prevMessageListQuery.Load(msgToDisp, false, delegate (List<BaseMessage> messages, SendBirdException e2)
            {
                if (e2 != null)
                {
                    return;
                }

                if (msgToDisp > messages.Count)
                {
                    msgToDisp = messages.Count;
                }

                // A scroll coroutine is started for every message in the range, whether it is a
                // user message or not.
                for (int i = lastloadedmsgCount; i < msgToDisp; i++)
                {
                    UserMessage userMessage = messages[i] as UserMessage;
                    if (userMessage != null)
                    {

                        GameObject playerGameObject;
                        // Compares the sender with the player's chat id, the app user id with
                        // "_fifa" appended, e.g. "42_fifa" for "42".
                        if (userMessage.Sender.UserId.Equals(userDetails.user_id + "_fifa"))
                        {
                            playerGameObject = Instantiate(prefab, content.transform, false);
                            playerGameObject.name = userDetails.nick_name;
                            playerGameObject.GetComponent<ChatCellSizeController>().SetView(userMessage.Sender.UserId, userMessage.Sender.ProfileUrl, userMessage.Sender.Nickname, userMessage.Message, ConvertToToTimestamp(userMessage.CreatedAt), true);
                        }
                        else
                        {
                            playerGameObject = Instantiate(friendPrefab, content.transform, false);
                            playerGameObject.name = userMessage.Sender.Nickname;
                            playerGameObject.GetComponent<ChatCellSizeController>().SetView(userMessage.Sender.UserId, userMessage.Sender.ProfileUrl, userMessage.Sender.Nickname, userMessage.Message, ConvertToToTimestamp(userMessage.CreatedAt), false);
                        }
                    }
                    StartCoroutine(setToLastMsg());
                }
                lastloadedmsgCount = msgToDisp;
            });

            // Called right after the load request, without waiting for its result.
            currentChannel.MarkAsRead();
        }
    }

    public void OnScrollValueChange()
    {

    }

    /// <summary>
    /// Waits half a second for the layout to include new cells, then moves to the bottom
    /// (normalized position 0).
    /// </summary>
    IEnumerator setToLastMsg()
    {
        yield return new WaitForSeconds(0.5f);
        scrollrect.verticalNormalizedPosition = 0;
    }

    bool once;

    /// <summary>
    /// Fraction of the height removed while typing: a height of 800 becomes 800 - 800 * 0.25 = 600.
    /// </summary>
    float decScrollContent = 0.25f;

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
            if (once)
            {
                // Restores the size saved in Initialize and scrolls back to the newest message.
                scrollrect.GetComponent<RectTransform>().sizeDelta = scrollViewSize;
                once = false;
                StartCoroutine(setToLastMsg());
            }
        }
    }
}

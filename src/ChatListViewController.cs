/*
 * Lists the player's private chat channels from SendBird in a table view and opens a one-to-one
 * chat when a row is tapped. Start fetches the player's details and then calls InitializeModels.
 * InitializeModels queries the player's group channels, turns each into a ChatListDataModel,
 * merges it into chatList by user name and reloads the table. It then reschedules itself every 10
 * seconds until OnDisable cancels it. OnEnable and OnDisable attach and detach the table's data
 * delegates and the top panel title, and OnEnable restarts the polling once the first load is
 * done. ChatListCell draws each row and may translate its last message. The Translation classes
 * mirror the translation response JSON.
 */
using SendBird;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChatListViewController : MonoBehaviour, ISelectCell
{

    #region Initialization

    #endregion

    #region Public properties

    public TableView tableView;
    /// <summary>
    /// Rows in display order, at most one per user name. The list is re-sorted by unread count,
    /// highest first, whenever a pass adds a row.
    /// </summary>
    public List<ChatListDataModel> chatList;
    private GroupChannelListQuery mGroupChannelListQuery;
    private UserDetailsResponseModel userDetails;
    public List<string> mychannels;
    OneToOneChat _onetooneChat;
    TopPanel toppanel = null;
    OpenChannelListQuery mChannelListQuery;
    public GameObject noDataObject;
    /// <summary>
    /// Set once the first load has stored userDetails. OnEnable checks it before restarting the
    /// polling, because InitializeModels reads userDetails.user_id.
    /// </summary>
    bool isLoaded;
    #endregion

    #region Private Properties

    #endregion

    #region Private Functions

    #endregion

    #region Public Functions
    void OnEnable()
    {
        tableView.cellCountForTableView = this.CellCountForTableView;
        tableView.willShowCellAtIndex = this.WillShowCellAtIndex;

        toppanel = FindObjectOfType<TopPanel>();
        if (toppanel != null)
        {
            toppanel.titleText.gameObject.SetActive(true);
            toppanel.titleText.text = LocalizationManager.Instance.GetText("PrivateChat");
            toppanel.searchInputField.gameObject.SetActive(false);
        }
        // Cancels before invoking so that only one polling chain runs after the object is enabled
        // again.
        if (isLoaded)
        {
            CancelInvoke("InitializeModels");
            Invoke("InitializeModels", 0f);
        }
       StartCoroutine(Reloadtableview());

    }
    /// <summary>
    /// Reloads the table 2 seconds after enabling, whether or not the query has answered by then.
    /// </summary>
    IEnumerator Reloadtableview()
    {
        yield return new WaitForSeconds(2.0f);
        tableView.Reload();
    }
    #region Monobehaviour Functions

    private void Start()
    {
        if (mGroupChannelListQuery == null)
        {
            mGroupChannelListQuery = GroupChannel.CreateMyGroupChannelListQuery();
        }

        GameManager.getInstance()
        .dataHandler
        .GetUpdatedUserDetails(true, (details) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                userDetails = details;
                InitializeModels();
                isLoaded = true;
                tableView.Reload();
            });
        });
        
       
        
    }

    void OnDisable()
    {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
        if (toppanel != null)
        {
            toppanel.titleText.text = string.Empty;
        }
        CancelInvoke(nameof(InitializeModels));
    }
    #endregion

    #region - UITableView Methods

    int CellCountForTableView(TableView sender)
    {
        return chatList.Count;
    }

    void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        ChatListCell chatListCell = cell.GetComponent<ChatListCell>();
        if (chatListCell != null)
        {
            chatListCell.OnLoad(chatList[index], index, this);
        }
    }
    #endregion

    void InitializeModels()
    {
        // A new query is made on each pass, so Next starts from the beginning of the channel list
        // instead of continuing from where the last pass stopped.
        mGroupChannelListQuery = null;
        ChatListDataModel datamode = null;
        if (mGroupChannelListQuery == null)
        {
            mGroupChannelListQuery = GroupChannel.CreateMyGroupChannelListQuery();
        }
        if (mGroupChannelListQuery != null)
        {
            bool isReload = false;
            mGroupChannelListQuery.Next(delegate (List<GroupChannel> list, SendBirdException e)
            {
                // Errors are dropped silently and the list stays as it was. The next pass in 10 s
                // is still scheduled, because that happens outside this callback.
                if (e != null)
                {
                    // Error.
                    return;
                }


                if (list.Count == 0)
                {
                    noDataObject.SetActive(true);
                }
                else
                {
                    noDataObject.SetActive(false);
                }
                foreach (var item in list)
                {
                    datamode = new ChatListDataModel();
                    // The `as` cast yields null for message types other than UserMessage, so
                    // lastMsg and the sender id are null for them.
                    datamode.lastMsg = (item.LastMessage as SendBird.UserMessage)?.Message;
                    datamode.lastestChatSenderUserId = (item.LastMessage as SendBird.UserMessage)?.Sender?.UserId;
                    datamode.channelURL = item.Url;
                    var userids = item.Members;
                    // Takes the member whose id does not contain the player's id. If several
                    // match, the last one wins. If none match, the user fields and unreadMsg keep
                    // their defaults.
                    for (int i = 0; i < userids.Count; i++)
                    {
                        if (!userids[i].UserId.Contains(userDetails.user_id))
                        {
                            datamode.otherUserID = userids[i].UserId;
                            datamode.userName = userids[i].Nickname;
                            datamode.profileImgUrl = userids[i].ProfileUrl;
                            datamode.unreadMsg =item.UnreadMessageCount;
                        }

                    }
                    // True only when this channel added a new row. That is the only case that
                    // triggers the re-sort below.
                    var exists = false;
                    bool AlreadyPresent(ChatListDataModel x)
                    {
                        return x.userName == datamode.userName;
                    }
                    // Rows are matched by userName, not by channel URL. Two channels whose other
                    // users share a nickname therefore end up as one row.
                    bool pnewmodal = chatList.Any(AlreadyPresent);

                    if (!pnewmodal)
                    {
                        chatList.Add(datamode);
                        isReload = true;
                        exists = true;
                    }
                    else
                    {
                        bool AlreadyPresentFind(ChatListDataModel x)
                        {
                            return x.userName == datamode.userName;
                        }
                        var presentitem = chatList.Find(AlreadyPresentFind);
                        // An existing row is replaced only when its unread count has changed, so
                        // other changes such as a new last message are not applied. A replacement
                        // neither sets isReload nor re-sorts the list.
                        if (presentitem.unreadMsg != datamode.unreadMsg)
                        {
                            bool AlreadyPresentIndex(ChatListDataModel x)
                            {
                                return x.userName == datamode.userName;
                            }
                            int index = chatList.FindIndex(AlreadyPresentIndex);
                            if (index >= 0 && index < chatList.Count)
                            {
                                chatList[index] = datamode;
                            }
                        }

                    }
                    if (exists)
                    {
                        // The LINQ sort is stable. For example, unread counts [0, 3, 1] become [3,
                        // 1, 0], and rows with equal counts keep their order.
                        chatList = chatList.OrderByDescending(x => x.unreadMsg).ToList();
                        isReload = true;
                    }

                   
                }
                // The table reloads only if at least one row was added during this pass.
                if(isReload)
                tableView.Reload();

            });
            isReload = false;
            if (this != null)
            {
                // Stops the spinner 2 s after the query is sent and polls again 10 s later.
                // OnDisable ends the loop.
                Invoke("StopSpinner", 2.0f);
                Invoke(nameof(InitializeModels), 10.0f);
            }
        }
        else
        {
            Invoke("StopSpinner", 2.0f);
        }

    }
    public void StopSpinner()
    {
        GameManager.getInstance().stopLoadingSpinner();
    }

    /// <summary>
    /// Opens the chat view and hands it the selected row's user. The unread count is cleared on the
    /// row's model, so the row shows 0 the next time it is drawn.
    /// </summary>
    public void OnSelectCell(TableViewCell selectedCell, bool isCellSelected)
    {
        ChatListCell data = selectedCell.GetComponent<ChatListCell>();
        GameManager.getInstance().CreateSubView("Prefabs/Social/Chat", 0, null, true);
        _onetooneChat = FindObjectOfType<OneToOneChat>();
        if (_onetooneChat != null)
        {
            data.dataModel.unreadMsg = 0;
            _onetooneChat.SetFrndProfile(data.dataModel.UserDetails());
            _onetooneChat.Initialize();
            _onetooneChat.setFrndID(data.dataModel.otherUserID, data.dataModel.userName);
        }
    }

    public bool CanSelectCell(TableViewCell selectedCell)
    {
        return false;
    }

    public Hashtable OnGetControllerData()
    {
        return null;
    }
    #endregion
}
/// <summary>
/// Table row for one channel. OnLoad binds the row's model and the selection handler that
/// OnTapAction calls.
/// </summary>
public class ChatListCell : TableViewCell
{
    #region Initialization

    #endregion

    #region Public properties
    [Header("Hand Ref")]
    public Image proficPic;
    public Text userName;
    public Text lastMsg;
    public Text time;
    public GameObject userActive, userInActive;
    public Text unreadMsgCount;
	/// <summary>
	/// The model currently bound to this cell. It is replaced when the cell is reused for another
	/// row, and Process compares against it.
	/// </summary>
	public ChatListDataModel dataModel;
    #endregion

    #region Private Properties

    #endregion

    #region Private Functions

    #endregion

    #region Public Functions
    public void OnLoad(ChatListDataModel item, int index,ISelectCell iSelectCell)
	{
		this.iSelectCell = iSelectCell;
        dataModel = item;
        SetView();
	}
    public void SetView()
    {
        userName.text = dataModel.userName;
        lastMsg.text = dataModel.lastMsg;
        time.text = dataModel.time;
        SpriteReturn.Instance.getOnlyProfilePicFileName(dataModel.profileImgUrl);
        var details = GameManager.getInstance().dataHandler.GetLatestUserDetails();
        var username = details.UserName;
        // The flag is true when the row's userName equals the player's UserName.
        GameManager.getInstance().GetProfilePic(dataModel.profileImgUrl,username.Equals(dataModel.userName),(sprite) =>{
            if (proficPic != null)
            {
                proficPic.sprite = sprite;
            }
        });
        unreadMsgCount.text = dataModel.unreadMsg.ToString();
        // A count above zero shows both the unread badge and the userInActive object. Otherwise
        // both are hidden.
        if (dataModel.unreadMsg > 0)
        {
            
            userInActive.SetActive(true);
            unreadMsgCount.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            userInActive.SetActive(false);
            unreadMsgCount.transform.parent.gameObject.SetActive(false);
        }
        // Only messages whose last sender is someone else are translated. The sender id is
        // compared with the player's chat id, the user id with "_fifa" appended.
        if(!string.IsNullOrEmpty(dataModel.lastestChatSenderUserId) && !dataModel.lastestChatSenderUserId.Equals(details.user_id + "_fifa")) {
            StartCoroutine(Process(LocalizationManager.Instance.GetCurrentLanguage(), dataModel.lastMsg));
        }
    }

    /// <summary>
    /// Translates the last-message text in place, on the same plan as the message cell's Process,
    /// except that no cell resize follows.
    /// </summary>
    public IEnumerator Process(string targetLang, string sourceText)
    {
        var sourceLang = "auto";
        var model = dataModel;
        string url = AppConfig.Instance.googleTranslateURL + "?q=" + Uri.EscapeDataString(sourceText ?? string.Empty) + "&target=" + targetLang + "&key=" + AppConfig.Instance.googleTranslateAPIKey;

        WWW www = new WWW(url);
        yield return www;
        // Reference check: if the cell was rebound to another row while the request ran, the
        // result is dropped, so a reused cell never shows another row's translation.
        if (model != dataModel) yield break;

        if (www.isDone)
        {

            if (string.IsNullOrEmpty(www.error))
            {

                TranslationRoot responseObject = JsonUtility.FromJson<TranslationRoot>(www.text);
                lastMsg.text = responseObject.data.translations[0].translatedText;
            }
            else
            {
                lastMsg.text = sourceText;
            }
        }
    }

    public void OnTapAction()
    {
        if (iSelectCell != null)
        {
            iSelectCell.OnSelectCell(this, true);
        }
    }
    #endregion
}
/// <summary>
/// JsonUtility fills only public fields of [Serializable] types, matched by name. These fields must
/// therefore match the response keys data.translations[i].translatedText.
/// </summary>
[Serializable]
public class Translation
{
    public string translatedText;
    public string detectedSourceLanguage;
}

[Serializable]
public class TranslationData
{
    public List<Translation> translations;
}

[Serializable]
public class TranslationRoot
{
    public TranslationData data;
}

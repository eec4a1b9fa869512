/*
 * A table cell for one notification. LoadView stores the data and SetView fills it in. Contest and
 * season types show only the message and the contest icon, with the level and friend parts hidden.
 * Others show the level, nickname, message, a type icon, the sent time, a relation label and a
 * downloaded profile picture. A tap marks the notification read and hands its others payload to
 * the deep link manager.
 */
using System;
using System.IO;
using DG.Tweening;
using frame8.Logic.Misc.Visual.UI.MonoBehaviours;
using UnityEngine;
using UnityEngine.UI;

public class NotificationCellView : TableViewCell {

    public GameObject levelObject;
    public GameObject friendObject;
    public Text levelNo_Text;
    public Text relationText;
    public Text friendNameText;
    public Text descriptionText;
    public Text sentTimeText;
    public Image profileImage;
    public Image rightIcon;
    [Space]
    public Sprite tradeSprite;
    public Sprite chatSprite;
    public Sprite contestSprite;
    public Sprite socialSprite;
    public Sprite contestProfileIcon;
    private Notification notificationData;
    private GameManager gameManager;

    public void LoadView(Notification data)
    {
        this.gameManager = GameManager.getInstance();

        this.notificationData = data;
        this.SetView();
    }

    private void SetView()
    {
        var isContestNotification = this.CheckForContestNotification(notificationData.alert_object.notification_type);

        if (!isContestNotification)
        {
            levelObject.SetActive(true);
            friendObject.SetActive(true);
            this.levelNo_Text.text = notificationData.alert_object.level.ToString();
            this.friendNameText.text = notificationData.alert_object.nick_name;
            this.descriptionText.text = notificationData.message;
            // Types other than Trade, Chat and Social get a null sprite.
            this.rightIcon.sprite = SetRightIcon(notificationData.alert_object.notification_type);
            this.sentTimeText.text = ConvertToToTimestamp(notificationData.sent_time);
            this.SetRelation(notificationData.alert_object.relation);
            var downloadURL = notificationData.alert_object.profile_picture;

            // With no URL, no download starts and the image keeps the sprite it already had.
            if (!string.IsNullOrEmpty(downloadURL))
            {
                gameManager.DownloadFile(downloadURL, Application.temporaryCachePath, Path.GetFileName(downloadURL), QueuePriority.High, null, (sprite) => {
                    if (sprite != null)
                    {
                        this.profileImage.sprite = sprite;
                    }
                    else
                    {
                        // A null download result falls back to the placeholder picture from
                        // Resources.
                        this.profileImage.sprite = Resources.Load<Sprite>("Images/Social/dummypic");
                    }
                });
            }

        }else

        {
            this.descriptionText.text = notificationData.message;
            levelObject.SetActive(false);
            friendObject.SetActive(false);
            this.rightIcon.sprite = this.contestSprite;
            this.friendNameText.text = string.Empty;
        }
    }

    public void OnButtonAction()
    {
        this.gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        // Sets the flag on the shared data object only; nothing is sent from here.
        this.notificationData.is_read = true;
        gameManager.deepLinkManager.SwitchScreen(this.notificationData.others);
    }

    /// <summary>
    /// Turns Unix seconds into a local time string, then returns either its date part or its time
    /// part by comparing two characters at positions 3 and 4 with the same positions in the current
    /// UTC time string. Under a dd/MM/yyyy HH:mm:ss culture these are the month digits, so a
    /// notification from this month shows its time and an older one shows its date.
    /// </summary>
    private string ConvertToToTimestamp(long value) {
        //create a new System.DateTime representing the unix epoch
        System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        string date_time;
        //return the value as a .net System.DateTime converted to your local time
        date_time = epoch.AddSeconds(value).ToLocalTime().ToString();

        // Adding 1 keeps the space at the end of the date part and starts the time part after it.
        int spaceIndex = date_time.IndexOf(" ") + 1;
        string startString = date_time.Substring(0, spaceIndex);
        string endString = date_time.Substring(spaceIndex, date_time.Length - spaceIndex);
        string temp = startString.Substring(3, 2);
        string currentDateTime = System.DateTime.UtcNow.ToString();
        string tempCurrent = currentDateTime.Substring(3, 2);

        if (tempCurrent != temp)
        {
            return startString;
        }

        return endString;
    }

    private void SetRelation(string value)
    {
        // Codes "1", "3" and "4" are localized. "0" and "2" show the raw enum name in upper case,
        // and any other code clears the label.
        switch (value){
            case "0":
                relationText.text = SocialFriendType.None.ToString().ToUpper();
                break;
            case "1":
                relationText.text = LocalizationManager.Instance.GetText(SocialFriendType.Friend.ToString()).ToUpper();
                break;
            case "2":
                relationText.text = SocialFriendType.Follower.ToString().ToUpper();
                break;
            case "3":
                relationText.text = LocalizationManager.Instance.GetText(SocialFriendType.Following.ToString()).ToUpper();
                break;
            case "4":
                relationText.text = LocalizationManager.Instance.GetText(SocialFriendType.Block.ToString()).ToUpper();
                break;
            default:
                relationText.text = string.Empty;
                break;
        }
    }

    private Sprite SetRightIcon(string type)
    {
        Sprite icon = null;

        switch (type)
        {
            case "Trade":

                icon = tradeSprite;
                break;
            case "Chat":

                icon = chatSprite;

                break;
            case "Social":

                icon = socialSprite;
                break;
            default:

                break;
        }

        return icon;
    }

    /// <summary>
    /// Matches six exact, case-sensitive type names; null or empty counts as not a contest.
    /// </summary>
    private bool CheckForContestNotification(string notificationType)
    {

        if (string.IsNullOrEmpty(notificationType))
        {
            return false;
        }

        if (notificationType.Equals("contest_Start") ||
            notificationType.Equals("contest_Winner") ||
            notificationType.Equals("season_Winner") ||
            notificationType.Equals("season_Rewards") ||
            notificationType.Equals("contest_Rewards") ||
            notificationType.Equals("game_Completed"))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}

/*
 * A table cell for one blocked user. Load stores the row's data and the owning list, then SetView
 * fills in the nickname and fetches the profile picture asynchronously. Tapping unblock calls the
 * API; on success, the owning list drops this row and an analytics event records the unblock.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BlockedUserItem : TableViewCell
{
    [Header("Hand Refs")]
    public Image profile_Pic;
    public Text nickNameText;

    [Header("Input Refs")]
    BlockedUserDetails details;
    BlockedUsersTableView blockedUsersTableView;

    public void Load(BlockedUserDetails details, BlockedUsersTableView blockedUsersTableView)
    {
        this.details = details;
        this.blockedUsersTableView = blockedUsersTableView;

        SetView();
    }

    public void OnUnBlockTapAction()
    {
        GameManager.getInstance().apiHandler.UnBlockUser(details.user_id, true, (bool Status) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                // The API callback is queued onto the main thread. `this != null` uses Unity's
                // destroyed-object check, so a cell destroyed while the request was pending leaves
                // the list untouched.
                if (this != null && Status == true)
                {
                    blockedUsersTableView.RemoveItem(details);
                    Dictionary<string, System.Object> parameters = new Dictionary<string, System.Object>();
                    parameters.Add("Action", "UnBlock");
                    AnalyticsManager.FireAnalyticsEvent("BlockOrUnBlock", parameters);
                }
            });
        });
    }

    void SetView()
    {
        nickNameText.text = details.nick_name;

        // With no picture reference, the current sprite is kept. The callback re-checks
        // profile_Pic because the download can finish after the cell is destroyed.
        if (details.profile_picture != null)
        {
            GameManager.getInstance().GetProfilePic(details.profile_picture,
            false,
            (sprite) =>
            {
                if (profile_Pic != null)
                {
                    profile_Pic.sprite = sprite;
                }
            });
        }
    }
}

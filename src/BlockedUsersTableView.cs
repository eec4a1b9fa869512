/*
 * Fetches up to 100 blocked users once on Start and feeds them to a TableView through count and
 * cell callbacks. The callbacks are attached in OnEnable and detached in OnDisable. Cells call
 * RemoveItem after a successful unblock, which shrinks the list and reloads the table. The count
 * callback also switches the empty-state object on or off.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockedUsersTableView : MonoBehaviour {
    [SerializeField]
    private TableView tableView;
    public List<BlockedUserDetails> items;
    public GameObject noDataobject;

    #region Delegate_Callbacks
    private void OnEnable() {
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;

    }
    private void OnDisable() {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
    }

    #endregion

    #region Unity_Callbacks
    // Use this for initialization
    void Start () {
        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topPanel.transform);
        // On failure, items and the table stay as they were and only the spinner is stopped. A
        // null list on success is replaced by an empty one, so the count callback can always read
        // Count.
        GameManager.getInstance().apiHandler.GetBlockedUsers(true, "", "100", "0", (bool isSuccess, List<BlockedUserDetails> blockedUsers) => {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                GameManager.getInstance().stopLoadingSpinner();
                if (this != null)
                {
                    if (isSuccess)
                    {
                        items = blockedUsers;
                        if (items == null)
                        {
                            items = new List<BlockedUserDetails>();
                        }
                        ReLoad();
                    }
                }
            });
        });
    }


    #endregion

    void ReLoad()
    {
        tableView.Reload();
    }

    #region TableView_Callbacks
    /// <summary>
    /// The table calls this on every Reload. Setting noDataobject here keeps the empty state
    /// correct after removals as well as after the first load.
    /// </summary>
    int CellCountForTableView(TableView sender)
    {
        if (items.Count == 0)
        {
            noDataobject.SetActive(true);
        }
        else
        {
            noDataobject.SetActive(false);
        }
        return items.Count;
    }

    void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        cell.GetComponent<BlockedUserItem>().Load(items[index], this);
    }

    #endregion

    /// <summary>
    /// List.Remove drops only the first matching entry. The reload then re-binds the visible cells
    /// to the shifted indices.
    /// </summary>
    public void RemoveItem(BlockedUserDetails details)
    {
        items.Remove(details);
        tableView.Reload();
    }
}

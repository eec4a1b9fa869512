/*
 * Shows the user's unread notifications in a TableView. Awake starts with an empty list, and the
 * table callbacks are attached only while the view is enabled. Start requests notifications for
 * the latest user id and reloads the table on the main thread. If the request fails, the empty
 * list is kept.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationTableView : PaniniBase
{
    [SerializeField]
    private TableView tableView;
    private List<Notification> notificationList;
    public GameObject noDataObject;

    protected override void Awake()
    {
        base.Awake();
        notificationList = new List<Notification>();
    }

    private void OnEnable()
    {
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;
    }

    protected override void Start()
    {
        base.Start();
        UserDetailsResponseModel userDetails = GameManager.getInstance().dataHandler.GetLatestUserDetails();
        GameManager.getInstance().apiHandler.GetAllUnreadNotifications(true, userDetails.user_id, 0, (Status, model) =>
        {
            // The response callback may run off the main thread, so the list update and the reload
            // are queued onto the main thread.
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (Status == true)
                {
                    notificationList = model;
                }
                // The table reloads even on failure, so the count callback still switches
                // noDataObject on.
                tableView.Reload();
            });
        });
    }

    private void OnDisable()
    {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
    }

    private int CellCountForTableView(TableView sender)
    {
        // Showing or hiding the no-data object is a side effect of the table asking for its row
        // count.
        if (notificationList.Count == 0)
        {
            noDataObject.SetActive(true);
        }
        else
        {
            noDataObject.SetActive(false);
        }
        return notificationList.Count;
    }

    private void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        cell.GetComponent<NotificationCellView>().LoadView(notificationList[index]);
    }
}

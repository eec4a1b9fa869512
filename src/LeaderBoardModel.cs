/*
 * Shows a contest leaderboard in a TableView, loaded in pages of 50 ranks. OnEnable wires the
 * table's count and cell delegates and schedules the first load after two seconds; further pages
 * load when the list is scrolled to its bottom. getLeaderBoard reads the contest id from
 * PlayerPrefs, resets all paging when that id changes, and requests the next rank window. The
 * response is handled on the main thread, where it stores the total rank count, adds rows and
 * reloads the table. OnDisable clears the rows and paging, so the next showing starts from the
 * first page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardControll : PaniniBase
{
    [SerializeField]
    TableView tableView;

    public List<OtherUser> items;

    CurrentUser userData;
    public Text NamesText;
    public Text PointsText;
    public Text RankText;
    UserDetailsResponseModel user_Data;
    public ScrollRect scrollRect;
    /// <summary>
    /// maxLeaders holds the total rank count from the last response and stays 0 until the first
    /// page arrives. startIntervel and intervels bound the rank window of the current request.
    /// </summary>
    int maxLeaders;
    int startIntervel;
    int intervels = 50;
    bool iscalling;
    /// <summary>
    /// Stays true until the first successful response, so scroll events cannot start paging before
    /// the delayed first load.
    /// </summary>
    bool callOnSCroll = true;
    string previousContestID;

    private void OnEnable()
    {
        callOnSCroll = true;
        // Cancelling first keeps a re-enable from queuing a second delayed load.
        if (IsInvoking("getLeaderBoard"))
        {
            CancelInvoke("getLeaderBoard");
        }

        GameManager gm = GameManager.getInstance();
        gm.leaderMainBoardSroll = null;
        gm.leaderMainBoardSroll = this.gameObject;

        TopPanel topPanel = FindObjectOfType<TopPanel>();
        topPanel.SetImage(ButtonSide.Left, TopBarImages.Home);
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;

        user_Data = gm.dataHandler.GetLatestUserDetails();

        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);

        Invoke("getLeaderBoard", 2.0f);
    }

    private void OnDisable()
    {
        if (IsInvoking("getLeaderBoard"))
        {
            CancelInvoke("getLeaderBoard");
        }
        // Clearing items and reloading empties the table before the delegates are detached.
        items.Clear();
        tableView.Reload();
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
        maxLeaders = 0;
        intervels = 50;
        startIntervel = 0;
        iscalling = false;
    }

    public void OnScrollValueChange()
    {
        // A vertical normalized position of 0 means the list is at its bottom.
        if (scrollRect.verticalNormalizedPosition <= 0 && !iscalling && !callOnSCroll)
        {
            getLeaderBoard();
        }
    }

    public void getLeaderBoard()
    {
        if (iscalling)
            return;
       
       string contestId = PlayerPrefs.GetString("contest_id_leaderBoard");
        if(previousContestID != null)
        {
            if (previousContestID != contestId)
            {
                items.Clear();
                tableView.Reload();
                maxLeaders = 0;
                intervels = 50;
                startIntervel = 0;
                iscalling = false;
            }
        }
        previousContestID = contestId;
       
        // Window arithmetic with maxRank 120: the first request asks for 0 to 50, the next for 51
        // to 100, and the next for 101 to 150. After that, intervels at 150 exceeds 120 and
        // loading stops.
        if (maxLeaders > 0)
        {
            if (intervels > maxLeaders)
            {
                GameManager.getInstance().stopLoadingSpinner();
                return;
            }
            else
            {
                startIntervel = intervels + 1;
                intervels = intervels+50;
            }
        }

        // An empty or missing id skips the request and only stops the spinner.
        if (contestId != null && contestId.Length > 0)
        {
            // Set before the request to block overlapping loads, and cleared when the response
            // is handled.
            iscalling = true;
            if (UIManager.Instance.CurrentView.SceneHandler.topCanvas != null)
            {
                GameManager.getInstance().apiHandler.getLeaderboadContesuserwiseponits(true, startIntervel, intervels, false, contestId, (isSuccess, data) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (this != null)
                        {
                            if (isSuccess)
                            {
                                maxLeaders = data.maxRank;
                                callOnSCroll = false;
                                if (data != null && data.other_users != null)
                                {
                                    // The first page replaces the list and puts the current user
                                    // on top when that user has a rank; later pages are appended.
                                    if (items.Count <= 0)
                                    {
                                        items = data.other_users;
                                        if (data.current_user != null)
                                        {
                                            if (data.current_user.rank > 0)
                                            {
                                                items.Insert(0, data.current_user);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        items.AddRange(data.other_users);
                                    }
                                    if (items.Count > 0)
                                    {
                                        // The content position is saved around Reload so the view
                                        // stays where the user had scrolled.
                                        Vector2 vector2 = tableView.ScrollViewRect.content.anchoredPosition;
                                        tableView.Reload();
                                        tableView.ScrollViewRect.content.anchoredPosition = vector2;
                                    }

                                }
                                GameManager.getInstance().stopLoadingSpinner();
                                iscalling = false;
                                ShowNoLeaderBoard();
                            }
                            else
                            {
                                // A failed page past the first is asked for again by the next
                                // load.
                                if (maxLeaders > 0)
                                {
                                    // For example, a failed 101 to 150 request drops intervels
                                    // back to 100, and the next call computes 101 to 150 again.
                                    intervels -= 50;
                                }
                                iscalling = false;
                            }
                        }

                    });

                });
            }

        }
        else
        {
            GameManager.getInstance().stopLoadingSpinner();
        }
    }

    // Runs once a page's rows are shown, so it reflects the board as it now is.
    void ShowNoLeaderBoard()
    {
        if (transform.parent.parent.parent.GetComponentInParent<WeekWiseLeaderBoard>().leaderBoardContent.childCount > 1)
        {
            transform.parent.parent.parent.GetComponentInParent<WeekWiseLeaderBoard>().noLeaderBoard.SetActive(false);
        }
        else
        {
            transform.parent.parent.parent.GetComponentInParent<WeekWiseLeaderBoard>().noLeaderBoard.SetActive(true);
        }
    }
    public void Reload()
    {
        tableView.Reload();
    }

    int CellCountForTableView(TableView sender)
    {
        return items.Count;
    }

    void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        bool isloggedInUser = false;
        // The logged-in user's row is found by user id, and the cell highlights it.
        OtherUser leaderData = items[index];
        if (user_Data.user_id == leaderData.user_id)
        {
            isloggedInUser = true;
        }
        cell.GetComponent<LeaderBoardCell>().SetData(leaderData, isloggedInUser);
    }
}

[Serializable()]
public class OtherUser
{
    public string user_id;
    public string user_nick_name;
    public string user_image_url;
    public double points;
    public int rank;
}

[Serializable()]
public class CurrentUser
{
    public string user_id;
    public string user_nick_name;
    public string user_image_url;
    public double points;
    public int rank;
}

[Serializable()]
public class LeaderBoardData
{
    public List<OtherUser> other_users;
    /// <summary>
    /// Typed as OtherUser so that it can be inserted into items alongside the other rows.
    /// </summary>
    public OtherUser current_user;
    /// <summary>
    /// Total number of ranks; paging in getLeaderBoard stops once its window passes this value.
    /// </summary>
    public int maxRank;
}

[Serializable()]
public class LeaderBoardResponse
{
    public int status;
    public string message;
    public LeaderBoardData data;
    public int maxRank;
}

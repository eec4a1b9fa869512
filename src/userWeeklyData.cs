/*
 * Shows one user's weekly points per card for a contest in a table view, loading pages as the list
 * is scrolled to its bottom. The clicked leaderboard cell's data fills a selected-user row first;
 * each successful reply then fills that row with the user's points, replaces items with the page,
 * and reloads the table. Enabling hooks the table callbacks and swaps the headers; disabling
 * undoes this and resets paging.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class userWeeklyData : MonoBehaviour {

	[SerializeField]
	private TableView tableView;
	public List<CardsPoint> items;
	public GameObject sleceteduser,Leaderheader, Cardsheader, WeekHeader;
    private UserPoints user_points;
    /// <summary>
    /// startIntervel to intervels is the range requested, and maxLeaders is the server's maxRank, 0
    /// until a reply sets it.
    /// </summary>
    private int maxLeaders, startIntervel, intervels = 50;
	private bool iscalling;
    private GameObject currentuser;
    public ScrollRect scrollRect;
    void OnEnable () {
        Leaderheader.SetActive(false);
        WeekHeader.SetActive(false);
        Cardsheader.SetActive(true);
        sleceteduser.SetActive(true);
        // Registers this object as GameManager's leaderboard scroll.
        GameManager.getInstance().leaderBoardSroll = null;
        GameManager.getInstance().leaderBoardSroll = gameObject;
        tableView.cellCountForTableView = (sender) => CellCountForTableView(sender);
        tableView.willShowCellAtIndex = (sender, cell, index) => WillShowCellAtIndex(sender, cell, index);
    }

    void OnDisable()
    {
        items.Clear();
        tableView.Reload();
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
        sleceteduser.SetActive(false);
        Leaderheader.SetActive(true);
        WeekHeader.SetActive(true);
        Cardsheader.SetActive(false);
        maxLeaders = 0;
        intervels = 50;
        startIntervel = 0;
        iscalling = false;
    }

    public void OnScrollValueChange()
    {
        // Position 0 is the bottom, so reaching it requests the next page for the same user while
        // no request is pending.
        if (scrollRect.verticalNormalizedPosition <= 0f && !iscalling)
        {
            getUserDataWithUserID(currentuser);
        }
    }

	public void getUserDataWithUserID(GameObject UserId){
		currentuser = UserId;
        // With maxRank 80, calls fetch 0..50, then 51..100; on the next call 100 exceeds 80 and it
        // stops.
        if (maxLeaders > 0)
        {
            if (intervels > maxLeaders)
            {
                GameManager.getInstance().stopLoadingSpinner();
                return;
            }
            else
            {
                startIntervel = intervels+1;
                intervels = intervels + 50;
            }
        }
        // UserId must carry a LeaderBoardCell, and its data is shown in the selected row before
        // the request goes out.
        OtherUser leaderData = UserId.GetComponent<LeaderBoardCell>()._leaderData;
        if(sleceteduser != null ){ 
    	    sleceteduser.SetActive(true);
           
            sleceteduser.GetComponent<LeaderBoardCell>().SetData(leaderData, true);

        }

        TopPanel topPanel = FindObjectOfType<TopPanel>();
        topPanel.SetImage(ButtonSide.Left, TopBarImages.Back);

        // The contest id comes from the "contest_id_leaderBoard" PlayerPrefs key; without it
        // nothing is sent and the pending flag is cleared.
        string contest_id = PlayerPrefs.GetString("contest_id_leaderBoard");
        if (contest_id != null && contest_id.Length > 0)
        {
            if (UIManager.Instance.CurrentView.SceneHandler.topCanvas != null)
            {
                GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
            }
            iscalling = true;
            GameManager.getInstance().apiHandler.getCardWiseWeeklyPoints(true, startIntervel, intervels, UserId.name, false, contest_id, new System.Action<bool, usersData>((isSuccess, data) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue((() =>
                {
                    GameManager.getInstance().stopLoadingSpinner();
                    // A destroyed component compares equal to null in Unity, so late replies are
                    // ignored.
                    if (this != null)
                    {
                        if (isSuccess && data != null)
                        {
                            // maxRank is stored before the empty check, so an empty page still
                            // sets the paging limit.
                            maxLeaders = data.maxRank;
                            items = data.cards_points;
                            if (items.Count > 0)
                            {
                                user_points = data.user_points;
                                if (sleceteduser != null)
                                {
                                    // Refilled with the user's points on every non-empty page.
                                    sleceteduser.GetComponent<LeaderBoardCell>().SetDataForCard(user_points, true);
                                    sleceteduser.SetActive(true);
                                }
                                Reload();
                            }
                            iscalling = false;
                        }
                    }

                }));
            }));

        }
        else
        {
            iscalling = false;
            GameManager.getInstance().stopLoadingSpinner();
        }
    }

    public void Reload()
    {
        tableView.Reload();
    }
    private int CellCountForTableView(TableView sender)
	{
        return items.Count;
    }

    /// <summary>
    /// Each visible cell gets the item at its index, cast to CardsPoint.
    /// </summary>
    private void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {

        CardsPoint data = null;
        if (items.Count > 0)
        {
            data = (CardsPoint)items[index];
        }
        cell.gameObject.GetComponent<UserCardCell>().SetUserData(data);
    }



}

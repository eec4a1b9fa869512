/*
 * Shows one user's season points per card in a table view, loading them page by page from the API
 * as the list is scrolled to its bottom. Enabling hooks the table's count and cell callbacks and
 * swaps the headers; disabling clears items, unhooks the table and resets paging. Each successful
 * reply replaces items with that page, fills the selected-user row once, and reloads the table.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class userSeasonalData : MonoBehaviour {

	[SerializeField]
	private TableView tableView;
	public List<CardsPoint> items;
	public GameObject sleceteduser,Leaderheader, Cardsheader;
    private UserPoints user_points;
    /// <summary>
    /// Paging state: startIntervel and intervels bound the requested range, and maxLeaders holds
    /// the server's total, which stays 0 until the first non-empty reply.
    /// </summary>
    private int maxLeaders, startIntervel, intervels = 50;
	private bool iscalling;
    private GameObject currentuser;
    public ScrollRect scrollRect;

    /// <summary>
    /// Stops the selected-user row from being filled again on later pages.
    /// </summary>
    private bool addeduser;
    void OnEnable () {

        // Registers this object as GameManager's leaderboard scroll.
        GameManager.getInstance().leaderBoardSroll = null;
        GameManager.getInstance().leaderBoardSroll = gameObject;

        Leaderheader.SetActive(false);
        Cardsheader.SetActive(true);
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
        Cardsheader.SetActive(false);
        maxLeaders = 0;
        intervels = 50;
        startIntervel = 0;
        iscalling = false;
        addeduser = false;
    }

    public void OnScrollValueChange()
    {
        // A vertical normalized position of 0 is the bottom in Unity, so reaching the end requests
        // the next page for the same user unless a request is already pending.
        if (scrollRect.verticalNormalizedPosition <= 0f && !iscalling)
        {
            getUserDataWithUserID(currentuser);
        }
    }

    public void getUserDataWithUserID(GameObject UserId)
    {
        currentuser = UserId;
        // With maxRank 120, calls fetch 0..50, then 51..100, then 101..150; on the next call 150
        // exceeds 120 and it stops.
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
                intervels = intervels + 50;
            }
        }

        TopPanel topPanel = FindObjectOfType<TopPanel>();
        topPanel.SetImage(ButtonSide.Left, TopBarImages.Back);

        // Without a stored season id no request is sent and the pending flag is cleared.
        string season_id = PlayerPrefs.GetString("season_id");
        if (season_id != null && season_id.Length > 0)
        {
            if (UIManager.Instance.CurrentView.SceneHandler.topCanvas != null)
            {
                GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
            }
            iscalling = true;
            // The user object's name is sent as the user argument, along with the page range and
            // the season id.
            GameManager.getInstance().apiHandler.getCardWiseWSeasonPoints(true, startIntervel, intervels, UserId.name, false, season_id, new System.Action<bool, usersData>((isSuccess, data) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue((() =>
                {
                    GameManager.getInstance().stopLoadingSpinner();
                    // Unity reports a destroyed component as null, so a reply arriving after
                    // destruction is dropped.
                    if (this != null)
                    {
                        if (isSuccess)
                        {
                            // A reply replaces items with only that page; an empty page still
                            // replaces items but skips the reload and leaves maxLeaders as it was.
                            items = data.cards_points;
                            if (items.Count > 0)
                            {
                                maxLeaders = data.maxRank;
                                user_points = data.user_points;
                                if (sleceteduser != null && !addeduser)
                                {
                                    addeduser = true;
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

    private void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {

        CardsPoint data = null;
        if (items.Count > 0)
        {
            data = (CardsPoint)items[index];
        }
        // Each visible cell gets the item at its index, cast to CardsPoint.
        cell.gameObject.GetComponent<UserCardCell>().SetUserData(data);
    }
}

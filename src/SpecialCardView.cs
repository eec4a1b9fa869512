/*
 * Feeds at most three insert cards to a TableView of SpecialCardCells. It passes IsCurrentUser and
 * itself to each cell, so a cell can fall back to insertCard through backCount. The delegates are
 * bound in OnEnable, cleared in OnDisable, and the table reloads on Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialCardView : MonoBehaviour
{
    public string teamId = default(string);
    [SerializeField]
    private TableView tableView;
    public bool IsCurrentUser;
    public List<Card> insertCard;
    public int backCount = 0;

    void OnEnable()
    {
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;
    }

    private void OnDisable()
    {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
    }

    private void Start()
    {
        Reload();
    }

    void OnDestroy()
    {

    }

    public void Reload()
    {
        tableView.Reload();
    }

    public void SetData(List<UserDetailsResponseModel> userList, bool limit)
    {
    }

    #region TableView methods
    private int CellCountForTableView(TableView sender)
    {
        // Caps the rows at three: with five cards only indexes 0 to 2 are shown. insertCard must
        // be assigned before the table reloads.
        if (insertCard.Count > 3)
        {
            return 3;
        }
        return insertCard.Count;
    }

    private void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        cell.GetComponent<SpecialCardCell>().Load(index, IsCurrentUser, insertCard[index], this);
    }

    #region API Calls

    //API CALL IF ITEMS ARE PAGINATED
    private string OnGetURL(TableView sender)
    {
        return string.Empty;
    }
    private bool OnAPICall(TableView sender)
    {
        return false;
    }
    #endregion

    #endregion
}

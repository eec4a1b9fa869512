/*
 * Feeds the team list into a paged table view and filters it by the top bar's search text. SetData
 * loads the team file, keeps only teams not flagged hideInOb and reloads. The table then asks
 * CellCountForTableView for a count and WillShowCellAtIndex for each cell. Both make the same
 * filtered-or-full choice, so the count and the indices always match.
 */
using System.Collections.Generic;
using System.Linq;
using PagedScrollView;
using UnityEngine;
using UnityEngine.UI;

public class SelectionPanelTableView : MonoBehaviour
{
    [SerializeField]
    private TableView tableView;

    List<TeamDetailsModel> teamsList;
    List<TeamDetailsModel> searchedItems;

    private SelectionPanel panel;

    private string searchValue = string.Empty;

    TopPanel topPanel;

    private void OnEnable()
    {
        // The callbacks are attached only while this component is enabled and are cleared on
        // disable, so a disabled view is never asked for cells.
        this.tableView.cellCountForTableView = CellCountForTableView;
        this.tableView.willShowCellAtIndex = WillShowCellAtIndex;
    }

    private void OnDisable()
    {
        this.tableView.cellCountForTableView = null;
        this.tableView.willShowCellAtIndex = null;
    }

    public void Reload()
    {
        this.tableView.Reload();
    }

    public void SetData(SelectionPanel selectionPanel, Transform parentTransform)
    {
        panel = selectionPanel;
        topPanel = FindObjectOfType<TopPanel>();
        topPanel.SearchTextEnter += OnSearchEnter;

        string JsonData = FileEncryptor.Read(AppConfig.Instance.TeamsInfoPath);
        TeamsZipModel teamsZipModel = JsonUtility.FromJson<TeamsZipModel>(JsonData);
        teamsList = teamsZipModel.list.FindAll(obj => !obj.hideInOb);
        this.Reload();
    }

    private int CellCountForTableView(TableView sender)
    {
        // A non-empty query uses the filtered list even when it is empty, which gives zero cells.
        if (searchValue != string.Empty && searchedItems != null)
        {
            return searchedItems.Count;
        }
        else
        {
            return teamsList.Count;
        }
    }

    private void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        if (searchValue != string.Empty && searchedItems != null)
        {
            cell.GetComponent<SelectedItem>().SetData(searchedItems[index], panel, index, topPanel);
        }
        else
        {
            cell.GetComponent<SelectedItem>().SetData(teamsList[index], panel, index, topPanel);
        }
    }

    public void OnSearchEnter(string value)
    {
        // Only leading spaces are trimmed. A space-only entry therefore clears the search, while
        // trailing spaces stay part of the query. Both sides are upper-cased, so the query "ab"
        // matches a team named "Cab".
        value = value.TrimStart();
        if (value != string.Empty)
        {
            searchedItems = teamsList.FindAll(obj => obj.FullTeamName.ToUpper().Contains(value.ToUpper()));
            if (searchedItems != null && searchedItems.Count == 0)
            {
                topPanel.noMatchFound.SetActive(true);
            }
            else
            {
                topPanel.noMatchFound.SetActive(false);
            }
        }
        else
        {
            searchedItems = null;
            topPanel.noMatchFound.SetActive(false);
        }
        // Stored after trimming, so the count and cell callbacks see the same value the filter
        // used.
        searchValue = value;
        tableView.Reload();
    }

}

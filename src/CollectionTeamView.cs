/*
 * Lists the teams of one group, sorted by completion, and filters them through the shared TopPanel
 * search field. SetData takes the teams that CollectionGroupCell fetched and named, sorts them,
 * toggles the empty message, and stops the spinner. Update broadcasts a flipping flag every five
 * seconds through GameManager.GroupToggleAction to the team cells. OnSearchEnter matches on team
 * name and hands the grid a row count and the isSearch flag.
 */
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.GridExample;
using UnityEngine;
using System.Linq;

public class CollectionTeamView : MonoBehaviour
{
    #region Public Variables 

    [SerializeField]
    GridCollectionTeam tableView;
    public List<CollectionTeam> items;
    public List<CollectionTeam> searchedItems;
    public GameObject noCollectionObject;

    #endregion

    private TopPanel topPanel;
    public SceneHandler _sceneHandler;
    public GameObject collectinoScroll;
    bool togglevalue = false;
    public float toggletime = 5f;

    /// <summary>
    /// items stays null until SetData, so early searches are ignored.
    /// </summary>
    void Awake()
    {
        topPanel = FindObjectOfType<TopPanel>();
        items = null;
        noCollectionObject.SetActive(false);
    }

    /// <summary>
    /// Counts down from 5, flips the flag and resets, so cells switch between count and percent
    /// about every five seconds.
    /// </summary>
    void Update()
    {
        toggletime -= Time.deltaTime;

        if (toggletime < 0f)
        {
            togglevalue = togglevalue ? false : true;
            if (GameManager.getInstance().GroupToggleAction != null)
            {
                GameManager.getInstance().GroupToggleAction(togglevalue);
            }

            toggletime = 5f;
        }
    }

    void OnEnable()
    {
        if (topPanel != null)
        {
            topPanel.searchInputField.text = string.Empty;
            topPanel.searchInputField.gameObject.SetActive(true);
            topPanel.str_SearchString = LocalizationManager.Instance.GetText("keySearchTeam").ToUpper();
            topPanel.SearchTextEnter += OnSearchEnter;
            // Re-runs the search after 0.1 seconds with the cleared field.
            Invoke("ChangeSearch", 0.1f);
        }
    }

    void ChangeSearch()
    {
        CancelInvoke("ChangeSearch");
        topPanel.OnTextValueChange();
    }

    /// <summary>
    /// Unhooks the search handler so typing on another screen does not reach this view.
    /// </summary>
    void OnDisable()
    {
        searchedItems = null;

        if (topPanel != null)
        {
            topPanel.SearchTextEnter -= OnSearchEnter;
        }
    }

    public void SetData(List<CollectionTeam> collectionTeamList, SceneHandler handler)
    {
        _sceneHandler = handler;
        if (collectionTeamList != null)
        {
            items = collectionTeamList;
            // The lambda parameters are swapped, so the sort runs descending: 3/4 (0.75) comes
            // before 1/2 (0.5). Cells have not yet raised cnt to 1 here. A cnt of 0 gives
            // Infinity, sorted first, or NaN for 0/0, sorted last.
            items.Sort((y, x) => ((float) x.u_tm_c / (float)x.cnt).CompareTo((float) y.u_tm_c / (float)y.cnt));
        }
        else
        {
            items = new List<CollectionTeam>();
        }

        collectinoScroll.SetActive(true);

        if (items.Count == 0)
        {
            noCollectionObject.SetActive(true);
        }
        else
        {
            noCollectionObject.SetActive(false);
        }
        GameManager.getInstance().stopLoadingSpinner();
        AnalyticsManager.FireActivity("TeamCollections");
    }

    /// <summary>
    /// Trims only leading spaces and matches tmNm case-insensitively as a substring. tmNm comes
    /// from GetTeamName in CollectionGroupCell.
    /// </summary>
    public void OnSearchEnter(string value)
    {
        if (items == null)
            return;

        value = value.TrimStart();
        if (value != string.Empty)
        {
            searchedItems = items.FindAll(obj => obj.tmNm.ToUpper().Contains(value.ToUpper()));
            noCollectionObject.SetActive(false);
            if (searchedItems != null && searchedItems.Count == 0)
            {
                topPanel.noMatchFound.SetActive(true);
            }
            else
            {
                topPanel.noMatchFound.SetActive(false);
            }

            // The grid receives the isSearch flag and one row count in Data, then Refresh rebuilds
            // it.
            tableView.isSearch = true;
            tableView.Data.Clear();
            tableView.Data.Add(searchedItems.Count);
            tableView.Refresh();
        }
        else
        {
            topPanel.noMatchFound.SetActive(false);
            if (items.Count == 0)
            {
                noCollectionObject.SetActive(true);
            }
            else
            {
                tableView.isSearch = false;
                tableView.Data.Clear();
                tableView.Data.Add(items.Count);
                tableView.Refresh();
                noCollectionObject.SetActive(false);
            }
            searchedItems = null;
        }
    }
}

/*
 * Lists the groups of one collection and filters them through the shared TopPanel search field.
 * SetData takes the list that CollectionCell fetched, shows or hides the empty message, and stops
 * the spinner. Update runs a five-second countdown that flips a flag and broadcasts it through
 * GameManager.GroupToggleAction to the group cells. OnSearchEnter hands the grid a row count and
 * the isSearch flag, then refreshes it.
 */
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.GridExample;
using UnityEngine;
using System.Linq;

public class CollectionGroupView : MonoBehaviour
{
    #region Public Variables 

    [SerializeField]
    GridCollectionGroup tableView;
    public List<CollectionGroup> items;
    public List<CollectionGroup> searchedItems;
    public GameObject noCollectionObject;

    #endregion

    private TopPanel topPanel;
    public SceneHandler _sceneHandler;
    public GameObject collectinoScroll;
    bool togglevalue = false;
    public float toggletime = 5f;

    /// <summary>
    /// items stays null until SetData, so searches before the data arrives are ignored.
    /// </summary>
    void Awake()
    {
        topPanel = FindObjectOfType<TopPanel>();
        items = null;
        noCollectionObject.SetActive(false);
    }

    /// <summary>
    /// toggletime starts at 5. Once frame times push it below 0, the flag flips and the timer
    /// resets to 5, so cells alternate views about every five seconds.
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
            topPanel.str_SearchString = LocalizationManager.Instance.GetText("SearchCollection").ToUpper();
            topPanel.SearchTextEnter += OnSearchEnter;
            // Clears the field and then re-runs the search after 0.1 seconds through ChangeSearch,
            // so the list shows unfiltered.
            Invoke("ChangeSearch", 0.1f);
        }
    }

    void ChangeSearch()
    {
        // Cancels any other pending calls so only one refresh happens.
        CancelInvoke("ChangeSearch");
        topPanel.OnTextValueChange();
    }

    /// <summary>
    /// Unhooks from the shared TopPanel so a hidden view does not react to typing meant for another
    /// screen.
    /// </summary>
    void OnDisable()
    {
        searchedItems = null;

        if (topPanel != null)
        {
            topPanel.SearchTextEnter -= OnSearchEnter;
        }

    }

    public void SetData(List<CollectionGroup> collectionGroupList, SceneHandler handler)
    {
        _sceneHandler = handler;
        if (collectionGroupList != null)
        {
            items = collectionGroupList;
        }
        else
        {
            items = new List<CollectionGroup>();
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
        AnalyticsManager.FireActivity("SubCollections");
    }

    /// <summary>
    /// Only leading spaces are trimmed. Matching is a case-insensitive substring test on nm, so "
    /// east" matches "North East".
    /// </summary>
    public void OnSearchEnter(string value)
    {
        if (items == null)
            return;

        value = value.TrimStart();
        if (value != string.Empty)
        {
            searchedItems = items.FindAll(obj => obj.nm.ToUpper().Contains(value.ToUpper()));
            noCollectionObject.SetActive(false);
            if (searchedItems != null && searchedItems.Count == 0)
            {
                topPanel.noMatchFound.SetActive(true);
            }
            else
            {
                topPanel.noMatchFound.SetActive(false);
            }

            // The grid receives only the isSearch flag and a single row count in Data before
            // Refresh rebuilds it.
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
            // Cleared after the full list is restored, so the next search starts fresh.
            searchedItems = null;
        }
    }
}

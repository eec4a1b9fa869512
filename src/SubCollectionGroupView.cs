/*
 * Lists collection groups and filters them through the shared TopPanel search field. While
 * enabled, it swaps the panel title for the search input, subscribes OnSearchEnter to
 * SearchTextEnter and shortly after re-runs the panel's text handling. OnDisable unsubscribes and
 * restores the panel. SetData sorts the groups by name, and OnSearchEnter clears the grid's data,
 * adds the row count and refreshes, with isSearch set for a non-empty query.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using frame8.ScrollRectItemsAdapter.GridExample;
using System.Linq;
using UnityEngine.Networking;


public class SubCollectionGroupView : MonoBehaviour
{
    [SerializeField]
    private GridSubCollection_Mystatus tableView;

    public List<CollectionGroup> items;
    public List<CollectionGroup> searchedItems;
    public GameObject noCollectionObject;
    TopPanel topPanel;
    public GameObject scrollView;
    void Awake()
    {
        // Takes the first TopPanel found in the scene; without one, the search wiring in OnEnable
        // and OnDisable is skipped.
        topPanel = FindObjectOfType<TopPanel>();
        noCollectionObject.SetActive(false);
    }

    void OnEnable()
    {
        if (topPanel != null)
        {
            topPanel.titleText.gameObject.SetActive(false);
            topPanel.searchInputField.text = string.Empty;
            topPanel.searchInputField.gameObject.SetActive(true);
            topPanel.str_SearchString = LocalizationManager.Instance.GetText("SearchCollection").ToUpper();
            topPanel.SearchTextEnter += OnSearchEnter;
            // ChangeSearch runs 0.1 seconds later and asks the panel to re-evaluate its current
            // text.
            Invoke("ChangeSearch", 0.1f);
        }
        

    }
    void ChangeSearch()
    {
        // Cancels any other pending ChangeSearch calls, such as those queued by quick repeated
        // enables.
        CancelInvoke("ChangeSearch");  
        topPanel.OnTextValueChange();

    }
    void OnDisable()
    {
        searchedItems = null;
        if (topPanel != null)
        {
            // OnEnable subscribes on every enable, so this removal keeps the handler from being
            // registered more than once.
            topPanel.SearchTextEnter -= OnSearchEnter;
            topPanel.str_SearchString = " ";
            topPanel.titleText.gameObject.SetActive(true);
            topPanel.searchInputField.gameObject.SetActive(false);
            topPanel.noMatchFound.SetActive(false);
        }
    }

    public void SetData(List<CollectionGroup> collectionGroupList)
    {
        if (collectionGroupList != null)
        {
            items = collectionGroupList;
            // Sorts in place by nm, so the caller's list is reordered as well.
            items.Sort((x, y) => { return x.nm.CompareTo(y.nm); });
        }
        else
        {
            items = new List<CollectionGroup>();
        }
        if (items.Count == 0)
        {
            noCollectionObject.SetActive(true);
        }
        else
        {
            noCollectionObject.SetActive(false);
        }
    }
    /// <summary>
    /// Only leading spaces are trimmed, and matching is a case-insensitive substring test, e.g.
    /// "gold" matches "GOLDEN SET".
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

            if (tableView != null && tableView.Data != null)
            {
                tableView.isSearch = true;
                // The grid's Data is cleared and given one entry, the number of matching rows.
                tableView.Data.Clear();
                if (searchedItems != null)
                {
                    tableView.Data.Add(searchedItems.Count);
                }
                
                tableView.Refresh();
            }
        }
        else
        {
            topPanel.noMatchFound.SetActive(false);
            // An empty query with no items shows the empty-state object instead of refreshing the
            // grid.
            if (items.Count == 0)
            {
                noCollectionObject.SetActive(true);
            }
            else
            {
                if (tableView != null && tableView.Data != null)
                {
                    tableView.isSearch = false;
                    tableView.Data.Clear();
                    tableView.Data.Add(items.Count);
                    tableView.Refresh();
                }
                noCollectionObject.SetActive(false);
            }
            // Clearing the search results leaves searchedItems non-null only while a non-empty
            // query is active.
            searchedItems = null;
        }
    }
}

/*
 * Lists the top-level collections, led by three built-in entries, and filters them through the
 * shared TopPanel search field. SetData appends the bookmark, wishlist and all-cards entries, then
 * the server collections, and shows the tab view 0.3 seconds later. OnSearchEnter runs only after
 * SetData has set viewLoaded. It passes the grid a row count and the isSearch flag. CollectionCell
 * reads the reserved nm values of the built-in entries to choose its screen.
 */
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.GridExample;
using UnityEngine;
using System.Linq;

public class CollectionView : MonoBehaviour
{
    #region Public Variables

    [SerializeField]
    GridCollection tableView;
    public GameObject noCollectionObject;
    /// <summary>
    /// Created empty, so SetData can append without a null check.
    /// </summary>
    public List<Collection> items = new List<Collection>();
    public List<Collection> searchedItems;
    /// <summary>
    /// Set to the same list as items at the end of SetData.
    /// </summary>
    private List<Collection> allItems = new List<Collection>();
    private TopPanel topPanel;
    public SceneHandler _sceneHandler;
    public GameObject tabView;
    /// <summary>
    /// Blocks searches until SetData has filled items.
    /// </summary>
    bool viewLoaded = false;
    #endregion

    void Awake()
    {
        topPanel = FindObjectOfType<TopPanel>();
        noCollectionObject.SetActive(false);
    }

    void OnEnable()
    {
        if (topPanel != null)
        {
            topPanel.searchInputField.text = string.Empty;
            topPanel.searchInputField.gameObject.SetActive(true);
            topPanel.str_SearchString = LocalizationManager.Instance.GetText("SearchCollection").ToUpper();
            topPanel.SearchTextEnter += OnSearchEnter;
            Invoke("ChangeSearch", 0.1f);
        }
    }

    void ChangeSearch()
    {
        CancelInvoke("ChangeSearch");
        topPanel.OnTextValueChange();
    }

    /// <summary>
    /// Resets items to allItems, which refer to the same list after SetData, and drops any search
    /// results.
    /// </summary>
    void OnDisable()
    {
        searchedItems = null;
        items = allItems;
        if (topPanel != null)
        {
            topPanel.SearchTextEnter -= OnSearchEnter;
        }
    }

    /// <summary>
    /// Appends to items without clearing it, so each call adds the built-in entries again.
    /// collectionList must not be null because its Count is read directly.
    /// </summary>
    public void SetData(List<Collection> collectionList, SceneHandler sceneHandler)
    {
        _sceneHandler = sceneHandler;

        // nm must exactly match the names CollectionCell checks. a_img is the Resources path
        // CollectionCell loads for the icon.
        Collection item = new Collection();
        item.nm = "bookMark";
        item.coll_id = "bookMark";
        item.a_img = "Images/Collection/o90";
        item.albm_nm = "NA";
        items.Add(item);

        Collection item2 = new Collection();
        item2.nm = "wishList";
        item2.coll_id = "wishList";
        item2.a_img = "Images/Collection/o91";
        item2.albm_nm = "NA";
        items.Add(item2);


        Collection item1 = new Collection();
        item1.nm = "allCards";
        item1.coll_id = "allCards";
        item1.a_img = "Images/Collection/o92";
        item1.albm_nm = "NA";
        items.Add(item1);

        for (int i = 0; i < collectionList.Count; i++)
        {
            Collection cdoll = collectionList[i];
            items.Add(cdoll);
        }

        if (items.Count == 0)
        {
            noCollectionObject.SetActive(true);
        }
        else
        {
            noCollectionObject.SetActive(false);
        }
        allItems = items;
        viewLoaded = true;
        // Shows the tab view after 0.3 seconds rather than at once.
        Invoke("EnableTableView",0.3f);
    }

    void EnableTableView()
    {
        tabView.SetActive(true);
    }

    /// <summary>
    /// Built-in entries match on their internal nm, so typing "book" finds "bookMark".
    /// </summary>
    public void OnSearchEnter(string value)
    {
        if (items == null || !viewLoaded)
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

            tableView.isSearch = true;
            tableView.Data.Clear();
            tableView.Data.Add(searchedItems.Count);
            tableView.Refresh();
        }
        else
        {
            // Clearing the text returns the grid to the full list and hides the no-match notice.
            tableView.isSearch = false;
            topPanel.noMatchFound.SetActive(false);
            if (items.Count == 0)
            {
                noCollectionObject.SetActive(true);
            }
            else
            {
                tableView.Data.Clear();
                tableView.Data.Add(items.Count);
                tableView.Refresh();
                noCollectionObject.SetActive(false);
            }
            searchedItems = null;
        }
    }
}

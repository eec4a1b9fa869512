/*
 * A news list screen that pages through an RSS feed. Awake wires the TableView count and cell
 * callbacks, and OnDestroy removes them. Start picks the feed URL and schedules the first
 * LoadMoreAction after 0.4 s. Each load parses one page synchronously through RssParser, appends
 * it to rssReaders, and reloads the table while keeping the scroll position. Cells map a flat
 * index to a page and item by dividing by limit, so every page except the last must hold exactly
 * 10 items. Scrolling to the bottom shows the load-more object until maxPageCount pages are
 * loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.EventSystems;
using API;

public class NewsFeedViewController : PaniniBase, ISelectCell
{
    [SerializeField]
    TableView tableView;

    RssParser rssReader;

    [Space]
    [Header("Hand Ref")]
    public RectTransform content;
    /// <summary>
    /// The number of pages requested so far. After incrementing, it is also the page number sent in
    /// the next URL.
    /// </summary>
    int pageNo = 0;
    public RectTransform webViewObject;

    public ScrollRect scrollRect;
    public GameObject loadMoreObject;

    List<RssParser> rssReaders;

    public string feedUrl;

    /// <summary>
    /// The items-per-page figure used to split a table index into page and item; it must equal the
    /// page size the feed returns.
    /// </summary>
    int limit = 10;
    public int maxPageCount = 5;
    public int loadMoreButtonOffset = 500;

    protected override void Awake()
    {
        base.Awake();
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;
        loadMoreObject.SetActive(false);
    }

    protected override void OnDestroy()
    {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
        base.OnDestroy();
    }

    protected override void Start()
    {
        base.Start();
        this.SceneHandler = this.SceneHandler;
        // An inspector-set feedUrl takes precedence over the app config value.
        if (string.IsNullOrEmpty(feedUrl)) feedUrl = AppConfig.Instance.newsFeedURL;
        GameManager.getInstance().startLoadingSpinner(this.SceneHandler.topCanvas.transform);
        rssReaders = new List<RssParser>();
        Invoke("LoadData", 0.4f);
    }

    /// <summary>
    /// Loads the data.
    /// </summary>
    void LoadData()
    {
        LoadMoreAction();
        if (UINavigationController != null)
            UINavigationController.topPanel.titleText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Raises the scroll value change event.
    /// </summary>
    public void OnScrollValueChange()
    {
        // A verticalNormalizedPosition of 0 means scrolled to the bottom. The object is only shown
        // here; LoadMoreAction hides it when paging ends.
        if (scrollRect.verticalNormalizedPosition <= 0f && pageNo < maxPageCount)
        {
            loadMoreObject.SetActive(true);
        }
    }

    /// <summary>
    /// Loads the rss feed.
    /// </summary>
    void LoadRssFeed()
    {
        rssReader = new RssParser(feedUrl);
        pageNo++;
        rssReaders = new List<RssParser>();
        rssReaders.Add(rssReader);

        tableView.Reload();

        GameManager.getInstance().stopLoadingSpinner();
    }

    int MaxRssFeeds()
    {
        int count = rssReaders.Count;
        int itemcount = 0;
        for (int i = 0; i < count; i++)
        {
            itemcount += rssReaders[i].itemList.item.Count;
        }
        return itemcount;
    }

    int CellCountForTableView(TableView sender)
    {
        return MaxRssFeeds();
    }

    /// <summary>
    /// Example: index 23 with limit 10 gives page i = 2 and item j = 3. index / limit is already
    /// integer division, so FloorToInt receives a whole number.
    /// </summary>
    void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        int j = index % limit;
        int i = Mathf.FloorToInt(index / limit);
        NewsFeedCell newsFeedCell = cell.GetComponent<NewsFeedCell>();
        if (newsFeedCell != null)
            newsFeedCell.Load(rssReaders[i].itemList.item[j], this, webViewObject);
    }

    /// <summary>
    /// Loads the more action.
    /// </summary>
    public void LoadMoreAction()
    {
        try
        {
            // The spinner starts before the page check, and every return path below stops it.
            GameManager.getInstance().startLoadingSpinner(this.SceneHandler.topCanvas.transform);

            if (pageNo >= maxPageCount)
            {
                loadMoreObject.SetActive(false);
                GameManager.getInstance().stopLoadingSpinner();
                return;
            }
            pageNo++;

            // Pages are 1-based, so the first call requests ?paged=1.
            string url = feedUrl + "?paged=" + pageNo.ToString();
            rssReader = new RssParser(url);
            rssReaders.Add(rssReader);

            // Reload rebuilds the content, so the anchored position is saved and restored to keep
            // the user at the same spot.
            Vector2 pos = tableView.ScrollViewRect.content.anchoredPosition;
            tableView.Reload();
            tableView.ScrollViewRect.content.anchoredPosition = pos;

            // A total not divisible by 10 means the last page came back short, so nothing more is
            // loaded. For example, 10 + 10 + 7 = 27 stops paging.
            if (pageNo >= maxPageCount || MaxRssFeeds() % 10 != 0)
            {
                loadMoreObject.SetActive(false);
                GameManager.getInstance().stopLoadingSpinner();
                return;
            }
            GameManager.getInstance().stopLoadingSpinner();


            Dictionary<string, System.Object> parameters = new Dictionary<string, System.Object>();
            AnalyticsManager.FireAnalyticsEvent("LoadMoreArticles", parameters);
        }
        catch (Exception ex)
        {
            // Handle Load more News issue
            GameManager.getInstance().stopLoadingSpinner();
            loadMoreObject.SetActive(false);
            // Any exception, such as a network or XML error raised inside RssParser, ends paging.
            // Setting pageNo to the maximum stops OnScrollValueChange from showing load-more
            // again.
            pageNo = maxPageCount;
            Debug.Log(ex);
        }
    }

    public void OnSelectCell(TableViewCell selectedCell, bool isCellSelected)
    {
        if (isCellSelected)
        {
            // Hides the list container while a selected cell's content is shown;
            // OnRemoveLastSubView re-activates it.
            content.parent.gameObject.SetActive(false);
        }
    }

    public bool CanSelectCell(TableViewCell selectedCell)
    {
        return false;
    }

    public System.Collections.Hashtable OnGetControllerData()
    {
        return null;
    }

    public override void OnRemoveLastSubView()
    {
        base.OnRemoveLastSubView();
        if (!content.parent.gameObject.activeSelf)
        {
            content.parent.gameObject.SetActive(true);
        }
    }
}

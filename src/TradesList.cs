/*
 * Shows a paged, searchable, filterable list of trades in a table view, with sub-tabs (All, Got,
 * Need) that each keep their own last fetched page. The table view pulls its row count and cells
 * through delegates wired in OnEnable; GetTradesList fetches the first page, and
 * OnAPICallTradeList appends later pages using a cursor taken from the last trade received. Search
 * text, the filter panel and sub-tab changes all reset that cursor and refetch. Every API response
 * is moved to the main thread and dropped if the view is gone or the sub-tab changed meanwhile. A
 * timer in Update flips the bid panels of the visible cells together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;
using System;
using UnityEngine.EventSystems;

#region ImplementationCode

public class TradesList : BaseView, ISelectCell, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    #region UiVariables
    public LoadMoreTableView tableView;
    public GameObject noTradesObject;
    public Text tradeExpiryText;
    public Animator loadingAnimator;
    public RectTransform subTabSelectionTrans;
    public List<Toggle> subTabs;
    public List<GameObject> subTabViews;
    #endregion

    #region PrivateVariables
    /// <summary>
    /// Rows the table view shows. After a first page it is the same list object as allTrades and
    /// the selected sub-tab's cache, so paging with AddRange grows those too.
    /// </summary>
    [SerializeField]
    private List<TradeResponse> trades;

    /// <summary>
    /// First-page list that OnUpdateTradeResponse searches by TradeId.
    /// </summary>
    [SerializeField]
    private List<TradeResponse> allTrades;
    /// <summary>
    /// Selects the API call, the paging cursor field, and whether search and the filter panel are
    /// used at all (Alerts turns both off).
    /// </summary>
    public TradeCell.ETradeCellType tradeFilterType;

    public bool showMyTrades = false;
    /// <summary>
    /// Request body sent with GetTradesList; GetTradesList fills in the card type and the player's
    /// level, and OnApplyFilter replaces it.
    /// </summary>
    FilterBody tradeBody = new FilterBody();
    /// <summary>
    /// Set by Initialize so OnEnable refetches only after the first load has been scheduled.
    /// </summary>
    bool isViewLoaded = false;
    /// <summary>
    /// Paging cursor, where 0 asks for the first page; after each response it holds updated_at or
    /// expires_at of the last trade.
    /// </summary>
    int timestamp;
    CommonFilterAndSort filterHandler;
    /// <summary>
    /// Cast to an int, it is also the index into subTabs, so subTabs must follow the enum's order.
    /// </summary>
    public TradeCell.ETradeSubTabType selectedSubTabType = TradeCell.ETradeSubTabType.All;
    string searchString = string.Empty;
    bool isflip = false;
    /// <summary>
    /// Seconds until the next bid-panel flip; the first wait uses this serialized value, and later
    /// waits are 4 seconds.
    /// </summary>
    public float filptime = 5;
    bool noMoreTrades;
    public bool isDragging;
    #endregion

    #region ArenaTradeVariables
    /// <summary>
    /// Parent RectTransform that slides sideways when the sub-tab changes; startX is where it comes
    /// to rest.
    /// </summary>
    RectTransform tradeScrollRectTransform;
    float startX;
    /// <summary>
    /// Last fetched page for each sub-tab, shown at once on a tab switch while the new fetch is in
    /// flight.
    /// </summary>
    private List<TradeResponse> allSubTrades;
    private List<TradeResponse> gotSubTrades;
    private List<TradeResponse> needSubTrades;
    #endregion

    #region MonoFunctions
    /// <summary>
    /// Every 4 seconds, after the first wait, toggles isflip and pushes it to every TradeCell under
    /// the table content, so all bid panels flip together.
    /// </summary>
    private new void Update()
    {
        filptime -= Time.deltaTime;
        if (filptime <= 0)
        {
            isflip = !isflip;
            for (int i = 0; i < tableView.content.childCount; i++)
            {
                TradeCell tr = tableView.content.GetChild(i).GetComponent<TradeCell>();
                if (tr != null)
                {
                    tr.SetBidPanelFlipAnimation(isflip);
                }
            }
            filptime = 4;
        }
    }

    /// <summary>
    /// Wires the table view's data and paging delegates, which OnDisable clears again. For
    /// non-Alerts lists it shows the search field, restores the last search text, subscribes to
    /// search input and re-selects the current sub-tab toggle.
    /// </summary>
    void OnEnable()
    {
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;
        tableView.OnAPICall = OnAPICall;
        tableView.OnGetURL = OnGetURL;

        if (!tradeFilterType.Equals(TradeCell.ETradeCellType.Alerts))
        {
            UIManager.Instance.UINatigationController.topPanel.searchInputField.gameObject.SetActive(true);
            UIManager.Instance.UINatigationController.topPanel.searchInputField.text = searchString;
            UIManager.Instance.CurrentView.SceneHandler.topPanel.SearchTextEnter += OnSearchEnter;
            subTabs[(int)selectedSubTabType].isOn = true;
        }
        else
        {
            UIManager.Instance.UINatigationController.topPanel.searchInputField.gameObject.SetActive(false);
        }

        // Refetches when the view is shown again; the first load is scheduled by Start instead.
        if (isViewLoaded)
            Invoke("GetTradesList", Time.fixedDeltaTime);
    }

    void OnDisable()
    {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
        tableView.OnAPICall = null;
        tableView.OnGetURL = null;

        // The UIManager check covers teardown, when the manager may already be destroyed.
        if (!tradeFilterType.Equals(TradeCell.ETradeCellType.Alerts) && UIManager.Instance != null)
            UIManager.Instance.CurrentView.SceneHandler.topPanel.SearchTextEnter -= OnSearchEnter;
    }

    protected override void Awake()
    {
        base.Awake();
        allTrades = new List<TradeResponse>();
        trades = new List<TradeResponse>();
        noTradesObject.SetActive(false);

        allSubTrades = new List<TradeResponse>();
        needSubTrades = new List<TradeResponse>();
        gotSubTrades = new List<TradeResponse>();
    }

    /// <summary>
    /// Adds one ToggleGroup for the sub-tabs, records the rest x of the sliding parent for
    /// SubTabSelectionAction, then starts the first load.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // As the prefab wires them: the sub-tabs are one group, as the main tabs are.
        ToggleGroup subTabGroup = gameObject.AddComponent<ToggleGroup>();
        foreach (Toggle tab in subTabs) tab.group = subTabGroup;
        tradeScrollRectTransform = this.parentObject.transform as RectTransform;
        startX = tradeScrollRectTransform.anchoredPosition.x;
        InitializeView();
    }

    void InitializeView()
    {
        trades = new List<TradeResponse>();
        Initialize();
        // The filter panel exists only for non-Alerts lists, and OnDestroy removes it.
        if (!tradeFilterType.Equals(TradeCell.ETradeCellType.Alerts))
            CreateFilter();
    }

    /// <summary>
    /// Resets the cursor and defers the first-page fetch by one fixed timestep.
    /// </summary>
    void Initialize()
    {
        timestamp = 0;
        Invoke("GetTradesList", Time.fixedDeltaTime);
        isViewLoaded = true;
    }

    /// <summary>
    /// Fetches the first page for the current sub-tab and replaces what the table shows. Alerts
    /// with the Need sub-tab uses GetMyTrades, and every other case uses GetTradesList with search
    /// text and filter body.
    /// </summary>
    public void GetTradesList()
    {
        GameManager gameManager = GameManager.getInstance();
        UIManager UIHandler = UIManager.Instance;
        API.APIHandler APIHandler = gameManager.apiHandler;
        trades.Clear();
        allTrades.Clear();
        timestamp = 0;
        if (!gameManager.IsLoaderIsRunning())
        {
            loadingAnimator.gameObject.SetActive(true);
        }
        noTradesObject.SetActive(false);
        // Only Alerts with the Need sub-tab goes to GetMyTrades.
        if (tradeFilterType.Equals(TradeCell.ETradeCellType.Alerts) && selectedSubTabType == TradeCell.ETradeSubTabType.Need)
                {
            APIHandler.GetMyTrades(true, selectedSubTabType, timestamp, tableView.limit, (status, resp, currentSubTabType, timestamp) =>
            {
                // Responses are queued onto the Unity main thread before they touch UI objects.
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    // this != null is Unity's destroyed-object test; the sub-tab check drops a
                    // reply that arrives after the user moved to another tab.
                    if (this != null && currentSubTabType == selectedSubTabType)
                    {
                        loadingAnimator.gameObject.SetActive(false);
                        switch (selectedSubTabType)
                        {
                            case TradeCell.ETradeSubTabType.All:
                                // Caches the page for this sub-tab so a later tab switch can show
                                // it before its own refetch returns.
                                allSubTrades = resp;
                                break;
                            case TradeCell.ETradeSubTabType.Got:
                                gotSubTrades = resp;
                                break;
                            case TradeCell.ETradeSubTabType.Need:
                                needSubTrades = resp;
                                break;
                        }
                        trades = resp;
                        allTrades = resp;
                        tableView.Reload();
                        if (resp != null && resp.Count > 0)
                        {
                            noTradesObject.SetActive(false);
                            if (tradeExpiryText != null)
                            {
                                tradeExpiryText.gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            noTradesObject.SetActive(true);
                            if (tradeExpiryText != null)
                            {
                                tradeExpiryText.gameObject.SetActive(false);
                            }
                            tableView.DisableLoadMore();
                        }
                        // A short page means the server has nothing more: with limit 20 and 12
                        // trades returned, load-more is turned off.
                        if (resp.Count < tableView.limit)
                        {
                            tableView.DisableLoadMore();
                        }
                        if (resp.Count > 0)
                        {
                            // The lambda parameter named timestamp hides the field, so this. is
                            // needed to move the cursor to the last trade's updated_at.
                            this.timestamp = resp[resp.Count - 1].updated_at;
                        }
                    }
                });
            });
        }
        else
        {
            tradeBody.attributes.filter_card_type = selectedSubTabType;
            // The player's current level travels with every first-page request.
            tradeBody.attributes.level = gameManager.dataHandler.GetLatestUserDetails().score.level;
            APIHandler.GetTradesList(tradeFilterType, timestamp, tableView.limit, searchString, tradeBody, selectedSubTabType, true, (status, resp, currentSubTabType, timestamp) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (this != null && currentSubTabType == selectedSubTabType)
                    {
                        loadingAnimator.gameObject.SetActive(false);
                        switch (selectedSubTabType)
                        {
                            case TradeCell.ETradeSubTabType.All:
                                allSubTrades = resp;
                                break;
                            case TradeCell.ETradeSubTabType.Got:
                                gotSubTrades = resp;
                                break;
                            case TradeCell.ETradeSubTabType.Need:
                                needSubTrades = resp;
                                break;
                        }
                        trades = resp;
                        allTrades = resp;
                        tableView.Reload();
                        if (resp != null && resp.Count > 0)
                        {
                            noTradesObject.SetActive(false);
                            if (tradeExpiryText != null)
                            {
                                tradeExpiryText.gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            noTradesObject.SetActive(true);
                            if (tradeExpiryText != null)
                            {
                                tradeExpiryText.gameObject.SetActive(false);
                            }
                            tableView.DisableLoadMore();
                        }
                        
                        if (resp.Count < tableView.limit)
                        {
                            tableView.DisableLoadMore();
                        }
                        if (resp.Count > 0)
                        {
                            // Alerts lists page by updated_at, and the others by expires_at,
                            // matching the order each list is returned in.
                            if (tradeFilterType == TradeCell.ETradeCellType.Alerts)
                            {
                                this.timestamp = resp[resp.Count - 1].updated_at;
                            }
                            else
                            {
                                this.timestamp = resp[resp.Count - 1].expires_at;
                            }
                        }
                    }
                });
            });
        }
    }

    int CellCountForTableView(TableView sender)
    {
        if (trades != null && trades.Count > 0)
        {
            return trades.Count;
        }
        return 0;
    }

    /// <summary>
    /// Gives a trade that has no timestamp the API handler's current timestamp on first display,
    /// checks whether to prefetch, then loads the cell and matches its flip state to the other
    /// cells.
    /// </summary>
    void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        if (trades.Count > 0)
        {
            if (trades[index].timestamp == 0)
            {
                trades[index].timestamp = GameManager.getInstance().apiHandler.currentTimestamp;
            }
            LoadNextPage(index);
            cell.GetComponent<TradeCell>().Load(trades[index], index, this, tradeFilterType);
            cell.GetComponent<TradeCell>().SetBidPanelFlipAnimation(isflip);
        }
    }

    /// <summary>
    /// Prefetches the next page while scrolling with vertical velocity above 10, only at indexes
    /// that are multiples of limit-6. With limit 20 the step is 14: at index 14 with 20 trades,
    /// weight = 14 + 6*1 - 20 = 0, so it loads; at index 28 with 40 trades, weight = 28 + 12 - 40 =
    /// 0, so it loads again. A weight from 0 to 6 means the loaded rows have not run far past that
    /// point.
    /// </summary>
    void LoadNextPage(int index)
    {
        if (tableView.ScrollViewRect.velocity.y > 10)
        {
            if (index == 0 || index % (tableView.limit - 6) != 0)
            {
                return;
            }
            int multiplier = index / (tableView.limit - 6);
            int weight = index + 6 * multiplier - trades.Count;
            if ((weight >= 0) && (weight <= 6))
            {
                // Frees unused assets and forces a collection before pulling more rows.
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                OnAPICall(tableView);
            }
        }
    }

    /// <summary>
    /// Load-more delegate for the table view; it always reports that a request was started.
    /// </summary>
    bool OnAPICall(TableView sender)
    {
        OnAPICallTradeList(selectedSubTabType);
        return true;
    }

    string OnGetURL(TableView sender)
    {
        return null;
    }

    /// <summary>
    /// Fetches the page after the cursor and appends it to trades, using the same API choice and
    /// main-thread and sub-tab checks as GetTradesList. It calls RefreshLoadMore instead of Reload,
    /// and it leaves the level already on tradeBody.
    /// </summary>
    void OnAPICallTradeList(TradeCell.ETradeSubTabType filter_Card_Type)
    {
        GameManager gameManager = GameManager.getInstance();
        API.APIHandler APIHandler = gameManager.apiHandler;
        if (tradeFilterType.Equals(TradeCell.ETradeCellType.Alerts) && selectedSubTabType == TradeCell.ETradeSubTabType.Need)
        {
            APIHandler.GetMyTrades(true, selectedSubTabType, timestamp, tableView.limit, (status, resp, currentSubTabType, timestamp) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (this != null && currentSubTabType == selectedSubTabType)
                    {
                        loadingAnimator.gameObject.SetActive(false);
                        // Appends when rows exist; otherwise the response list itself becomes
                        // trades.
                        if (trades != null && trades.Count > 0)
                            trades.AddRange(resp);
                        else
                            trades = resp;
                        tableView.RefreshLoadMore();
                        if (resp.Count < tableView.limit)
                        {
                            tableView.DisableLoadMore();
                        }
                        if (trades.Count > 0)
                        {
                            noTradesObject.SetActive(false);
                            if (tradeExpiryText != null)
                            {
                                tradeExpiryText.gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            noTradesObject.SetActive(true);
                            if (tradeExpiryText != null)
                            {
                                tradeExpiryText.gameObject.SetActive(false);
                            }
                            tableView.DisableLoadMore();
                        }
                        if (resp.Count > 0)
                        {
                            if (tradeFilterType == TradeCell.ETradeCellType.Alerts)
                            {
                                this.timestamp = resp[resp.Count - 1].updated_at;
                            }
                            else
                            {
                                this.timestamp = resp[resp.Count - 1].expires_at;
                            }
                        }
                    }
                });
            });
        }
        else
        {
            tradeBody.attributes.filter_card_type = selectedSubTabType;
            APIHandler.GetTradesList(tradeFilterType, timestamp, tableView.limit, searchString, tradeBody, selectedSubTabType, true, (status, resp, currentSubTabType, timestamp) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (this != null && currentSubTabType == selectedSubTabType)
                    {
                        loadingAnimator.gameObject.SetActive(false);
                        if (trades != null && trades.Count > 0)
                            trades.AddRange(resp);
                        else
                            trades = resp;
                        tableView.RefreshLoadMore();
                        if (resp.Count < tableView.limit)
                        {
                            tableView.DisableLoadMore();
                        }

                        if (trades.Count > 0)
                        {
                            noTradesObject.SetActive(false);
                            if (tradeExpiryText != null)
                            {
                                tradeExpiryText.gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            noTradesObject.SetActive(true);
                            if (tradeExpiryText != null)
                            {
                                tradeExpiryText.gameObject.SetActive(false);
                            }
                            tableView.DisableLoadMore();
                        }
                        
                        if (resp.Count > 0)
                        {
                            if (tradeFilterType == TradeCell.ETradeCellType.Alerts)
                            {
                                this.timestamp = resp[resp.Count - 1].updated_at;
                            }
                            else
                            {
                                this.timestamp = resp[resp.Count - 1].expires_at;
                            }
                        }
                    }
                });
            });
        }

    }

    /// <summary>
    /// Handles a sub-tab toggle. The sound always plays, but the rest runs only for the toggle that
    /// turned on and differs from the current sub-tab. It starts a refetch, moves the indicator
    /// under the tab, and slides the list out, swaps in the cached rows and slides it back.
    /// </summary>
    public void SubTabSelectionAction(Toggle tab)
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        // A ToggleGroup also raises this for the toggle being turned off, and that call is
        // ignored.
        if (!tab.isOn)
        {
            return;
        }
        int tabIndex = subTabs.IndexOf(tab);
        if (tabIndex == (int)selectedSubTabType)
        {
            return;
        }
        selectedSubTabType = (TradeCell.ETradeSubTabType)tabIndex;
        Initialize();
        DOTween.Init();
        subTabSelectionTrans.DOAnchorPosX(tab.transform.localPosition.x, 0.2f);
        var canvasRect = this.parentObject.transform as RectTransform;
        // Compares the indicator's current x with the new tab's x to pick the slide direction: 1
        // when the indicator is to the right of the new tab, -1 otherwise.
        int multiplier = (subTabSelectionTrans.anchoredPosition.x - tab.transform.localPosition.x > 0) ? 1 : -1;
        Sequence s = DOTween.Sequence();
        // With a width of 1080 and multiplier 1, the list slides to -1080, the callback swaps rows
        // and jumps it to +1080, a 0.01s snapped tween holds it there, and it then slides back to
        // startX over 0.2s.
        s.Append(canvasRect.DOAnchorPosX(-canvasRect.sizeDelta.x * multiplier, 0.2f))
        .AppendCallback(() =>
        {
            // The table is hidden during the reload so the swap is not seen.
            this.tableView.GetComponent<CanvasGroup>().alpha = 0f;
            switch (selectedSubTabType)
            {
                case TradeCell.ETradeSubTabType.All:
                    trades = allSubTrades;
                    break;
                case TradeCell.ETradeSubTabType.Got:
                    trades = gotSubTrades;
                    break;
                case TradeCell.ETradeSubTabType.Need:
                    trades = needSubTrades;
                    break;
            }
            tableView.Reload();
            this.tableView.GetComponent<CanvasGroup>().alpha = 1;
            Vector2 pos = canvasRect.anchoredPosition;
            pos.x = canvasRect.sizeDelta.x * multiplier;
            canvasRect.anchoredPosition = pos;
        })
        .Append(canvasRect.DOAnchorPosX((canvasRect.sizeDelta.x) * multiplier, 0.01f, true))
        .Append(canvasRect.DOAnchorPosX(startX, 0.2f));
        s.Play();
    }

    /// <summary>
    /// Unwires the table delegates and destroys the filter panel, which was created under this
    /// object's parent and would otherwise outlive the list.
    /// </summary>
    protected override void OnDestroy()
    {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
        trades = null;
        if (filterHandler != null)
        {
            filterHandler.filterApply -= OnApplyFilter;
            Destroy(filterHandler.gameObject);
            filterHandler = null;
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Blocks cell selection while a drag is in progress, so ending a scroll over a cell does not
    /// open it.
    /// </summary>
    public bool CanSelectCell(TableViewCell cell)
    {
        if (isDragging)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// A trades list names no direct-trade partner, so its cells get no controller data.
    /// </summary>
    public System.Collections.Hashtable OnGetControllerData()
    {
        return null;
    }

    /// <summary>
    /// Opens the trade details panel for the tapped cell's trade.
    /// </summary>
    public void OnSelectCell(TableViewCell cell, bool isCellSelected)
    {
        TradeCell tradeCell = cell.GetComponent<TradeCell>();
        GameObject go = GameManager.getInstance().CreateSubView("Prefabs/Views/TradeDetailsPanel", 0, null, true);
        TradeDetailsViewController subView = go.GetComponent<TradeDetailsViewController>();
        subView.Initialize(tradeCell.tradeModel, false);
    }

    /// <summary>
    /// Copies bid state, bid count and status from a fetched trade into the matching entry of
    /// allTrades, then reloads the visible cell with that TradeId at its current index. Each loop
    /// stops at its first match, and null input is ignored.
    /// </summary>
    public void OnUpdateTradeResponse(TradeResponse tradeDetails)
    {
        if (tradeDetails == null)
            return;

        string myUID = GameManager.getInstance().dataHandler.GetLatestUserDetails().user_id;
        //update the trade at the index
        for (int i = 0, count = allTrades.Count; i < count; ++i)
            if (tradeDetails.TradeId == allTrades[i].TradeId)
            {
                // modify it...
                TradeResponse tr = allTrades[i];
                // placed_bid is worked out from whether the current user's id has a bid on the
                // fetched trade.
                tr.placed_bid = tradeDetails.IsMyBidAvailable(myUID);
                tr.bids_count = tradeDetails.Bids.Count;
                tr.status = tradeDetails.status;
                // find the corresponding cell and update it
                TradeCell cell = null;
                for (int j = 0; j < tableView.content.childCount; ++j)
                {
                    cell = tableView.content.GetChild(j).GetComponent<TradeCell>();
                    if (cell != null && cell.tradeModel.TradeId == tradeDetails.TradeId)
                    {
                        cell.Load(tr, cell.index, this, tradeFilterType);
                        break;
                    }
                }
                break;
            }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = true;
    }

    /// <summary>
    /// Left empty on purpose: Unity sends begin-drag and end-drag events only to objects that also
    /// implement IDragHandler.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDragging = false;
    }

    /// <summary>
    /// Drops leading spaces, then searches at once for an empty string or exactly 3 characters.
    /// Longer text waits 0.75s after the last keystroke, and 1 or 2 characters only store the text.
    /// For example "ab" does nothing, "abc" searches now, and "abcd" searches after a pause.
    /// </summary>
    public void OnSearchEnter(string value)
    {
        value = value.TrimStart();
        searchString = value;
        var textLength = searchString.Length;
        if (textLength == 3 || textLength == 0)
        {
            DelayedSearch();
        }
        else if (textLength > 3)
        {
            CancelInvoke("DelayedSearch");
            Invoke("DelayedSearch", 0.75f);
        }
    }

    /// <summary>
    /// Resets the cursor and reloads the first page with the current search text.
    /// </summary>
    void DelayedSearch()
    {
        timestamp = 0;
        GetTradesList();
    }

    /// <summary>
    /// Loads the shared filter panel as a sibling of this view, subscribes to its apply event and
    /// places it at y -1860, using the same offset passed to SetType.
    /// </summary>
    void CreateFilter()
    {
        var loadedAsset = Resources.Load("Prefabs/Filters/CommonFiltersPanel");
        filterHandler = (Instantiate(loadedAsset, this.transform.parent, false) as GameObject).GetComponent<CommonFilterAndSort>();
        filterHandler.filterApply += OnApplyFilter;
        filterHandler.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -1860F);
        filterHandler.SetType(FilterType.Trade, -1860F, true);
    }

    /// <summary>
    /// Replaces the whole filter body and reloads from the first page; GetTradesList then writes
    /// the sub-tab type and level into the new body.
    /// </summary>
    public void OnApplyFilter(FilterBody body)
    {

        tradeBody = body;
        timestamp = 0;
        GetTradesList();
    }
    #endregion
}
#endregion

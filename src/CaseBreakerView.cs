/*
 * Shows one list of case-breaker events, choosing Active, Live or "MYBREAKS" from the GameObject's
 * name, and loads it page by page into a LoadMoreTableView. Start, OnEnable and RefreshAction each
 * reset the list, wire the table's delegates and schedule GetResponse, which fetches the first
 * page. OnAPICall then appends later pages when the table asks for more. Both API callbacks are
 * queued onto Unity's main thread. Each load also stores the server timestamp and restarts a
 * one-second counter, and cells receive both values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CaseBreakerView : BaseView {
    public LoadMoreTableView tableView;
    public List<Content> items;
    public GameObject loadingBar;
    public GameObject nodata;
    public Text refreshText;
    public Text InfoText;
    public string eventState;
    public string previousState;
    public string brandState;
    public string deepLinkEventId;
    string event_id;
    public long timeStamp = 0;
    public int elapsedTime = 0;
    bool isloaded = false;
    public GameObject tutorialPanel;
    GameManager gameManager;

    void OnAwake () {
        base.Awake ();
        items = new List<Content> ();
        nodata.SetActive (false);
    }

    protected override void Start () {
        base.Start ();
        gameManager = GameManager.getInstance ();
        // The tutorial shows once per GameObject name, because that name is the PlayerPrefs key
        // set here.
        if (tutorialPanel != null && !PlayerPrefs.HasKey (this.name)) {
            PlayerPrefs.SetString (this.name, "true");
            tutorialPanel.SetActive (true);
        }
        isloaded = true;
        this.nodata.SetActive (false);
        items = new List<Content> ();
        // Delegates are wired before the fetch so the table can ask for counts and cells as soon
        // as it reloads.
        this.tableView.cellCountForTableView = this.CellCountForTableView;
        this.tableView.willShowCellAtIndex = this.WillShowCellAtIndex;
        this.tableView.OnAPICall = this.OnAPICall;
        this.tableView.OnGetURL = this.OnGetURL;
        GameManager.getInstance ().startLoadingSpinner (UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        // The fetch runs half a second later; OnDisable cancels it if the view is hidden first.
        Invoke ("GetResponse", 0.5f);
        if(this.gameObject.name.Contains ("Active")) {
            AnalyticsManager.FireActivity ("CaseBreakerActiveEvents");
            AnalyticsManager.FirePage ("CaseBreakerActiveEvents");
        }
    }

    void OnEnable () {
        if (isloaded) {
            // While a case-breaker alert is open, re-enabling leaves the current list as it is and
            // fetches nothing.
            if (GameManager.getInstance ().cbAlertView != null)
                return;
            // Page 0 makes the next fetch return the first page again.
            tableView.PageNo = 0;
            this.nodata.SetActive (false);
            items = new List<Content> ();
            this.tableView.cellCountForTableView = this.CellCountForTableView;
            this.tableView.willShowCellAtIndex = this.WillShowCellAtIndex;
            this.tableView.OnAPICall = this.OnAPICall;
            this.tableView.OnGetURL = this.OnGetURL;
            GameManager.getInstance ().startLoadingSpinner (UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
            Invoke ("GetResponse", 0.5f);
        }
    }

    void OnDisable () {
        // Clearing the delegates stops the table from calling back into this view while it is
        // disabled.
        this.tableView.cellCountForTableView = null;
        this.tableView.willShowCellAtIndex = null;
        this.tableView.OnAPICall = null;
        this.tableView.OnGetURL = null;
        deepLinkEventId = null;
        if (IsInvoking ("reduceTimeStamp")) {
            CancelInvoke ("reduceTimeStamp");
        }
        // A pending GetResponse would have stopped the spinner that Start or OnEnable started, so
        // it is stopped here instead.
        if (IsInvoking ("GetResponse")) {
			CancelInvoke ("GetResponse");
            GameManager.getInstance ().stopLoadingSpinner ();
        }
    }

    /// <summary>
    /// Load-more hook for the table; it always reports that a request was made.
    /// </summary>
    bool OnAPICall (TableView sender) {
        GetAPICall ();
        return true;
    }
    void GetAPICall () {
        if (GameManager.getInstance ().cbAlertView != null)
            return;
        gameManager.startLoadingSpinner (UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        // Requests the page given by tableView.PageNo, sized by tableView.limit.
        gameManager.apiHandler.GetCaseBreakerData (true, eventState, brandState, tableView.PageNo.ToString (), tableView.limit.ToString (), (bool sucess, CaseBreakerResponseModel model) => {

			UnityMainThreadDispatcher.Instance ().Enqueue (() => {
				// Unity's null check catches a view destroyed while the request was in flight.
				if (this != null && sucess) {
					// Later pages are appended; an empty or null list is replaced by this page.
					if (this.items != null && items.Count > 0)
						items.AddRange (model.data.content);
					else
						items = new List<Content> (model.data.content);
                    timeStamp = model.timestamp;
                    elapsedTime = 0;
                    // Cancelling first keeps only one repeating counter running; two would add 2
                    // to elapsedTime each second.
                    CancelInvoke("reduceTimeStamp");
                    InvokeRepeating("reduceTimeStamp", 0.0f, 1f);
					Reload ();
				    if (items.Count > 0)
                        this.nodata.SetActive(false);
                    else
                    {
                        this.nodata.SetActive (true);
                        tableView.DisableLoadMore();
                    }
                    // A short page means there is nothing more: with limit 10 and 7 items
                    // returned, load-more is turned off.
                    if (model.data.content.Count < tableView.limit)
                    {
                        tableView.DisableLoadMore();
                    }
					gameManager.stopLoadingSpinner ();
				} else {
					
					gameManager.stopLoadingSpinner ();
				}
			});
		});
    }
	/// <summary>
	/// Loads the first page; Start, OnEnable and RefreshAction call it through Invoke.
	/// </summary>
	public  void GetResponse() {
        if (GameManager.getInstance().cbAlertView != null)
        {
            GameManager.getInstance().stopLoadingSpinner();
            return;
        }
        items.Clear();
        // The name is checked in this order, so a name containing both "Active" and "Live" counts
        // as Active. If no branch matches, eventState keeps its earlier value.
        if (this.gameObject.name.Contains("Active"))
        {
            eventState = "ACTIVE";
            // The Active list also starts in-app purchase setup when it isn't ready; users whose
            // on_boarding is 0 pass false.
            if (!InAppPurchase.Instance.IsReady)
            {
                gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
                bool isNDS = true;
                if (gameManager.dataHandler.GetLatestUserDetails().on_boarding.Equals(0))
                {
                    isNDS = false;
                }
                gameManager.InitializeIAP(isNDS,
                    (bool isAPIsLoaded) =>
                    {
                       
                        gameManager.stopLoadingSpinner();
                    }
                );
            }
        }
        else if(this.gameObject.name.Contains ("Live"))
        {
            eventState = "LIVE";
        }
        else if (this.gameObject.name.Contains("Completed"))
        {
            eventState = "MYBREAKS";
        }
        
        gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        gameManager.apiHandler.GetCaseBreakerData(true, eventState, brandState, tableView.PageNo.ToString(), tableView.limit.ToString(), (bool sucess, CaseBreakerResponseModel model) => {

            UnityMainThreadDispatcher.Instance().Enqueue(() => {
				
                if (this != null && sucess)
                {
                    // The first page replaces the list instead of being appended.
                    items = new List<Content>(model.data.content);

                    // A deep-linked event moves to the top and its screen opens: with events [a,
                    // b, c] and a link to c, the list becomes [c, a, b].
                    if(!string.IsNullOrEmpty(deepLinkEventId)) {
                        Content eventContent = items.Find((obj) => {
                        return obj.event_id == deepLinkEventId;
                        });
                        if (eventContent != null) {
                            items.Remove(eventContent);
                            items.Insert(0, eventContent);
                            ShowDeepLinkEvent(eventContent);
                        }
                    }
                    timeStamp = model.timestamp;
                    elapsedTime = 0;
                    if (items.Count > 0) {
                        nodata.SetActive(false);
                    } else {
                        nodata.SetActive(true);
                        tableView.DisableLoadMore();
                    }
                    CancelInvoke("reduceTimeStamp");
                    InvokeRepeating("reduceTimeStamp", 0.0f, 1f);
                    Reload();
                    // Here items holds only the first page, so fewer than limit items means there
                    // are no further pages.
                    if (items.Count < tableView.limit)
                        tableView.DisableLoadMore();
                    gameManager.stopLoadingSpinner();
                }
                else
                {
                    gameManager.stopLoadingSpinner();
                }
            });
        });
    }

    /// <summary>
    /// Counts the seconds since the last server timestamp; cells get both values and can combine
    /// them.
    /// </summary>
    void reduceTimeStamp()
    {
        elapsedTime+=1;
    }
    
	public  void Reload() {
		
		tableView.Reload (); 
	}
    
    /// <summary>
    /// Returns 0 when the list is null or empty.
    /// </summary>
    int CellCountForTableView(TableView sender) {
        if (this.items != null && items.Count > 0)
            return items.Count;
        else
            return 0;
    }
    /// <summary>
    /// The cell gets the timestamp and elapsed seconds as they are at the moment it is shown.
    /// </summary>
    void WillShowCellAtIndex (TableView sender, TableViewCell cell, int index) {
        if (items.Count > 0)
            cell.gameObject.GetComponent<CaseBreakerCell> ().Load (sender, cell, items[index], timeStamp, elapsedTime, index,this);
    }
    /// <summary>
    /// No URL is supplied; paging goes through OnAPICall instead.
    /// </summary>
    string OnGetURL (TableView sender) {
        return string.Empty;
    }
    /// <summary>
    /// Same reset as OnEnable but without the alert check; GetResponse still stops the spinner and
    /// returns if an alert is open.
    /// </summary>
    public void RefreshAction()
    {
        tableView.PageNo = 0;
        this.nodata.SetActive(false);
        items = new List<Content>();
       
        this.tableView.cellCountForTableView = this.CellCountForTableView;
        this.tableView.willShowCellAtIndex = this.WillShowCellAtIndex;
        this.tableView.OnAPICall = this.OnAPICall;
        this.tableView.OnGetURL = this.OnGetURL;
        gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        Invoke("GetResponse", 0);        
    }

    public void DisableTutorialPanel()
    {
        // The Disable animation plays first, and the panel is hidden half a second later.
        tutorialPanel.GetComponentInChildren<Animator>().Play("Disable");
        Invoke("DisablePopup", 0.5f);
    }

    void DisablePopup()
    {
        tutorialPanel.SetActive(false);
    }

    /// <summary>
    /// Each return of focus reloads the first page.
    /// </summary>
    void OnApplicationFocus(bool isGameFocus) {
        if (isGameFocus) {
            RefreshAction ();
        }
    }

    /// <summary>
    /// Completed lists open a summary panel and Live lists open the live-event screen; an Active
    /// list opens nothing.
    /// </summary>
    void ShowDeepLinkEvent(Content _eventData) {
        if(this.gameObject.name.Contains("Completed")) {
            GameObject obj = UIManager.Instance.CreateSubScreen("Prefabs/CaseBreaker/SummaryPanel", 2, null, true);
            obj.GetComponentInChildren<SummaryView>().event_id  = _eventData.event_id;
            obj.GetComponentInChildren<SummaryView>()._imageUrl1 = _eventData.event_image_two;
            obj.GetComponentInChildren<SummaryView>()._imageUrl2 = _eventData.event_image_three;
            obj.GetComponentInChildren<SummaryView>().boxColor = gameManager.ConvertHexToColor(_eventData.box_color);
            
        } else if(this.gameObject.name.Contains ("Live")) {
            GameObject _live = UIManager.Instance.CreateSubScreen("Prefabs/CaseBreaker/CaseBreakerLiveEvent", 2, null, true);
            _live.GetComponent<LiveEventController>().event_id = _eventData.event_id;
            _live.GetComponent<LiveEventController>().eventImage1 = _eventData.event_image_two;
            _live.GetComponent<LiveEventController>().eventImage2 = _eventData.event_image_three;
            _live.GetComponent<LiveEventController>().eventBoxColor = gameManager.ConvertHexToColor(_eventData.box_color);
            _live.GetComponent<LiveEventController>().isLiveEvent = true;
        }
    }
}

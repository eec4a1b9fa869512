/*
 * Drives the contest screen. After a short startup delay it sets up the top panel and tab bar,
 * then requests all contests. From the response it builds a sliding match list for the running
 * contest, or else for the first scheduled one. The server timestamp anchors two countdowns: one
 * runs to the next contest's start, and another walks the running contest's scheduled matches in
 * kickoff order, locking both teams fifteen minutes before each kickoff. The same response fills
 * the week and season-year strips, and picking a week slides the old list out and a new one in.
 */
using ContestTab;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Mobile.Contests;
using System.Linq;
using MobileContent = Mobile.Contests.MobileContent;
using System.Xml.Serialization;

public class ContestManager : EldalixBase
{
	public GameObject Schedule_GameObject;
	public GameObject MyTeam_GameObject;
	public GameObject LeaderBoard_GameObject;
	public GameObject Help_GameObject;
	public GameObject offersGameObject;
	
	public Toggle[] allTabs;
	public RectTransform tabSelectionTrans;

	public ScheduleList Schedule_TableView;
	public TabBarAnimationHandler tabBarAnimationHandler;
	List<PackDetail> packsList;
	List<CoinsBundle> coinsBundleList;
	/// <summary>
	/// Match objects registered through setGameObjects, keyed by object name.
	/// </summary>
	private Dictionary<string, GameObject> mathces = new Dictionary<string,GameObject>();
	public long start_date_time;
	public int end_date_time;
	/// <summary>
	/// Server time in epoch milliseconds from the last successful load; timestampReceivedAt holds
	/// realtimeSinceStartup at that moment, so local elapsed time can be added to it.
	/// </summary>
	public double timestamp;
	float timestampReceivedAt;
	ContestSchedule Current_contestData;
	MatchDetail Current_Currentmatch;
	public bool hasContest = false;
	public List<int> teamIds = new List<int>();
	public MyTeamController teamController;
	public List<ContestSchedule> allContests = new List<ContestSchedule>();

	TopPanel topPanel;
	
	/// <summary>
	/// Converts both epoch-millisecond values to whole seconds (rounded) in local time and
	/// subtracts them. Example: timestamp 1,000,000 and match_date 4,600,000 give 3,600 s.
	/// Current_Currentmatch must be set first.
	/// </summary>
	public TimeSpan RemainingScheduleTime
	{
		get
		{
			System.DateTime TimeStamp = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(Math.Round(timestamp / 1000d)).ToLocalTime();
			System.DateTime gametime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(Math.Round(Current_Currentmatch.match_date / 1000d)).ToLocalTime();
			return (gametime - TimeStamp);
		}
	}
	/// <summary>
	/// Countdown to the current match's kickoff, decremented once per second by
	/// udpateTimeRemaining.
	/// </summary>
	TimeSpan ts;
	/// <summary>
	/// First SCHEDULED contest found before any RUNNING one; reset to null at the start of each
	/// load.
	/// </summary>
	ContestSchedule scheduled;

	public int currentRunningWeek;
	public TimeSpan scheduleTime;
	public GameObject ScheduleWeekManagerObject;
	public GameObject ScheduleYearManagerObject;


	/// <summary>
	/// The rest of setup waits two seconds; Invoke finds getAllScheduledMatches by name, so that
	/// string must match the method name.
	/// </summary>
	protected override void Start ()
	{
		base.Start();
		
		Resources.UnloadUnusedAssets();
		GC.Collect ();

		this.SceneHandler.OnSceneLoaded();

		Invoke ("getAllScheduledMatches", 2f);
       
	}

	/// <summary>
	/// Shows the contest title, subscribes the tab and search handlers, selects the first tab,
	/// clears the stored contest and season IDs and fires screen analytics before requesting
	/// schedules. OnDestroy removes both subscriptions.
	/// </summary>
	void getAllScheduledMatches()
	{
		topPanel = UINavigationController.topPanel;
		topPanel.titleText.gameObject.SetActive (true);
		topPanel.go_TextScroll.SetActive (false);
		topPanel.searchInputField.gameObject.SetActive (false);
		tabBarAnimationHandler.tabAction += SelectTab;
		topPanel.titleText.text = LocalizationManager.Instance.GetText ("Contest").ToUpper();
		allTabs [0].isOn = true;
		PlayerPrefs.SetString ("contest_id", string.Empty);
		PlayerPrefs.SetString ("season_id", string.Empty);
		AnalyticsManager.FirePage ("CONTEST_SCHEDULE");
		AnalyticsManager.FireActivity ("ContestSchedule");

		Dictionary<string,object> parms = new Dictionary<string, object>();
		parms.Add("ScreenName","Contest");
		AnalyticsManager.FireAnalyticsEvent("ScreenEvent",parms);

		topPanel.SearchTextEnter += SearchForPlayer;
		teamController = MyTeam_GameObject.GetComponent<MyTeamController>();
		getAllSchedules();
	}
	void OnEnable()
	{
		Application.runInBackground = true;
	}
	/// <summary>
	/// Stops the repeating timers and clears GameManager's leaderboard scroll references when they
	/// are set.
	/// </summary>
	void OnDisable()
	{
		stopAllTimers();
		GameManager gmInst = GameManager.getInstance ();
		if (gmInst != null && gmInst.leaderBoardSroll != null) {
			gmInst.leaderBoardSroll = null;
			gmInst.leaderMainBoardSroll = null;
		}

		Resources.UnloadUnusedAssets ();
		GC.Collect ();
	}

	/// <summary>
	/// These strings must match the method names exactly, including the spelling of
	/// udpateTimeRemaining.
	/// </summary>
	void stopAllTimers()
	{
		if (IsInvoking ("udpateTimeRemaining")) {
			CancelInvoke ("udpateTimeRemaining");
		}
		if (IsInvoking ("updateScores")) {
			CancelInvoke ("updateScores");
		}
		if (IsInvoking ("ScheduleTimeCountDown")) {
			CancelInvoke ("ScheduleTimeCountDown");
		}
	}
	/// <summary>
	/// Dictionary.Add throws if an object with the same name is already registered.
	/// </summary>
	public void setGameObjects(GameObject matchObject)
	{
		mathces.Add (matchObject.name, matchObject);
	}
	void addTeamIdsplayedandPlaying()
	{
		MyTeam_GameObject.GetComponent<MyTeamController> ().teamIds.Clear ();
		for (int i = 0; i < allContests.Count; i++) {
			if (allContests[i].status == "RUNNING" || allContests[i].status == "COMPLETED") {
				List<MatchDetail> matches  = allContests[i].matches;
				for(int j = 0;j<matches.Count;j++)
				{
					if (matches[j].game_status == "complete") {
						int hometeam_id = matches [j].home_team_id;
						int awayteam_id = matches [j].away_team_id;
						teamIds.Add (hometeam_id);
						teamIds.Add (awayteam_id);
					}
				}
			}
		}
		MyTeam_GameObject.GetComponent<MyTeamController> ().teamIds.AddRange(teamIds);
		teamIds.Clear ();
	}
	/// <summary>
	/// Replaces the controller's teamIds with both team IDs of every inprogress match in RUNNING
	/// contests, using the shared teamIds list as scratch space and clearing it afterwards.
	/// </summary>
	void addTeamIdswhilePlayingPlaying()
	{
		MyTeam_GameObject.GetComponent<MyTeamController> ().teamIds.Clear ();
		for (int i = 0; i < allContests.Count; i++) {
			if (allContests[i].status == "RUNNING") {
				List<MatchDetail> matches  = allContests[i].matches;
				for(int j = 0;j<matches.Count;j++)
				{
					if (matches[j].game_status == "inprogress") {
						int hometeam_id = matches [j].home_team_id;
						int awayteam_id = matches [j].away_team_id;
						teamIds.Add (hometeam_id);
						teamIds.Add (awayteam_id);
					}
				}
			}
		}
		MyTeam_GameObject.GetComponent<MyTeamController> ().teamIds.AddRange(teamIds);
		teamIds.Clear ();
	}
    /// <summary>
    /// The callback is queued on UnityMainThreadDispatcher so the Unity object changes and Invoke
    /// calls inside it run on the main thread. On failure or an empty contest list, it only stops
    /// the spinner and reports the scene loaded.
    /// </summary>
    void getAllSchedules()
    {
		GameManager.getInstance().apiHandler.getScheduledMatches(true, delegate(bool isSuccess, MobileContent data,double time_Stamp) {
			UnityMainThreadDispatcher.Instance().Enqueue(() =>
				{
					scheduled = null;
					int loadedIndex = 0;
		     GameManager.getInstance().stopLoadingSpinner();
				if (isSuccess) {
					
					allContests = data.mobileContests;
					if(allContests.Count > 0){
						timestamp = time_Stamp;
						timestampReceivedAt = Time.realtimeSinceStartup;
						bool isRunningAvailable = false;
						PlayerPrefs.SetString ("season_id", data.season_id);
		
							// Each RUNNING contest gets a list and becomes the current and running
							// week, so with several, the last one wins. Until one is seen, the
							// first SCHEDULED contest is remembered and its start countdown
							// begins. Example: COMPLETED, SCHEDULED, SCHEDULED gives loadedIndex 1
							// and no running week.
							for (int i = 0; i < allContests.Count; i++) {
								if (allContests [i].status == "RUNNING") {
									createSchedule (i);
									currentTab = i;
									currentRunningWeek = i;
									isRunningAvailable = true;
									hasContest = true;
								} else if (scheduled == null && isRunningAvailable == false) {
									if (allContests [i].status == "SCHEDULED") {
										scheduled = allContests [i];
										loadedIndex = i;
										start_date_time = allContests[i].start_date_time;
										System.DateTime TimeStamp = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(Math.Round(timestamp / 1000d)).ToLocalTime();
										System.DateTime schduleStartDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(Math.Round(start_date_time / 1000d)).ToLocalTime();
										// Both values are rounded to whole seconds, so
										// scheduleTime is a whole number of seconds.
										scheduleTime =  schduleStartDateTime - TimeStamp;
										InvokeRepeating("ScheduleTimeCountDown",0f,1f);
									}
								}//end of else if
								// Each contest appends one week entry, numbered from 1 in list
								// order.
								week m_week = new week();
								m_week.Scheduleweek = 1 + i;
								m_week.contest_name = allContests [i].contest_name;
									allWeeks.Add(m_week);
							}
						// With no RUNNING contest, shows the first SCHEDULED one, or index 0 if
						// none was found, since loadedIndex keeps its initial value.
						if(isRunningAvailable == false)
						{
							createSchedule(loadedIndex);
							currentTab = loadedIndex;
						}
							
						ScheduleWeekManagerObject.GetComponent<ContestWeeks>().SetData(allWeeks);
						ScheduleYearManagerObject.GetComponent<ScheduleYearManager>().SetData(data.all_season_years);
						// The teams whose games are on are locked; the running week's kickoffs lock theirs as they come.
						addTeamIdswhilePlayingPlaying();
						// Records both teams of every match in COMPLETED contests as played.
						addTeamIdsCompleted();
						// The per-match lock countdown starts only when a RUNNING contest was
						// found.
						if (hasContest)
							checkForRunningMatch(currentRunningWeek);

						// The delayed moveTab centres the week strip on this index.
						toMove = currentTab;
						
						this.SceneHandler.OnSceneLoaded();
					}
					else
					{
						GameManager.getInstance().stopLoadingSpinner();
						this.SceneHandler.OnSceneLoaded();
					}

					Invoke("moveTab",1.0f);
				}
				else
				{
					GameManager.getInstance().stopLoadingSpinner();
					this.SceneHandler.OnSceneLoaded();
				}//end of isSuccess
			});
        });//apiHandlerEvent
    }
	/// <summary>
	/// Because the value is whole seconds and TimeSpan components share its sign, the check first
	/// holds at -1 s, where the repeat is cancelled.
	/// </summary>
	void ScheduleTimeCountDown()
	{
		scheduleTime = scheduleTime.Subtract (TimeSpan.FromSeconds(1));
		if(scheduleTime.Hours <= 0  && scheduleTime.Minutes <= 0  && scheduleTime.Seconds <0 )
		{
			CancelInvoke ("ScheduleTimeCountDown");
		}
	}
    /// <summary>
    /// Index of the week cell to centre on the next moveTab call; -1 means none.
    /// </summary>
    private int toMove = -1;
    public List<week> allWeeks = new List<week>();
    public void moveTab( )
    {
        
        if (toMove > -1)
        {
            // Keeps GetChild in range: index 3 needs at least 4 children.
            if (ScheduleWeekManagerObject.GetComponent<ScrollRect>().content.childCount >= toMove + 1)
            {
               
                GameObject obj = ScheduleWeekManagerObject.GetComponent<ScrollRect>().content.GetChild(toMove).gameObject;
                ScheduleWeekManagerObject.GetComponent<ScrollRectEnsureVisible>().CenterOnItem(obj.GetComponent<RectTransform>());
            }
            if (ScheduleYearManagerObject.GetComponent<ScrollRect>().content.childCount >= toMove + 1)
            {

                GameObject obj = ScheduleYearManagerObject.GetComponent<ScrollRect>().content.GetChild(1).gameObject;
                ScheduleYearManagerObject.GetComponent<ScrollRectEnsureVisible>().CenterOnItem(obj.GetComponent<RectTransform>());
            }

        }

        // Reset, so a later call does nothing until a load sets a new index.
        toMove = -1;

    }

	/// <summary>
	/// Starts a one-second tick with no initial delay and removes the match from the queue, so the
	/// next call takes the following match. Example: kickoff 3,600 s after the server timestamp,
	/// 120 s after it arrived, gives ts 3,480 s.
	/// </summary>
	public void startTimer(MatchDetail Currentmatch) {
		this.Current_Currentmatch = Currentmatch;
		// Remaining time is measured from the server timestamp of the last load, advanced by the
		// time elapsed since that timestamp arrived.
		this.ts = this.RemainingScheduleTime - TimeSpan.FromSeconds(Math.Round(Time.realtimeSinceStartup - timestampReceivedAt));
		InvokeRepeating ("udpateTimeRemaining", 0f, 1f);
		commingMatches.Remove (Currentmatch);
	}

	/// <summary>
	/// At 900 s or less, adds both teams to the controller's teamIds if absent, locks the cards,
	/// stops this tick and starts the next queued match. Example: ts 901 ticks to 900 and locks at
	/// once; a match already inside 900 s locks on the first, immediate tick.
	/// </summary>
	void udpateTimeRemaining()
	{
		ts = ts.Subtract (TimeSpan.FromSeconds(1));
		if(ts.TotalSeconds <= 900)
		{
			if(!MyTeam_GameObject.GetComponent<MyTeamController>().teamIds.Contains(Current_Currentmatch.away_team_id))
			{
				MyTeam_GameObject.GetComponent<MyTeamController>().teamIds.Add(Current_Currentmatch.away_team_id);
			}
			if(!MyTeam_GameObject.GetComponent<MyTeamController>().teamIds.Contains(Current_Currentmatch.home_team_id))
			{
				MyTeam_GameObject.GetComponent<MyTeamController>().teamIds.Add(Current_Currentmatch.home_team_id);
			}
			MyTeam_GameObject.GetComponent<MyTeamController>().lockCards(true);
			if(IsInvoking("udpateTimeRemaining"))
			{
				CancelInvoke ("udpateTimeRemaining");
			}
			if(commingMatches.Count > 0){
				startTimer(commingMatches[0]);
			}
		}
	}
	
	/// <summary>
	/// Scheduled matches of the running contest in kickoff order; startTimer takes them from the
	/// front.
	/// </summary>
	List<MatchDetail> commingMatches = new List<MatchDetail>();
	MatchDetail runningMatch;
	/// <summary>
	/// Sorting replaces the contest's match list, so matches whose game_status is scheduled are
	/// queued in kickoff order and the earliest one's countdown starts.
	/// </summary>
	void checkForRunningMatch(int cIndex)
	{
		Current_contestData = allContests[cIndex];
		
		if (Current_contestData.matches != null)
		{
			
			Current_contestData.matches = Current_contestData.matches.OrderBy(x => x.match_date).ToList();
			
			for (int i = 0; i < Current_contestData.matches.Count; i++)
			{
				runningMatch = Current_contestData.matches[i];
				if (runningMatch != null && runningMatch.game_status == "scheduled")
				{
					commingMatches.Add(runningMatch);
				}
			}
		}
		if (commingMatches.Count > 0)
		{
			startTimer(commingMatches[0]);
		}
	}
	void addTeamIdsCompleted()
	{
		for (int i = 0; i < allContests.Count; i++) {
			if (allContests[i].status == "COMPLETED" ) {
				List<MatchDetail> matches  = allContests[i].matches;
				for(int j = 0;j<matches.Count;j++)
				{
					int hometeam_id = matches [j].home_team_id;
					int awayteam_id = matches [j].away_team_id;
					MyTeam_GameObject.GetComponent<MyTeamController> ().playedteamIds.Add (hometeam_id);
					MyTeam_GameObject.GetComponent<MyTeamController> ().playedteamIds.Add (awayteam_id);
				}
			}
		}
	}
    GameObject previousSchedule;
    GameObject currentSchedule;
    int currentTab = -1;
    /// <summary>
    /// False while an old list slides out; createSchedule ignores requests until
    /// removePreviousSchedules sets it back.
    /// </summary>
    bool canTouch = true;
    /// <summary>
    /// Expects the cell's name to be a 1-based week number: a cell named 3 shows contest index 2.
    /// Ignored while a slide runs or when GameManager has no current week.
    /// </summary>
    public void moveToCenter(GameObject weekObj)
    {
        if (canTouch &&  GameManager.getInstance().currentWeek != null)
        {
            int tempweek = int.Parse(weekObj.name) -1;
        
            ScheduleWeekManagerObject.GetComponent<ScrollRectEnsureVisible>().CenterOnItem(weekObj.GetComponent<RectTransform>());
            createSchedule(tempweek);
        }
      
    }
	public void moveToCenteryear(GameObject yearObj)
	{
		if (GameManager.getInstance().currentYear != null)
		{
			       
			ScheduleYearManagerObject.GetComponent<ScrollRectEnsureVisible>().CenterOnItem(yearObj.GetComponent<RectTransform>());
		
		}
		
	}
    
    /// <summary>
    /// Runs when the slide-out tween ends: destroys the list that left, makes the list now shown
    /// the previous one for the next switch, and allows touches again.
    /// </summary>
    void removePreviousSchedules()
    {
        if (previousSchedule != null)
        {
            Destroy(previousSchedule);
            previousSchedule = null;
        }
        previousSchedule = currentSchedule;
        currentSchedule = null;
        canTouch = true;
    }

    /// <summary>
    /// Builds the list for contest childPos and tweens it in over one second while the earlier list
    /// leaves the other way. Example: going from tab 2 to 4 starts the new list at x 2000 and sends
    /// the old one to -2000; going lower reverses both. The tab already shown is skipped.
    /// </summary>
    void createSchedule(int childPos)
    {

        int start = -2000;
        int end = 2000;

        if (!canTouch)
            return;

        if (currentTab == childPos)
        {
            return;
        }
       
        if (!canTouch)
        {
            return;
        }
        if(currentTab < childPos)
        {
            end = -2000;
            start = 2000;
        }
        currentTab = childPos;

        // The first list has nothing to slide out, so touches stay allowed and it becomes both
        // previous and current below.
        if (previousSchedule != null)
        {
            canTouch = false;
            previousSchedule.transform.GetComponent<ScrollRect>().content.DOAnchorPosX(end, 1, false).OnComplete(removePreviousSchedules);

        }
        else
        {
            canTouch = true;
        }

        List<MatchDetail> Matches = allContests[childPos].matches;
        GameObject matchscheduleList = Instantiate(Schedule_GameObject.GetComponent<ScheduleManager>().scheduleListObject);
        matchscheduleList.name = childPos.ToString();
        matchscheduleList.transform.SetParent (Schedule_GameObject.GetComponent<ScheduleManager>().gameObject.transform);
        matchscheduleList.GetComponent<RectTransform>().localScale = Vector3.one;
        Vector3 tempChildPos = matchscheduleList.GetComponent<RectTransform>().anchoredPosition;
        tempChildPos.x = start;
        tempChildPos.y = 0;
        matchscheduleList.transform.GetComponent<ScrollRect>().content.anchoredPosition = tempChildPos;
        Vector3 tempV = matchscheduleList.GetComponent<RectTransform>().localPosition;
        matchscheduleList.gameObject.SetActive(true);
        tempV.z = 0;
        matchscheduleList.GetComponent<RectTransform>().localPosition = tempV;
       matchscheduleList.GetComponent<ScheduleList>().SetData(Matches, allContests[childPos].status);
        
        Schedule_GameObject.GetComponent<ScheduleManager>().SetScheduleData(allContests[childPos]);

        matchscheduleList.transform.GetComponent<ScrollRect>().content.DOAnchorPosX(0, 1, false);

        if (previousSchedule == null)
        {
            previousSchedule = matchscheduleList;
        }
        currentSchedule = matchscheduleList;
    }
    void createSchdules()
    {
        if (previousSchedule != null)
        {
            Destroy(previousSchedule);
            previousSchedule = null;
        }

            previousSchedule = currentSchedule;
    }
	protected override void Awake ()
	{
		base.Awake ();
	}

	protected override void OnDestroy ()
    {
		// topPanel is set only by the delayed setup, so it is still null if the screen closes
		// sooner.
		if (topPanel != null)
			topPanel.SearchTextEnter -= SearchForPlayer;
		tabBarAnimationHandler.tabAction -= SelectTab;
        base.OnDestroy();
    }

	/// <summary>
	/// Runs through the tab bar's tabAction and acts only if that toggle is on. The search bar is
	/// hidden, then shown again only for tab 1, and the marker slides to the tab's x over 0.2 s.
	/// </summary>
	public void SelectTab(int type)
	{
		SetSearchBar (false);
		if (allTabs [type].isOn) {
			switch (type) {
			case 0:
				AnalyticsManager.FirePage ("CONTEST_SCHEDULE");
				AnalyticsManager.FireActivity ("ContestSchedule");
				break;
			case 1:
				AnalyticsManager.FirePage ("CONTEST_MY_TEAM");
				AnalyticsManager.FireActivity ("ContestMyTeam");
				SetSearchBar (true);
				break;
			case 2:
				AnalyticsManager.FirePage("CONTEST_LEADERS");
				AnalyticsManager.FireActivity ("ContestLeaders");
				break;
			case 3:
				AnalyticsManager.FirePage ("CONTEST_HELP");
				AnalyticsManager.FireActivity("ContestTips");
				break;
			}
            
			float posX = allTabs [type].transform.localPosition.x;
			DOTween.Init ();
			tabSelectionTrans.DOAnchorPosX (posX, 0.2f);
		}
	}

    public void backToMainLeaderBoard()
    {
      
    }
	/// <summary>
	/// Switches to tab 1 through both its toggle and the tab bar handler, then logs the add-team
	/// screen.
	/// </summary>
	public void goToTeamCreationView()
	{
		allTabs [1].isOn = true;
		tabBarAnimationHandler.SelectTab (1);
		AnalyticsManager.FireActivity ("ContestAddTeam");

		Dictionary<string,object> parms = new Dictionary<string, object>();
		parms.Add("ScreenName","AddTeam");
		AnalyticsManager.FireAnalyticsEvent("ScreenEvent",parms);
	}

	/// <summary>
	/// Leading spaces are trimmed, and an empty result restores the full selectedPosCards list.
	/// Otherwise, matching is a case-insensitive substring test on upper-cased names: "ro" matches
	/// a name containing "Ro".
	/// </summary>
	void SearchForPlayer(string text)
	{
		text=text.TrimStart();
			if(text==string.Empty || text==null)
			{
			teamController.contestCardsScroll.SetData(teamController.selectedPosCards, false);
			teamController.contestCardsScroll.Refresh();
				return;
			}

		List<Card> searchlist = new List<Card>();
		searchlist = teamController.selectedPosCards.FindAll(x => x.Card_Full_Name.ToUpper().Contains(text.ToUpper()));
			
		teamController.contestCardsScroll.SetData(searchlist, false);
		teamController.contestCardsScroll.Refresh();
	}

	/// <summary>
	/// Shows either the search field or the title, and clears any typed text on every call.
	/// </summary>
	void SetSearchBar(bool value)
	{
		UINavigationController.topPanel.searchInputField.gameObject.SetActive (value);
		UINavigationController.topPanel.titleText.gameObject.SetActive (!value);
		UINavigationController.topPanel.str_SearchString = LocalizationManager.Instance.GetText ("SearchCard");
		UINavigationController.topPanel.searchInputField.text = string.Empty;
	}

}

/// <summary>
/// One strip entry per contest; Scheduleweek is the contest's list index plus one.
/// </summary>
[Serializable]
public class week
{
    public int Scheduleweek;
	public string contest_name;
}

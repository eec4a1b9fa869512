// The game's arena screen switcher: which arena view shows, the way back, the card selection
// timer, the stadium leaderboards and the battle summary.
using System;
using System.Collections.Generic;
using Extensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits beside Arena_Manger, which reaches it through GetComponent. views holds one view per
/// ArenaUiState, indexed by the state's value; the landing view registers itself at 0. SetState
/// shows the state's view alone and remembers the state it left, which back uses for the views that
/// can be reached from more than one place.
/// </summary>
public class ArenaUimanger : MonoBehaviour
{
    public List<GameObject> views;

    [Header("Battle Summary")]
    public GameObject battleSummaryPanel;
    public Text summaryTitleText;
    public Text summaryMessageText;
    public Text summaryRoundsText;
    public Text energyTimeText;
    public Button summaryContinueButton;

    [NonSerialized]
    public ArenaUiState currentState = ArenaUiState.LandingPage;
    [NonSerialized]
    public ArenaUiState _previousstate = ArenaUiState.LandingPage;

    /// <summary>
    /// Counts down the time left to pick cards for a locked stadium; Arena_Manger creates it when
    /// the stadium is locked.
    /// </summary>
    [NonSerialized]
    public Timer cardselectionTime;

    /// <summary>
    /// True from a stadium tap until the stadium's lock or details have answered, so repeated taps
    /// are ignored.
    /// </summary>
    [NonSerialized]
    public bool isarenaloading;

    void Awake()
    {
        if (views == null)
        {
            views = new List<GameObject>();
        }
        if (summaryContinueButton != null)
        {
            summaryContinueButton.onClick.AddListener(CloseBattleSummary);
        }
    }

    /// <summary>
    /// Keeps view as the one shown for the state of value index.
    /// </summary>
    public void setView(int index, GameObject view)
    {
        while (views.Count <= index)
        {
            views.Add(null);
        }
        views[index] = view;
    }

    /// <summary>
    /// Shows the state's view and hides the others. The left button of the top bar goes home from
    /// the landing page and back everywhere else. The tutorial's landing and card selection steps
    /// show with their states.
    /// </summary>
    public void SetState(ArenaUiState state)
    {
        if (state != currentState)
        {
            _previousstate = currentState;
        }
        currentState = state;

        for (int i = 0; i < views.Count; i++)
        {
            if (views[i] != null)
            {
                views[i].SetActive(i == (int)state);
            }
        }

        TopPanel topPanel = UIManager.Instance.UINatigationController.topPanel;
        if (topPanel != null)
        {
            topPanel.SetImage(ButtonSide.Left, state == ArenaUiState.LandingPage ? TopBarImages.Home : TopBarImages.Back);
        }

        Arena_Tuorial tutorial = Arena_Manger.instance.arenatutorial;
        if (state == ArenaUiState.LandingPage)
        {
            tutorial.ShowTutorial(Arena_Tuorial.AreanaTutorialState.LandingPage);
        }
        else if (state == ArenaUiState.CardSelect)
        {
            tutorial.ShowTutorial(Arena_Tuorial.AreanaTutorialState.CardSelect);
        }
    }

    /// <summary>
    /// Sets where back goes from the current state.
    /// </summary>
    public void SetPreviousState(ArenaUiState state)
    {
        _previousstate = state;
    }

    /// <summary>
    /// Opens card selection for the locked stadium, with its countdown running.
    /// </summary>
    public void LoadCardScreen()
    {
        SetState(ArenaUiState.CardSelect);
        if (cardselectionTime != null)
        {
            cardselectionTime.Resumetime();
        }
    }

    /// <summary>
    /// A stadium picked in a zone or in the player's lists. The player's own stadium opens its
    /// details; any other one is locked for the player, which opens card selection.
    /// </summary>
    public void OnselectedArena(int arenaId, bool isOwner, string arenaName)
    {
        if (isarenaloading)
        {
            return;
        }
        isarenaloading = true;

        Arena_Manger manager = Arena_Manger.instance;
        manager.selectedArena = arenaId;
        manager.selectedarenaname = arenaName;
        if (isOwner)
        {
            manager.GetPullBackDetails(arenaId.ToString());
        }
        else
        {
            GameManager.getInstance().startLoadingSpinner(GameObject.Find("TopCanvas").transform);
            manager.LockAreana(arenaId);
        }
    }

    /// <summary>
    /// One row per team, in the server's order: rank, team logo and name, and the stadiums held.
    /// </summary>
    public void LoadLeaderBoard(Transform content, LeaderBoard data)
    {
        content.DestroyAllChild();
        if (data == null || data.data == null)
        {
            return;
        }
        for (int i = 0; i < data.data.Count; i++)
        {
            LeaderBoardItem item = data.data[i];
            GameObject cell = Instantiate(Arena_Manger.instance.leaderBoardCell, content, false);
            cell.transform.Find("RankText").GetComponent<Text>().text = (i + 1).ToString();
            TeamDetailsModel team = GameManager.getInstance().allTeams.Find(x => x.id == item.t_id);
            cell.transform.Find("TeamNameText").GetComponent<Text>().text = team != null ? team.FullTeamName.ToUpper() : string.Empty;
            cell.transform.Find("StadiumCountText").GetComponent<Text>().text = item.a_count.ToString();

            Image logo = cell.transform.Find("TeamLogo").GetComponent<Image>();
            GameManager.getInstance().GetTeamLogo(item.t_id.ToString(), (Sprite sprite) =>
            {
                if (sprite != null && logo != null)
                {
                    logo.sprite = sprite;
                }
            });
        }
    }

    /// <summary>
    /// Forgets the stadium being played for: its selection timer stops and the zone's stadium
    /// list is cleared.
    /// </summary>
    public void RemovePreviousData()
    {
        if (cardselectionTime != null)
        {
            cardselectionTime.DestroyTime();
            cardselectionTime = null;
        }
        isarenaloading = false;
        Arena_Manger.instance.ClearDataTableView();
    }

    /// <summary>
    /// Shows the battle's result: won or lost, the server's message, the rounds won and lost, and
    /// how long the cards played rest before they can battle again (energyExpAt and timestamp in
    /// milliseconds; nothing shows when it is not later than timestamp).
    /// </summary>
    public void BattleSummary(WarDetails details, string msg, long energyExpAt, long timestamp, bool wonBattle)
    {
        battleSummaryPanel.SetActive(true);
        summaryTitleText.text = LocalizationManager.Instance.GetText(wonBattle ? "BattleSummaryYouWon" : "BattleSummaryYouLost").ToUpper();
        summaryMessageText.text = string.IsNullOrEmpty(msg) ? string.Empty : msg.ToUpper();
        summaryRoundsText.text = details.winRounds + " - " + details.lostRounds;

        long restSeconds = (energyExpAt - timestamp) / 1000;
        if (energyExpAt > 0 && restSeconds > 0)
        {
            TimeSpan rest = TimeSpan.FromSeconds(restSeconds);
            energyTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)rest.TotalHours, rest.Minutes, rest.Seconds);
            energyTimeText.gameObject.SetActive(true);
        }
        else
        {
            energyTimeText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Closing the summary returns to the map of regions.
    /// </summary>
    private void CloseBattleSummary()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        battleSummaryPanel.SetActive(false);
        SetState(ArenaUiState.Map);
    }
}

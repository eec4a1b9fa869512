// The game's grid of a contest week's leaderboard: the ranks of the week chosen in the
// leaderboard's week tabs (WeekWiseLeaderBoard).
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;
using UnityEngine;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// A row's root carries its LeaderBoardCell.
    /// </summary>
    public class LeaderBoardWeeklyViewsHolder : CellViewsHolder
    {
        public LeaderBoardCell leaderBoardCell;

        public override void CollectViews()
        {
            base.CollectViews();
            leaderBoardCell = root.GetComponent<LeaderBoardCell>();
            if (leaderBoardCell == null)
                leaderBoardCell = root.GetComponentInChildren<LeaderBoardCell>();
        }
    }

    /// <summary>
    /// Rows of the leaderboard of the contest stored under "contest_id_leaderBoard": the logged-in
    /// user's own row first when the user is ranked, then the first ranks. The logged-in user's
    /// rows are highlighted, and the leaderboard's empty-state panel shows while there is no row.
    /// </summary>
    public class LeaderBoardWeekly : GridAdapter<GridParams, LeaderBoardWeeklyViewsHolder>
    {
        int preFetchedItemsCount = 50;
        List<OtherUser> leaders = new List<OtherUser>();
        // The contest of the latest request; an answer for an earlier week is dropped.
        string requestedContestId;

        public override void Refresh(bool contentPanelEndEdgeStationary, bool keepVelocity = false)
        {
            _CellsCount = leaders.Count;
            base.Refresh(false, keepVelocity);
        }

        /// <summary>
        /// Empties the rows and loads the first 50 ranks of the stored contest's leaderboard.
        /// </summary>
        public void StartPreFetching()
        {
            string contestId = PlayerPrefs.GetString("contest_id_leaderBoard");
            requestedContestId = contestId;
            leaders.Clear();
            Refresh();
            if (string.IsNullOrEmpty(contestId))
            {
                ShowNoLeaderBoard();
                return;
            }

            GameManager gameManager = GameManager.getInstance();
            gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
            gameManager.apiHandler.getLeaderboadContesuserwiseponits(true, 0, preFetchedItemsCount, false, contestId, (bool isSuccess, LeaderBoardData data) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    // A newer week's request is still pending and keeps the spinner.
                    if (requestedContestId != contestId)
                        return;
                    gameManager.stopLoadingSpinner();
                    if (this == null)
                        return;
                    if (isSuccess && data != null && data.other_users != null)
                    {
                        leaders = new List<OtherUser>(data.other_users);
                        if (data.current_user != null && data.current_user.rank > 0)
                            leaders.Insert(0, data.current_user);
                    }
                    Refresh();
                    ShowNoLeaderBoard();
                });
            });
        }

        protected override void UpdateCellViewsHolder(LeaderBoardWeeklyViewsHolder viewsHolder)
        {
            OtherUser model = leaders[viewsHolder.ItemIndex];
            UserDetailsResponseModel user = GameManager.getInstance().dataHandler.GetLatestUserDetails();
            bool isLoggedInUser = user != null && user.user_id == model.user_id;
            viewsHolder.leaderBoardCell.SetData(model, isLoggedInUser);
        }

        void ShowNoLeaderBoard()
        {
            WeekWiseLeaderBoard weekWiseLeaderBoard = GetComponentInParent<WeekWiseLeaderBoard>();
            if (weekWiseLeaderBoard != null && weekWiseLeaderBoard.noLeaderBoard != null)
                weekWiseLeaderBoard.noLeaderBoard.SetActive(leaders.Count == 0);
        }
    }
}

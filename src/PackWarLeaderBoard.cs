// The game's Pack Wars leaderboard, on the battle screen's leaderboard tab: the players by rank
// (leaderBoardBP) or by win percentage (winperLeaderBoard), each a LeaderBoardCell row.
using UnityEngine;

/// <summary>
/// The tab opens on the board by rank; its two buttons show it by rank (ShowRanks) or by win
/// percentage (ShowWinPercentages). The player's own row comes first, highlighted: GameManager.userL (rank) or
/// userLWin (win percentage), which the battle screen fills from the player's battle record. The
/// server's rows follow, the player's own one highlighted too.
/// </summary>
public class PackWarLeaderBoard : MonoBehaviour
{
    public LeaderBoardCell cellPrefab;
    public Transform content;

    /// <summary>How many rows the board asks for.</summary>
    const int rowCount = 50;

    void OnEnable()
    {
        ShowRanks();
    }

    public void ShowRanks()
    {
        GameManager.getInstance().apiHandler.leaderBoardBP(true, 0, rowCount, (isSuccess, data) => Show(isSuccess, data, false));
    }

    public void ShowWinPercentages()
    {
        GameManager.getInstance().apiHandler.winperLeaderBoard(true, 0, rowCount, (isSuccess, data) => Show(isSuccess, data, true));
    }

    void Show(bool isSuccess, LeaderBoardBP data, bool percent)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            if (this == null || !isSuccess)
            {
                return;
            }
            foreach (Transform row in content)
            {
                Destroy(row.gameObject);
            }
            cellPrefab.gameObject.SetActive(false);
            GameManager gameManager = GameManager.getInstance();
            string userId = gameManager.dataHandler.GetLatestUserDetails().user_id;
            BPLeader own = percent ? gameManager.userLWin : gameManager.userL;
            own.user_id = userId;
            AddRow(own, true, percent);
            foreach (BPLeader leader in data.data)
            {
                AddRow(leader, leader.user_id == userId, percent);
            }
        });
    }

    void AddRow(BPLeader leader, bool isPlayer, bool percent)
    {
        LeaderBoardCell row = Instantiate(cellPrefab, content, false);
        row.gameObject.SetActive(true);
        row.SetDataForBPLeaderBoard(leader, isPlayer, percent);
    }
}

// The game's home trade alerts panel: the latest alerts of the player's trades, shown on the home
// screen.
using System.Collections;
using System.Collections.Generic;
using Extensions;
using UnityEngine;

/// <summary>
/// Lists the first few trade alerts (the same list as the trade screen's alerts tab) with the trade
/// cell of the trade screen. A tapped alert opens the trade screen on that trade's details.
/// noTradesObject shows while there is no alert.
/// </summary>
public class HomeTradeViewController : MonoBehaviour, ISelectCell
{
    public TradeCell tradeCellPrefab;
    public Transform content;
    public GameObject noTradesObject;
    public int maxAlerts = 3;

    private List<TradeResponse> trades = new List<TradeResponse>();
    private List<TableViewCell> cells = new List<TableViewCell>();
    private FilterBody tradeBody = new FilterBody();

    /// <summary>
    /// Asks for the alerts of the player's trades, filtered for the player's level.
    /// </summary>
    public void LoadTradeAlerts(UserDetailsResponseModel userDetails)
    {
        tradeBody.attributes.level = userDetails.score.level;
        tradeBody.attributes.filter_card_type = TradeCell.ETradeSubTabType.All;
        GameManager.getInstance().apiHandler.GetTradesList(TradeCell.ETradeCellType.Alerts, 0, maxAlerts, string.Empty, tradeBody, TradeCell.ETradeSubTabType.All, true, (isSuccess, tradesList, subTabType, timestamp) =>
        {
            // The home view may be gone by the time the reply arrives.
            if (this == null)
            {
                return;
            }
            content.DestroyAllChild();
            cells.Clear();
            trades = tradesList != null ? tradesList : new List<TradeResponse>();
            noTradesObject.SetActive(trades.Count == 0);

            int count = Mathf.Min(trades.Count, maxAlerts);
            for (int i = 0; i < count; i++)
            {
                // The cell counts the time left from the moment the alert is shown.
                if (trades[i].timestamp == 0)
                {
                    trades[i].timestamp = GameManager.getInstance().apiHandler.currentTimestamp;
                }
                TradeCell cell = Instantiate(tradeCellPrefab, content, false);
                cell.gameObject.SetActive(true);
                cells.Add(cell);
                cell.Load(trades[i], i, this, TradeCell.ETradeCellType.Alerts);
            }
        });
    }

    public bool CanSelectCell(TableViewCell selectedCell)
    {
        return true;
    }

    /// <summary>
    /// Opens the trade screen's my-trades tab on the tapped trade, as the trade notifications do.
    /// </summary>
    public void OnSelectCell(TableViewCell selectedCell, bool isCellSelected)
    {
        int index = cells.IndexOf(selectedCell);
        if (index < 0 || index >= trades.Count)
        {
            return;
        }
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        Hashtable data = new Hashtable();
        data.Add("loadTab", 3);
        data.Add("Data", trades[index]);
        GameManager.getInstance().sceneController.SwitchScene(SceneType.TradeScene, data);
    }

    public Hashtable OnGetControllerData()
    {
        return null;
    }
}

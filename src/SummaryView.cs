// The game's SummaryView, written from its callers CaseBreakerView, CaseBreakerCell and SpecialCardCell: the
// summary of a completed case break, one row per participant with the insert cards they got.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The summary panel of a completed event. Its opener sets event_id, the two event images and the box
/// colour right after creating it; Start then shows the event and fetches the summary. The signed-in
/// user's row comes first, then the other participants'. Each row is an OwnedCard, the user's summary, and
/// holds a SpecialCardView with that user's insert cards.
/// </summary>
public class SummaryView : MonoBehaviour
{
    [SerializeField]
    private TableView tableView;
    public Image eventImage1;
    public Image eventImage2;
    public Image boxImage;
    public GameObject nodata;

    public string event_id;
    public string _imageUrl1;
    public string _imageUrl2;
    public Color boxColor;

    private List<UserSummary> users = new List<UserSummary>();
    private bool hasCurrentUser;
    private int compensationCoins;

    private void OnEnable()
    {
        // The table calls back into this view only while it is enabled.
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;
    }

    private void OnDisable()
    {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
    }

    private void Start()
    {
        boxImage.color = boxColor;
        ShowImage(_imageUrl1, eventImage1);
        ShowImage(_imageUrl2, eventImage2);

        GameManager gameManager = GameManager.getInstance();
        gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        gameManager.apiHandler.GetSummaryResponse(true, event_id, (success, model) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                // The panel may have been closed while the request was pending.
                if (this != null && success && model.data != null)
                {
                    users = new List<UserSummary>();
                    hasCurrentUser = model.data.current_user != null;
                    compensationCoins = model.data.compensation != null ? (int)model.data.compensation.coins : 0;
                    if (hasCurrentUser)
                    {
                        users.Add(model.data.current_user);
                    }
                    if (model.data.other_users != null && model.data.other_users.content != null)
                    {
                        users.AddRange(model.data.other_users.content);
                    }
                    Reload();
                }
                GameManager.getInstance().stopLoadingSpinner();
            });
        });
    }

    public void Reload()
    {
        tableView.Reload();
    }

    private void ShowImage(string url, Image image)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        GameManager.getInstance().DownloadFile(url, Application.temporaryCachePath, Path.GetFileName(url), QueuePriority.High, null, (Sprite sprite) =>
        {
            if (image != null && sprite != null)
            {
                image.sprite = sprite;
            }
        });
    }

    #region TableView methods

    private int CellCountForTableView(TableView sender)
    {
        if (nodata != null)
        {
            nodata.SetActive(users.Count == 0);
        }
        return users.Count;
    }

    /// <summary>
    /// A row shows the user's insert cards in its SpecialCardView, and the rest of their summary in its
    /// OwnedCard.
    /// </summary>
    private void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        UserSummary user = users[index];
        SpecialCardView cardsView = cell.GetComponentInChildren<SpecialCardView>(true);
        cardsView.IsCurrentUser = hasCurrentUser && index == 0;
        cardsView.insertCard = user.insert_cards != null ? user.insert_cards : new List<Card>();
        cardsView.Reload();

        // The row's OwnedCard shows the rest of the user's summary (teams, picture, base cards and, to the user
        // themselves, the coins they got as the guaranteed reward) when it starts.
        OwnedCard owned = cell.GetComponent<OwnedCard>();
        owned.summary = user;
        owned.isUser = cardsView.IsCurrentUser;
        owned.coins = compensationCoins;
    }

    #endregion
}

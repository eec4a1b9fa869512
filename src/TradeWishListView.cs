/*
 * Lists the user's wishlist cards in a TableView. Start shows a loading spinner and requests up to
 * "100" wishlist cards. On the main thread it then stops the spinner. If the view still exists and
 * the request succeeded, it stores the returned list, sets wishIt on every card and reloads the
 * table. The table callbacks are attached only while the view is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class TradeWishListView : BaseView
{
    public TableView tableView;
    public RectTransform content;
    public GameObject noDataText;
    public SceneHandler handler;
    private List<Card> wishListCards;

    protected override void Start()
    {
        base.Start();
        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        GameManager.getInstance().apiHandler.GetAllWishlistCard(true, string.Empty, "100", (isSuccess, wishListCards) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                GameManager.getInstance().stopLoadingSpinner();
                // Unity's overloaded equality makes this false once the view is destroyed, so a
                // response that arrives after the view closes does nothing except stop the
                // spinner.
                if (this != null)
                {
                    if (isSuccess == true)
                    {
                        if (this.wishListCards == null)
                        {
                            this.wishListCards = new List<Card>();
                        }

                        // The list object returned by the API is stored, so the wishIt flags are
                        // set on the same cards the table shows.
                        this.wishListCards = wishListCards;
                        for (int i = 0; i < wishListCards.Count; i++)
                        {
                            wishListCards[i].wishIt = true;
                        }

                        tableView.Reload();
                    }
                }
            });
        });
    }


    private void OnEnable()
    {
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;
    }
    private void OnDisable()
    {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
    }
    private int CellCountForTableView(TableView sender)
    {
        // Showing or hiding the no-data text is a side effect of the table asking for its row
        // count.
        if (wishListCards.Count == 0)
        {
            noDataText.SetActive(true);
        }
        else
        {
            noDataText.SetActive(false);
        }
        return wishListCards.Count;
    }

    private void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        // Each cell gets its card, its row index and the table. The two false flags and the null
        // are passed as fixed values for every row.
        cell.GetComponent<SmallCardCell>().Load(wishListCards[index], index, false, false, tableView, null);
    }
}

// The game's TradeCardsTableView, written from its callers TradeCreateViewController and OpenTradeCentralAnimationHandler: one side's card table of the trade-creation screen and the cards picked on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The bottom card table of one side of the trade-creation screen. Its cells select cards through
/// their trade buttons: SelectedCards holds every card picked on this side, and TemporaryCards the
/// picks that the screen's central button has not confirmed yet. A picked card is marked as the
/// cells mark it, lock_status with lock_undr "trade". Cards are told apart by c_id, or by cmId for
/// catalog cards, which have no c_id.
/// </summary>
public class TradeCardsTableView : MonoBehaviour, ISelectCell
{
    public TableView tableView;
    public GameObject noDataObject;

    [NonSerialized]
    public TradeCreateViewController controller;

    public List<Card> SelectedCards { get; private set; } = new List<Card>();
    public List<Card> TemporaryCards { get; private set; } = new List<Card>();

    /// <summary>
    /// The cards shown; null while they load.
    /// </summary>
    List<Card> cards;
    bool isReadOnly;

    void OnEnable()
    {
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;
        if (cards != null)
            tableView.Reload();
    }

    void OnDisable()
    {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
    }

    /// <summary>
    /// Starts the side again with the given picks, all confirmed, and no cards shown until SetCards.
    /// The list is kept by reference, so the caller's list follows the picks. A read-only side only
    /// shows its cards.
    /// </summary>
    public void Reset(List<Card> selectedCards, bool readOnly)
    {
        SelectedCards = selectedCards != null ? selectedCards : new List<Card>();
        TemporaryCards = new List<Card>();
        isReadOnly = readOnly;
        cards = null;
        noDataObject.SetActive(false);
        tableView.Reload();
    }

    /// <summary>
    /// Shows the cards. A pick that came in from outside (a card of the album, a trade being edited)
    /// is swapped for the shown card, or the copy among its duplicates, with the same id, which
    /// is then marked as picked.
    /// </summary>
    public void SetCards(List<Card> cardList)
    {
        cards = cardList != null ? cardList : new List<Card>();
        for (int i = 0; i < SelectedCards.Count; i++)
        {
            Card shown = FindShownCard(SelectedCards[i]);
            if (shown != null)
            {
                if (!isReadOnly)
                {
                    shown.lock_status = true;
                    shown.lock_undr = "trade";
                }
                SelectedCards[i] = shown;
            }
        }
        noDataObject.SetActive(cards.Count == 0);
        tableView.Reload();
    }

    /// <summary>
    /// The central button confirms the picks made since the last confirmation.
    /// </summary>
    public void ConfirmSelection()
    {
        TemporaryCards.Clear();
    }

    /// <summary>
    /// The cell of the first shown card, or null when none is shown.
    /// </summary>
    public GameObject FirstCell()
    {
        Transform content = tableView.ScrollViewRect.content;
        return content.childCount > 0 ? content.GetChild(0).gameObject : null;
    }

    int CellCountForTableView(TableView sender)
    {
        return cards != null ? cards.Count : 0;
    }

    void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        // The trade load shows the card's trade button and its picked mark.
        cell.GetComponent<SmallCardCell>().Load(cards[index], index, true, false, true, this);
    }

    #region ISelectCell

    public bool CanSelectCell(TableViewCell selectedCell)
    {
        Card card = CardOf(selectedCell);
        return !isReadOnly && card != null && controller.CanSelectCard(this, card);
    }

    /// <summary>
    /// The cells report the card's lock state before the tap: false is a pick, which the cell then
    /// marks itself; true is a release, which is undone here. A card locked by something other than
    /// this screen (another trade, a contest) stays as it is.
    /// </summary>
    public void OnSelectCell(TableViewCell selectedCell, bool isCellSelected)
    {
        Card card = CardOf(selectedCell);
        if (card == null || isReadOnly)
            return;

        if (!isCellSelected)
        {
            if (IndexOf(SelectedCards, card) < 0)
            {
                SelectedCards.Add(card);
                TemporaryCards.Add(card);
            }
        }
        else
        {
            int index = IndexOf(SelectedCards, card);
            if (index < 0)
                return;
            SelectedCards.RemoveAt(index);
            index = IndexOf(TemporaryCards, card);
            if (index >= 0)
                TemporaryCards.RemoveAt(index);

            // Both cells clear the lock and redraw themselves through ToggleButton.
            if (selectedCell is SmallCardCell)
                ((SmallCardCell)selectedCell).ToggleButton();
            else if (selectedCell is ConsolidatedCardCell)
                ((ConsolidatedCardCell)selectedCell).ToggleButton();
        }
        controller.OnSelectionChanged(this);
    }

    public Hashtable OnGetControllerData()
    {
        return controller.OnGetControllerData();
    }

    #endregion

    static Card CardOf(TableViewCell cell)
    {
        if (cell is SmallCardCell)
            return ((SmallCardCell)cell).item;
        if (cell is ConsolidatedCardCell)
            return ((ConsolidatedCardCell)cell).item;
        return null;
    }

    static string Key(Card card)
    {
        return !string.IsNullOrEmpty(card.c_id) ? card.c_id : card.cmId;
    }

    static int IndexOf(List<Card> list, Card card)
    {
        string key = Key(card);
        return list.FindIndex(obj => obj == card || Key(obj) == key);
    }

    Card FindShownCard(Card card)
    {
        string key = Key(card);
        for (int i = 0; i < cards.Count; i++)
        {
            if (Key(cards[i]) == key)
                return cards[i];
            if (cards[i].sameCards == null)
                continue;
            SameCardInfo copy = cards[i].sameCards.FirstOrDefault(obj => Key(obj) == key);
            if (copy != null)
                return copy;
        }
        return null;
    }
}

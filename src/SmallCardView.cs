// The game's SmallCardView, written from its caller CardViewPanel: one tab of the collection screen, a table of small cards (all of a collection's cards, or the ones the user needs).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A table of small cards. With sorting, the common filter panel sits below it; an applied filter
/// keeps the cards of the chosen positions and orders them by the chosen sort.
/// </summary>
public class SmallCardView : MonoBehaviour
{
    public TableView tableView;
    public GameObject noDataObject;

    /// <summary>
    /// The cards shown, after any filter.
    /// </summary>
    public List<Card> items;

    /// <summary>
    /// The cards given, before any filter.
    /// </summary>
    protected List<Card> allItems;
    protected SceneHandler sceneHandler;
    protected CommonFilterAndSort filterHandler;
    bool showCardBackOnly;

    void OnEnable()
    {
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;
        if (items != null)
            tableView.Reload();
    }

    void OnDisable()
    {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
    }

    /// <summary>
    /// The filter panel is made under this view's parent, so it goes with this view.
    /// </summary>
    void OnDestroy()
    {
        if (filterHandler != null)
        {
            filterHandler.filterApply -= OnApplyFilter;
            Destroy(filterHandler.gameObject);
            filterHandler = null;
        }
    }

    /// <summary>
    /// showCardBackOnly opens the big card of an unowned card on its back. positionY is where the
    /// filter panel rests while closed.
    /// </summary>
    public void SetData(List<Card> cardList, bool canShowSort, bool showCardBackOnly, float positionY, SceneHandler sceneHandler)
    {
        this.showCardBackOnly = showCardBackOnly;
        SetCards(cardList, canShowSort, positionY, sceneHandler);
    }

    protected void SetCards(List<Card> cardList, bool canShowSort, float positionY, SceneHandler sceneHandler)
    {
        this.sceneHandler = sceneHandler;
        allItems = cardList != null ? cardList : new List<Card>();
        ShowItems(allItems);
        // One filter panel per view, however often the data is set.
        if (canShowSort && filterHandler == null)
        {
            GameObject filter = Instantiate(Resources.Load("Prefabs/Filters/CommonFiltersPanel"), transform.parent, false) as GameObject;
            filter.transform.localPosition = new Vector3(0, positionY, 0);
            filterHandler = filter.GetComponent<CommonFilterAndSort>();
            filterHandler.filterApply += OnApplyFilter;
            filterHandler.SetType(FilterType.Collection, positionY, true);
        }
    }

    protected void ShowItems(List<Card> cards)
    {
        items = cards;
        noDataObject.SetActive(items.Count == 0);
        tableView.Reload();
    }

    /// <summary>
    /// No chosen position keeps every card. sortBy follows the panel's sort list (1 new, 2 power
    /// ranking, 3 multiplier, 4 inserts); sortOrder 2 is ascending and any other value descending.
    /// </summary>
    protected virtual void OnApplyFilter(FilterBody body)
    {
        FilterAttributes filter = body.attributes;
        List<Card> cards = allItems.FindAll(card => filter.positions == null || filter.positions.Count == 0 || filter.positions.Contains(card.PlayerPosition));
        System.Comparison<Card> compare = null;
        switch (filter.sortBy)
        {
            case 1:
                compare = (a, b) => string.CompareOrdinal(a.cDt, b.cDt);
                break;
            case 2:
                compare = (a, b) => a.powRank.CompareTo(b.powRank);
                break;
            case 3:
                compare = (a, b) => a.mulplr.CompareTo(b.mulplr);
                break;
            case 4:
                compare = (a, b) => a.typ.CompareTo(b.typ);
                break;
        }
        if (compare != null)
        {
            cards.Sort(compare);
            if (filter.sortOrder != 2)
                cards.Reverse();
        }
        ShowItems(cards);
    }

    int CellCountForTableView(TableView sender)
    {
        return items != null ? items.Count : 0;
    }

    void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        cell.GetComponent<SmallCardCell>().Load(items[index], index, true, showCardBackOnly, tableView, null);
    }
}

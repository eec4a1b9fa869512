// The game's GridCollectionGroup, written from its callers: the album's grid of the groups of one collection.
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// The grid of a CollectionGroupView: one CollectionGroupCell per group of the view's list, or of its
    /// search results while isSearch is set.
    /// </summary>
    public class GridCollectionGroup : CountedViewListGrid<CollectionGroupView, CollectionGroup>
    {
        protected override List<CollectionGroup> Items
        {
            get { return isSearch ? View.searchedItems : View.items; }
        }

        /// <summary>
        /// The cell loads its group's progress; the grid writes the name.
        /// </summary>
        protected override void FillCell(CellViewsHolder viewsHolder, CollectionGroup model)
        {
            CollectionGroupCell cell = viewsHolder.views.GetComponent<CollectionGroupCell>();
            cell.Load(model, viewsHolder.ItemIndex, View._sceneHandler);
            cell.collectionNameText.text = model.nm.ToUpper();
        }
    }
}

// The game's GridSubCollection_Mystatus, written from its callers: the My Status grid of one collection's groups and their progress.
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// The grid of a SubCollectionGroupView: one SubCollectionDetails per group of the view's list,
    /// or of its search results while isSearch is set.
    /// </summary>
    public class GridSubCollection_Mystatus : CountedViewListGrid<SubCollectionGroupView, CollectionGroup>
    {
        protected override List<CollectionGroup> Items
        {
            get { return isSearch ? View.searchedItems : View.items; }
        }

        /// <summary>
        /// The cell shows the group's name and the share of its cards the user owns.
        /// </summary>
        protected override void FillCell(CellViewsHolder viewsHolder, CollectionGroup model)
        {
            viewsHolder.views.GetComponent<SubCollectionDetails>().SetSubCollectionCellData(model);
        }
    }
}

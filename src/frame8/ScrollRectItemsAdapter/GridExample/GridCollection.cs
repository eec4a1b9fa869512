// The game's GridCollection, written from its callers: the album's grid of collections, shortcuts first.
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// The grid of a CollectionView: one CollectionCell per collection of the view's list, or of its
    /// search results while isSearch is set.
    /// </summary>
    public class GridCollection : CountedViewListGrid<CollectionView, Collection>
    {
        protected override List<Collection> Items
        {
            get { return isSearch ? View.searchedItems : View.items; }
        }

        /// <summary>
        /// The cell loads its collection (and the icon of a shortcut); the grid writes the name.
        /// </summary>
        protected override void FillCell(CellViewsHolder viewsHolder, Collection model)
        {
            CollectionCell cell = viewsHolder.views.GetComponent<CollectionCell>();
            cell.Load(model, viewsHolder.ItemIndex, View._sceneHandler);
            cell.collectionNameText.text = model.nm.ToUpper();
        }
    }
}

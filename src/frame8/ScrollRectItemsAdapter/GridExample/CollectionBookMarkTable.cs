// The game's CollectionBookMarkTable, written from its callers: the album's grid of cards (all cards, bookmarks or wishlist).
using System;
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.MultiplePrefabsExample;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// The grid of a BookmarkView: one SmallCardCell per card of the view's grouped list, or of its
    /// search results while isSearch is set.
    /// </summary>
    public class CollectionBookMarkTable : GridAdapter<GridParams, CellViewsHolder>
    {
        /// <summary>The view that owns the grid; it sets itself here when it wakes.</summary>
        [NonSerialized]
        public BookmarkView bookmarkView;

        /// <summary>True while the cells show the view's search results rather than its whole list.</summary>
        public bool isSearch;

        /// <summary>
        /// The number of cells, as the single entry the view puts in on each change of its list.
        /// </summary>
        public List<int> Data { get; private set; } = new List<int>();

        /// <summary>
        /// The view gets its list in SetData and sets Data only on later changes (search, paging,
        /// bookmarks), so until Data has its entry the grid takes the list's count as soon as it
        /// holds any.
        /// </summary>
        void Update()
        {
            if (Data.Count > 0 || isSearch || bookmarkView == null)
                return;
            List<Card> items = Items;
            if (items != null && items.Count > 0)
            {
                Data.Add(items.Count);
                Refresh();
            }
        }

        /// <summary>
        /// Rebuilds the cells for the count in Data, within the list shown.
        /// </summary>
        public override void Refresh(bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            List<Card> items = bookmarkView != null ? Items : null;
            int count = Data.Count > 0 ? Data[0] : 0;
            _CellsCount = items != null ? Math.Min(count, items.Count) : 0;
            base.Refresh(contentPanelEndEdgeStationary, keepVelocity);
        }

        /// <summary>
        /// The cell loads its card on the side the view shows now (a swipe flips every card), with no
        /// table view and no controller: a tap opens the card itself. The grid loads the card's
        /// thumbnail into the cell's front picture.
        /// </summary>
        protected override void UpdateCellViewsHolder(CellViewsHolder viewsHolder)
        {
            Card model = Items[viewsHolder.ItemIndex];
            SmallCardCell cell = viewsHolder.views.GetComponent<SmallCardCell>();
            cell.LoadNew(model, viewsHolder.ItemIndex, bookmarkView.isFront, false, null);
            cell.imageUrl = model.thmb_img;
            RemoteImageBehaviour frontImage = cell.playerFrontIcon.GetComponent<RemoteImageBehaviour>();
            if (frontImage != null && !string.IsNullOrEmpty(model.thmb_img))
                frontImage.Load(model.thmb_img, true);
        }

        List<Card> Items
        {
            get { return isSearch ? bookmarkView.searchedItems : bookmarkView.items; }
        }
    }
}

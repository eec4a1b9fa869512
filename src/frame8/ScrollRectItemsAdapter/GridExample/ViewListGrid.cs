// The common part of the game's grids that show a list held by the view they belong to (GridCollection,
// GridStoreBrand and the like), written from their callers.
using System;
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;
using UnityEngine;
using UnityEngine.UI;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// A grid with one cell per item of a list that its view holds: Refresh rebuilds the cells for the
    /// list as it is now, and the subclass fills each cell from its item.
    /// </summary>
    public abstract class ViewListGrid<TView, TItem> : GridAdapter<GridParams, CellViewsHolder> where TView : Component
    {
        TView view;

        /// <summary>The view that owns the grid: the first one on the grid's object or above it.</summary>
        protected virtual TView View
        {
            get
            {
                if (view == null)
                    view = GetComponentInParent<TView>();
                return view;
            }
        }

        /// <summary>The list the cells show; read only while the grid has its view.</summary>
        protected abstract List<TItem> Items { get; }

        /// <summary>The number of cells for the list shown (null while the view has none): all its items.</summary>
        protected virtual int CellsCount(List<TItem> items)
        {
            return items != null ? items.Count : 0;
        }

        /// <summary>
        /// Rebuilds the cells for the list shown now; none while the grid has no view.
        /// </summary>
        public override void Refresh(bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            _CellsCount = CellsCount(View != null ? Items : null);
            base.Refresh(contentPanelEndEdgeStationary, keepVelocity);
        }

        protected sealed override void UpdateCellViewsHolder(CellViewsHolder viewsHolder)
        {
            FillCell(viewsHolder, Items[viewsHolder.ItemIndex]);
        }

        /// <summary>Fills the cell at viewsHolder.ItemIndex from its item.</summary>
        protected abstract void FillCell(CellViewsHolder viewsHolder, TItem model);
    }

    /// <summary>
    /// A ViewListGrid whose view sets the number of cells itself: it puts the count as the single entry
    /// of Data on each change of its list, and may show its search results instead of its whole list.
    /// </summary>
    public abstract class CountedViewListGrid<TView, TItem> : ViewListGrid<TView, TItem> where TView : Component
    {
        /// <summary>True while the cells show the view's search results rather than its whole list.</summary>
        public bool isSearch;

        /// <summary>
        /// The number of cells, as the single entry the view puts in on each change of its list.
        /// </summary>
        public List<int> Data { get; private set; } = new List<int>();

        /// <summary>
        /// The view fills its list when the items arrive and sets Data only on later changes, so until
        /// Data has its entry the grid takes the list's count as soon as it holds any.
        /// </summary>
        void Update()
        {
            if (Data.Count > 0 || isSearch || View == null)
                return;
            List<TItem> items = Items;
            if (items != null && items.Count > 0)
            {
                Data.Add(items.Count);
                Refresh();
            }
        }

        /// <summary>The count in Data, within the list shown.</summary>
        protected override int CellsCount(List<TItem> items)
        {
            int count = Data.Count > 0 ? Data[0] : 0;
            return items != null ? Math.Min(count, items.Count) : 0;
        }
    }

    /// <summary>The paging of the game's grids that load their list a page at a time.</summary>
    public static class GridPaging
    {
        /// <summary>
        /// Asks for the next page once each time the scroll view's list reaches its bottom edge.
        /// </summary>
        public static void AtBottomEdge(ScrollRect scrollRect, Action nextPage)
        {
            bool atBottom = false;
            scrollRect.onValueChanged.AddListener(position =>
            {
                bool bottom = position.y <= 0f;
                if (bottom && !atBottom)
                    nextPage();
                atBottom = bottom;
            });
        }
    }
}

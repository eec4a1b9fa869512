// The game's GridCollectionGroup, written from its callers: the album's grid of the groups of one collection.
using System;
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// The grid of a CollectionGroupView: one CollectionGroupCell per group of the view's list, or of its
    /// search results while isSearch is set.
    /// </summary>
    public class GridCollectionGroup : GridAdapter<GridParams, CellViewsHolder>
    {
        /// <summary>True while the cells show the view's search results rather than its whole list.</summary>
        public bool isSearch;

        /// <summary>
        /// The number of cells, as the single entry the view puts in on each change of its list.
        /// </summary>
        public List<int> Data { get; private set; } = new List<int>();

        CollectionGroupView groupView;

        /// <summary>
        /// The view gets its list when the groups arrive and sets Data only on later changes,
        /// so until Data has its entry the grid takes the list's count as soon as it holds any.
        /// </summary>
        void Update()
        {
            if (Data.Count > 0 || isSearch)
                return;
            List<CollectionGroup> items = Items;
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
            List<CollectionGroup> items = Items;
            int count = Data.Count > 0 ? Data[0] : 0;
            _CellsCount = items != null ? Math.Min(count, items.Count) : 0;
            base.Refresh(contentPanelEndEdgeStationary, keepVelocity);
        }

        /// <summary>
        /// The cell loads its group's progress; the grid writes the name.
        /// </summary>
        protected override void UpdateCellViewsHolder(CellViewsHolder viewsHolder)
        {
            CollectionGroup model = Items[viewsHolder.ItemIndex];
            CollectionGroupCell cell = viewsHolder.views.GetComponent<CollectionGroupCell>();
            cell.Load(model, viewsHolder.ItemIndex, View._sceneHandler);
            cell.collectionNameText.text = model.nm.ToUpper();
        }

        List<CollectionGroup> Items
        {
            get { return isSearch ? View.searchedItems : View.items; }
        }

        CollectionGroupView View
        {
            get
            {
                if (groupView == null)
                    groupView = GetComponentInParent<CollectionGroupView>();
                return groupView;
            }
        }
    }
}

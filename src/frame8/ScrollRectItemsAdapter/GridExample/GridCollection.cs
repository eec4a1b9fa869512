// The game's GridCollection, written from its callers: the album's grid of collections, shortcuts first.
using System;
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// The grid of a CollectionView: one CollectionCell per collection of the view's list, or of its
    /// search results while isSearch is set.
    /// </summary>
    public class GridCollection : GridAdapter<GridParams, CellViewsHolder>
    {
        /// <summary>True while the cells show the view's search results rather than its whole list.</summary>
        public bool isSearch;

        /// <summary>
        /// The number of cells, as the single entry the view puts in on each change of its list.
        /// </summary>
        public List<int> Data { get; private set; } = new List<int>();

        CollectionView collectionView;

        /// <summary>
        /// The view fills its list when the collections arrive and sets Data only on later changes,
        /// so until Data has its entry the grid takes the list's count as soon as it holds any.
        /// </summary>
        void Update()
        {
            if (Data.Count > 0 || isSearch)
                return;
            List<Collection> items = Items;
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
            List<Collection> items = Items;
            int count = Data.Count > 0 ? Data[0] : 0;
            _CellsCount = items != null ? Math.Min(count, items.Count) : 0;
            base.Refresh(contentPanelEndEdgeStationary, keepVelocity);
        }

        /// <summary>
        /// The cell loads its collection (and the icon of a shortcut); the grid writes the name.
        /// </summary>
        protected override void UpdateCellViewsHolder(CellViewsHolder viewsHolder)
        {
            Collection model = Items[viewsHolder.ItemIndex];
            CollectionCell cell = viewsHolder.views.GetComponent<CollectionCell>();
            cell.Load(model, viewsHolder.ItemIndex, View._sceneHandler);
            cell.collectionNameText.text = model.nm.ToUpper();
        }

        List<Collection> Items
        {
            get { return isSearch ? View.searchedItems : View.items; }
        }

        CollectionView View
        {
            get
            {
                if (collectionView == null)
                    collectionView = GetComponentInParent<CollectionView>();
                return collectionView;
            }
        }
    }
}

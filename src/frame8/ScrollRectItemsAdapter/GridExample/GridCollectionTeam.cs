// The game's GridCollectionTeam, written from its callers: the album's grid of the teams of one collection group.
using System;
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// The grid of a CollectionTeamView: one CollectionTeamCell per team of the view's list, or of its
    /// search results while isSearch is set.
    /// </summary>
    public class GridCollectionTeam : GridAdapter<GridParams, CellViewsHolder>
    {
        /// <summary>True while the cells show the view's search results rather than its whole list.</summary>
        public bool isSearch;

        /// <summary>
        /// The number of cells, as the single entry the view puts in on each change of its list.
        /// </summary>
        public List<int> Data { get; private set; } = new List<int>();

        CollectionTeamView teamView;

        /// <summary>
        /// The view gets its list when the teams arrive and sets Data only on later changes,
        /// so until Data has its entry the grid takes the list's count as soon as it holds any.
        /// </summary>
        void Update()
        {
            if (Data.Count > 0 || isSearch)
                return;
            List<CollectionTeam> items = Items;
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
            List<CollectionTeam> items = Items;
            int count = Data.Count > 0 ? Data[0] : 0;
            _CellsCount = items != null ? Math.Min(count, items.Count) : 0;
            base.Refresh(contentPanelEndEdgeStationary, keepVelocity);
        }

        /// <summary>
        /// The cell loads its team's progress and icon; the grid writes the team's name.
        /// </summary>
        protected override void UpdateCellViewsHolder(CellViewsHolder viewsHolder)
        {
            CollectionTeam model = Items[viewsHolder.ItemIndex];
            CollectionTeamCell cell = viewsHolder.views.GetComponent<CollectionTeamCell>();
            cell.Load(model, viewsHolder.ItemIndex, View._sceneHandler);
            cell.collectionNameText.text = model.tmNm.ToUpper();
        }

        List<CollectionTeam> Items
        {
            get { return isSearch ? View.searchedItems : View.items; }
        }

        CollectionTeamView View
        {
            get
            {
                if (teamView == null)
                    teamView = GetComponentInParent<CollectionTeamView>();
                return teamView;
            }
        }
    }
}

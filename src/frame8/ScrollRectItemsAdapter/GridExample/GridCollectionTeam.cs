// The game's GridCollectionTeam, written from its callers: the album's grid of the teams of one collection group.
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// The grid of a CollectionTeamView: one CollectionTeamCell per team of the view's list, or of its
    /// search results while isSearch is set.
    /// </summary>
    public class GridCollectionTeam : CountedViewListGrid<CollectionTeamView, CollectionTeam>
    {
        protected override List<CollectionTeam> Items
        {
            get { return isSearch ? View.searchedItems : View.items; }
        }

        /// <summary>
        /// The cell loads its team's progress and icon; the grid writes the team's name.
        /// </summary>
        protected override void FillCell(CellViewsHolder viewsHolder, CollectionTeam model)
        {
            CollectionTeamCell cell = viewsHolder.views.GetComponent<CollectionTeamCell>();
            cell.Load(model, viewsHolder.ItemIndex, View._sceneHandler);
            cell.collectionNameText.text = model.tmNm.ToUpper();
        }
    }
}

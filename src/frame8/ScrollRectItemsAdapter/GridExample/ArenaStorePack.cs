// The game's grid of the power-up combos for sale (the combo store popup): one StorePackItem tile a
// combo, from the list that StorePowerScrollView fetched.
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// Sits beside the StorePowerScrollView that fetches the combos. udapteData takes the view's
    /// list as it is now; Refresh then shows one cell a combo, each cell's StorePackItem filled for
    /// its combo with the view as its store (which its purchase reports to).
    /// </summary>
    public class ArenaStorePack : GridAdapter<GridParams, CellViewsHolder>
    {
        List<PowerData> combos = new List<PowerData>();
        StorePowerScrollView storeView;

        /// <summary>
        /// Takes the store view's combos; the grid shows them at the next Refresh. With no store view
        /// beside it, the grid has nothing to show.
        /// </summary>
        public void udapteData()
        {
            storeView = GetComponent<StorePowerScrollView>();
            combos = storeView != null && storeView.items != null ? storeView.items : new List<PowerData>();
            _CellsCount = combos.Count;
        }

        protected override void UpdateCellViewsHolder(CellViewsHolder viewsHolder)
        {
            PowerData combo = combos[viewsHolder.ItemIndex];
            StorePackItem tile = viewsHolder.root.GetComponent<StorePackItem>();
            if (tile == null)
            {
                tile = viewsHolder.root.GetComponentInChildren<StorePackItem>();
            }
            if (tile == null)
            {
                return;
            }
            tile.storeview = storeView;
            tile.SetDataForCombos(combo, storeView._drivenFrom, storeView._sceneHandler, storeView);
        }
    }
}

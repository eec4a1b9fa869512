// The game's GridStoreCoins, written from its callers: the store's grid of coin bundles (the coins tab).
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// Sits on the StoreCoinsScrollView and shows its coin bundles, one StoreCoinsItem per cell.
    /// StoreView refreshes it once the coins tab is shown, and again after the in-app store is ready.
    /// </summary>
    public class GridStoreCoins : ViewListGrid<StoreCoinsScrollView, CoinsBundle>
    {
        protected override List<CoinsBundle> Items
        {
            get { return View.items; }
        }

        /// <summary>
        /// The scroll view is the cell's ISelectCell, so a purchase plays the HUD animation. The
        /// bundle's icon is loaded here (the item loads it itself only for the onboarding dummy), and
        /// the shine is hidden once the load reports back.
        /// </summary>
        protected override void FillCell(CellViewsHolder viewsHolder, CoinsBundle model)
        {
            StoreCoinsItem item = viewsHolder.views.GetComponent<StoreCoinsItem>();
            item.SetData(model, View._drivenFrom, View._sceneHandler, View, false);
            if (string.IsNullOrEmpty(model.a_img))
                return;
            item.iconImage.Load(model.a_img, true, (bool fromCache, bool success) =>
            {
                if (item != null)
                    item.shineObject.SetActive(false);
            });
        }
    }
}

// The game's GridStoreCoins, written from its callers: the store's grid of coin bundles (the coins tab).
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// Sits on the StoreCoinsScrollView and shows its coin bundles, one StoreCoinsItem per cell.
    /// StoreView refreshes it once the coins tab is shown, and again after the in-app store is ready.
    /// </summary>
    public class GridStoreCoins : GridAdapter<GridParams, CellViewsHolder>
    {
        StoreCoinsScrollView scrollView;

        /// <summary>
        /// Rebuilds the cells for the bundles the scroll view holds now; none while it has no list.
        /// </summary>
        public override void Refresh(bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            List<CoinsBundle> items = ScrollView.items;
            _CellsCount = items != null ? items.Count : 0;
            base.Refresh(contentPanelEndEdgeStationary, keepVelocity);
        }

        /// <summary>
        /// The scroll view is the cell's ISelectCell, so a purchase plays the HUD animation. The
        /// bundle's icon is loaded here (the item loads it itself only for the onboarding dummy), and
        /// the shine is hidden once the load reports back.
        /// </summary>
        protected override void UpdateCellViewsHolder(CellViewsHolder viewsHolder)
        {
            StoreCoinsScrollView view = ScrollView;
            CoinsBundle model = view.items[viewsHolder.ItemIndex];
            StoreCoinsItem item = viewsHolder.views.GetComponent<StoreCoinsItem>();
            item.SetData(model, view._drivenFrom, view._sceneHandler, view, false);
            if (string.IsNullOrEmpty(model.a_img))
                return;
            item.iconImage.Load(model.a_img, true, (bool fromCache, bool success) =>
            {
                if (item != null)
                    item.shineObject.SetActive(false);
            });
        }

        StoreCoinsScrollView ScrollView
        {
            get
            {
                if (scrollView == null)
                    scrollView = GetComponent<StoreCoinsScrollView>();
                return scrollView;
            }
        }
    }
}

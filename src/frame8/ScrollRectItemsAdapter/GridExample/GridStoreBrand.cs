// The game's GridStoreBrand, written from its callers: the store's grid of brands (the packs, boxes and VIP tabs).
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// Sits on a tab's StoreBrandScrollView and shows its brands, one BrandItem per cell. StoreView
    /// refreshes it once the tab's table is shown.
    /// </summary>
    public class GridStoreBrand : GridAdapter<GridParams, CellViewsHolder>
    {
        StoreBrandScrollView scrollView;

        /// <summary>
        /// Rebuilds the cells for the brands the scroll view holds now; none while it has no list.
        /// </summary>
        public override void Refresh(bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            List<BrandDetail> items = ScrollView.items;
            _CellsCount = items != null ? items.Count : 0;
            base.Refresh(contentPanelEndEdgeStationary, keepVelocity);
        }

        /// <summary>
        /// The cell's BrandItem gets its brand with the tab's store context, which a tap uses to open
        /// the brand's boxes, packs or VIP items.
        /// </summary>
        protected override void UpdateCellViewsHolder(CellViewsHolder viewsHolder)
        {
            StoreBrandScrollView view = ScrollView;
            BrandDetail model = view.items[viewsHolder.ItemIndex];
            viewsHolder.views.GetComponent<BrandItem>().SetData(model, view._drivenFrom, view._sceneHandler, view._type, view.xpPanel);
        }

        StoreBrandScrollView ScrollView
        {
            get
            {
                if (scrollView == null)
                    scrollView = GetComponent<StoreBrandScrollView>();
                return scrollView;
            }
        }
    }
}

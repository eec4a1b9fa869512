// The game's GridStoreBrand, written from its callers: the store's grid of brands (the packs, boxes and VIP tabs).
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// Sits on a tab's StoreBrandScrollView and shows its brands, one BrandItem per cell. StoreView
    /// refreshes it once the tab's table is shown.
    /// </summary>
    public class GridStoreBrand : ViewListGrid<StoreBrandScrollView, BrandDetail>
    {
        protected override List<BrandDetail> Items
        {
            get { return View.items; }
        }

        /// <summary>
        /// The cell's BrandItem (its "BrandItem(Clone)" child, where StoreView's deep link looks for it)
        /// gets its brand with the tab's store context, which a tap uses to open the brand's boxes,
        /// packs or VIP items.
        /// </summary>
        protected override void FillCell(CellViewsHolder viewsHolder, BrandDetail model)
        {
            StoreBrandScrollView view = View;
            viewsHolder.root.Find("BrandItem(Clone)").GetComponent<BrandItem>().SetData(model, view._drivenFrom, view._sceneHandler, view._type, view.xpPanel);
        }
    }
}

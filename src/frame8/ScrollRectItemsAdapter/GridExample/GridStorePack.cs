// The game's grid of a brand's packs in the store (the PacksScrollPanel), written from the panel's view
// and its tiles: one StorePackItem a pack of the StorePackScrollView's list.
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// Sits on the PacksScrollPanel beside its StorePackScrollView. BrandItem gives the view its packs
    /// as the panel opens; the grid shows them when it starts.
    /// </summary>
    public class GridStorePack : ViewListGrid<StorePackScrollView, PackDetail>
    {
        protected override List<PackDetail> Items
        {
            get { return View.items; }
        }

        protected override void Start()
        {
            base.Start();
            Refresh();
        }

        /// <summary>
        /// The tile shows its pack with the view as its store (which a purchase reports to), and
        /// loads the pack's frame and banner; the shine goes once the banner is there.
        /// </summary>
        protected override void FillCell(CellViewsHolder viewsHolder, PackDetail model)
        {
            StorePackItem item = viewsHolder.views.GetComponent<StorePackItem>();
            item.SetData(model, View._drivenFrom, View._sceneHandler, View, false, View.packType);
            item.itemFrameImage.Load(model.a_shp_img, true);
            item.itemIconImage.Load(model.a_bnr_img, true, (bool fromCache, bool success) =>
            {
                if (item != null)
                    item.shineObject.SetActive(false);
            });
        }
    }
}

// The game's grid of a brand's boxes in the store (the BoxesScrollPanel), written from the panel's view
// and its tiles: one StoreBoxItem a box of the StoreBoxScrollView's list.
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// Sits on the BoxesScrollPanel beside its StoreBoxScrollView. BrandItem gives the view its boxes
    /// as the panel opens; the grid shows them when it starts.
    /// </summary>
    public class GridStoreBox : ViewListGrid<StoreBoxScrollView, BoxData>
    {
        protected override List<BoxData> Items
        {
            get { return View.items; }
        }

        protected override void Start()
        {
            base.Start();
            Refresh();
        }

        /// <summary>The tile shows its box with the view as its store, which a purchase reports to.</summary>
        protected override void FillCell(CellViewsHolder viewsHolder, BoxData model)
        {
            viewsHolder.views.GetComponent<StoreBoxItem>().SetData(model, View._drivenFrom, View._sceneHandler, View);
        }
    }
}

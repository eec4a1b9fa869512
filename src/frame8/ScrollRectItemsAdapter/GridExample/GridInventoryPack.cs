// The game's GridInventoryPack, written from its callers: the inventory's grid of the user's unopened packs.
using System.Collections.Generic;
using System.IO;
using frame8.ScrollRectItemsAdapter.Util.GridView;
using UnityEngine;
using UnityEngine.UI;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// The grid of an InventoryPackTableView: one InventoryPackItem per pack of the table view's list.
    /// The table view puts the count in Data when a pack is removed or a page is added; it has no search.
    /// </summary>
    public class GridInventoryPack : CountedViewListGrid<InventoryPackTableView, PackDetail>
    {
        protected override List<PackDetail> Items
        {
            get { return View.items; }
        }

        /// <summary>
        /// The table view asks for the next page each time the list reaches its bottom edge.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            GridPaging.AtBottomEdge(GetComponent<ScrollRect>(), () =>
            {
                if (View != null)
                    View.OnAPICall(null);
            });
        }

        /// <summary>
        /// The item shows its pack with its place in the list and switches its shine on; the grid
        /// downloads the pack's icon and hides the shine once the icon is there, unless the cell
        /// holds another pack by then.
        /// </summary>
        protected override void FillCell(CellViewsHolder viewsHolder, PackDetail model)
        {
            InventoryPackItem item = viewsHolder.views.GetComponent<InventoryPackItem>();
            item.Load(model, viewsHolder.ItemIndex, View._sceneHandler);
            if (string.IsNullOrEmpty(model.a_bnr_img))
                return;
            GameManager.getInstance().DownloadFile(model.a_bnr_img, Application.temporaryCachePath, Path.GetFileName(model.a_bnr_img), QueuePriority.High, item.packIcon.transform, (Sprite sprite) =>
            {
                if (item != null && item.item == model && sprite != null)
                {
                    item.packIcon.sprite = sprite;
                    item.shineObject.SetActive(false);
                }
            });
        }
    }
}

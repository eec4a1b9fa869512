// The game's GridInventoryPack, written from its callers: the inventory's grid of the user's unopened packs.
using System;
using System.Collections.Generic;
using System.IO;
using frame8.ScrollRectItemsAdapter.Util.GridView;
using UnityEngine;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// The grid of an InventoryPackTableView: one InventoryPackItem per pack of the table view's list.
    /// </summary>
    public class GridInventoryPack : GridAdapter<GridParams, CellViewsHolder>
    {
        /// <summary>
        /// The number of cells, as the single entry the table view puts in when a pack is removed.
        /// </summary>
        public List<int> Data { get; private set; } = new List<int>();

        InventoryPackTableView packTableView;

        /// <summary>
        /// The table view gets its list when the packs arrive and sets Data only when one is opened,
        /// so until Data has its entry the grid takes the list's count as soon as it holds any.
        /// </summary>
        void Update()
        {
            if (Data.Count > 0)
                return;
            List<PackDetail> items = TableView.items;
            if (items != null && items.Count > 0)
            {
                Data.Add(items.Count);
                Refresh();
            }
        }

        /// <summary>
        /// Rebuilds the cells for the count in Data, within the table view's list.
        /// </summary>
        public override void Refresh(bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            List<PackDetail> items = TableView.items;
            int count = Data.Count > 0 ? Data[0] : 0;
            _CellsCount = items != null ? Math.Min(count, items.Count) : 0;
            base.Refresh(contentPanelEndEdgeStationary, keepVelocity);
        }

        /// <summary>
        /// The item shows its pack with its place in the list and switches its shine on; the grid
        /// downloads the pack's icon and hides the shine once the icon is there, unless the cell
        /// holds another pack by then.
        /// </summary>
        protected override void UpdateCellViewsHolder(CellViewsHolder viewsHolder)
        {
            PackDetail model = TableView.items[viewsHolder.ItemIndex];
            InventoryPackItem item = viewsHolder.views.GetComponent<InventoryPackItem>();
            item.Load(model, viewsHolder.ItemIndex, TableView._sceneHandler);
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

        InventoryPackTableView TableView
        {
            get
            {
                if (packTableView == null)
                    packTableView = GetComponentInParent<InventoryPackTableView>();
                return packTableView;
            }
        }
    }
}

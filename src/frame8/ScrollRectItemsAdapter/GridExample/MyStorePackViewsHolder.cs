// The game's views holder of a Pack Wars store cell (PackWarStore): the cell's pack tile and its
// two remote images, the pack's frame and its banner.
using frame8.ScrollRectItemsAdapter.MultiplePrefabsExample;
using frame8.ScrollRectItemsAdapter.Util.GridView;

namespace frame8.ScrollRectItemsAdapter.GridExample
{
    /// <summary>
    /// A cell's root carries the StorePackItemPW tile; the holder takes the tile's own frame and
    /// icon images, so the grid loads the pack's pictures into the tile that shows the pack.
    /// </summary>
    public class MyStorePackViewsHolder : CellViewsHolder
    {
        public RemoteImageBehaviour iconRemoteImageFrame;
        public RemoteImageBehaviour iconRemoteImageIcon;

        public override void CollectViews()
        {
            base.CollectViews();
            StorePackItemPW tile = root.GetComponent<StorePackItemPW>();
            if (tile == null)
            {
                tile = root.GetComponentInChildren<StorePackItemPW>();
            }
            if (tile != null)
            {
                iconRemoteImageFrame = tile.itemFrameImage;
                iconRemoteImageIcon = tile.itemIconImage;
            }
        }
    }
}

// The game's StoreVIPItem, written from its callers: the VIP store's tile for one VIP pack or box.
using UnityEngine;
using UnityEngine.UI;
using frame8.ScrollRectItemsAdapter.MultiplePrefabsExample;

/// <summary>
/// A cell of the StoreVIPScrollView. Its front shows the item's name, count, short description and
/// price; its back shows the long description. FlipAnimationHelper swaps the two sides partway
/// through the flip animation.
/// </summary>
public class StoreVIPItem : TableViewCell
{
    public Text itemName;
    public Text cardCountText;
    public Text descriptionText;
    public Text longDescriptionText;
    public Text offerTag;
    public Text coinPurchaseValueText;
    public Text pricePurchaseValueText;

    public GameObject coinPanel;
    public GameObject offerPanel;
    public GameObject oneTimeofferPanel;
    public GameObject soldOutPanel;
    public GameObject flipObject;
    public GameObject flipBackObject;
    public GameObject highlight;
    public GameObject shineObject;

    public RemoteImageBehaviour itemFrameImage;
    public RemoteImageBehaviour itemIconImage;

    private VIPData _vipData;
    private string _drivenFrom;
    private SceneHandler _sceneHandler;

    /// <summary>
    /// cnt is the cards of a pack or the packs of a box. price_typ 1 is a price in coins (0 shows
    /// "Free"); any other value is an in-app purchase, shown with the store's localized price, or "$"
    /// and the price when the product is not known. The item is sold out once sold plus used reaches
    /// the created count. The tile starts on its front, with the shine on until the icon arrives.
    /// </summary>
    public void SetData(VIPData vipData, string drivenFrom, SceneHandler handler, StoreVIPScrollView scrollView)
    {
        _vipData = vipData;
        _drivenFrom = drivenFrom;
        _sceneHandler = handler;
        iSelectCell = scrollView;

        itemName.text = vipData.nm;
        cardCountText.text = vipData.cnt.ToString();
        descriptionText.text = vipData.desc;
        longDescriptionText.text = vipData.l_desc;
        offerTag.text = vipData.disc_pct.ToString() + "% " + LocalizationManager.Instance.GetText("Off").ToUpper();

        if (vipData.price_typ == 1)
        {
            coinPanel.SetActive(true);
            pricePurchaseValueText.gameObject.SetActive(false);
            if (vipData.price == 0)
            {
                coinPurchaseValueText.text = LocalizationManager.Instance.GetText("Free").ToUpper();
            }
            else
            {
                coinPurchaseValueText.text = vipData.price.ToString();
            }
        }
        else
        {
            coinPanel.SetActive(false);
            pricePurchaseValueText.gameObject.SetActive(true);
            InAppPurchaseModel model = InAppPurchase.Instance.GetProduct(vipData.app_bundle_identifier);
            if (model != null)
            {
                pricePurchaseValueText.text = model.price;
            }
            else
            {
                pricePurchaseValueText.text = "$" + vipData.price;
            }
        }

        offerPanel.SetActive(vipData.on_offer == 1);
        oneTimeofferPanel.SetActive(vipData.one_time_per_user == 1);
        soldOutPanel.SetActive(vipData.sold_cnt + vipData.used_cnt >= vipData.total_count);

        flipObject.SetActive(true);
        flipBackObject.SetActive(false);

        if (highlight != null)
        {
            highlight.SetActive(vipData.isHighlight);
        }

        // A box carries its second picture in box_image_url, a pack its banner in image_url.
        string iconUrl = vipData.type == StoreItemType.Boxes ? vipData.box_image_url : vipData.image_url;
        shineObject.SetActive(true);
        if (!string.IsNullOrEmpty(vipData.frame_image_url))
        {
            itemFrameImage.Load(vipData.frame_image_url, true);
        }
        if (!string.IsNullOrEmpty(iconUrl))
        {
            itemIconImage.Load(iconUrl, true, (bool fromCache, bool success) =>
            {
                if (shineObject != null)
                {
                    shineObject.SetActive(false);
                }
            });
        }
    }

    /// <summary>
    /// Called through FlipAnimationHelper by the flip animation's event: the back replaces the front.
    /// </summary>
    public void OnFlipAnimEvent()
    {
        flipObject.SetActive(false);
        flipBackObject.SetActive(true);
    }

    /// <summary>
    /// Called through FlipAnimationHelper by the flip-back animation's event: the front returns.
    /// </summary>
    public void OnFlipBackAnimEvent()
    {
        flipObject.SetActive(true);
        flipBackObject.SetActive(false);
    }
}

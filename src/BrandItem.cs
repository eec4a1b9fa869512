/*
 * Turns one brand row in the store into a list of purchasable items when tapped. SetData stores
 * the brand, the store kind, the caller's scene handler and the XP panel on the cell. TapAction
 * reads the kind and fetches that brand's boxes, packs, or both at once for VIP. It then opens a
 * sub-screen with the matching scroll view and passes the stored context along. Results are
 * handled through UnityMainThreadDispatcher, and the loading spinner started on tap is stopped
 * once the results have been handled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BrandItem : TableViewCell
{
    public Text brandName;
    public GameObject newItem;
    public GameObject highlight;
    public GameObject shineObject;
    /// <summary>
    /// Set in Start. TapAction reads this field, so Start must run before the first tap.
    /// </summary>
    GameManager gameManager;
    string _drivenFrom;
    SceneHandler _sceneHandler;
    StoreItemType _storeType;
    /// <summary>
    /// Id of the entry that TapAction moves to the top of the fetched list and marks as
    /// highlighted. SetData never resets it, so a value set earlier stays for later data.
    /// </summary>
    public string highlightedId = string.Empty;
    public BrandDetail detail;
    GameObject xpPanel;

    void Start()
    {
        gameManager = GameManager.getInstance();
    }
    /// <summary>
    /// Prepares the cell for reuse: it hides the "new" marker and replaces all the context
    /// TapAction depends on. The highlight object is optional and is only shown or hidden when
    /// assigned.
    /// </summary>
    public void SetData(BrandDetail brandDetail, string drivenFrom, SceneHandler handler, StoreItemType type, GameObject xpPanel)
    {
        newItem.SetActive(false);
        this.xpPanel = xpPanel;
        _storeType = type;
        _sceneHandler = handler;
        _drivenFrom = drivenFrom;
        detail = brandDetail;
        brandName.text = brandDetail.nm;
        if (highlight != null)
        {
            highlight.SetActive(brandDetail.isHighlight);
        }
    }

    /// <summary>
    /// Each case starts a spinner on the current view's top canvas and stops it inside the final
    /// callback. This keeps the spinner up until the sub-screen is built or the request has failed.
    /// </summary>
    public void TapAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);

        switch (_storeType)
        {
            case StoreItemType.Boxes:
                {
                    gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
                    gameManager.apiHandler.GetBoxList(true, "0", detail._id, "100", "false", (isSuccess, boxes) =>
                    {
                        // API callbacks are queued onto the main thread before any Unity objects
                        // are touched. The this != null test uses Unity's overloaded equality, so
                        // it is false once the cell has been destroyed while the request was
                        // running.
                        UnityMainThreadDispatcher.Instance().Enqueue(() =>
                        {
                            if (this != null)
                            {
                                if (isSuccess)
                                {
                                    // A null list from a successful call is treated as empty, so
                                    // an empty panel still opens.
                                    if (boxes == null)
                                    {
                                        boxes = new List<BoxData>();
                                    }
                                    GameObject scrollObj = UIManager.Instance.CreateSubScreen("Prefabs/Store/BoxesScrollPanel", 2);
                                    // Moves the highlighted box to the front. For example, boxes
                                    // [A, B, C] with highlightedId equal to C's _id become [C, A,
                                    // B], and C gets isHighlight set. Find returns only the first
                                    // match, so only one entry is moved, and an unknown id leaves
                                    // the order unchanged.
                                    if (!string.IsNullOrEmpty(highlightedId))
                                    {
                                        BoxData highLightBox = boxes.Find(obj => obj._id == highlightedId);
                                        if (highLightBox != null)
                                        {
                                            highLightBox.isHighlight = true;
                                            boxes.Remove(highLightBox);
                                            boxes.Insert(0,highLightBox);
                                        }
                                    }
                                    scrollObj.GetComponent<StoreBoxScrollView>().SetData(boxes, _drivenFrom, _sceneHandler, xpPanel);
                                    scrollObj.gameObject.SetActive(true);
                                }
                            }
                            // Runs outside both checks, so the spinner stops on failure and after
                            // the cell is destroyed too.
                            gameManager.stopLoadingSpinner();
                        });
                    });
                    break;
                }

            case StoreItemType.Packs:
                {
                    gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
                    gameManager.apiHandler.GetPacks(true, "0", detail._id, "100", "false", (isSuccess, expireCode, packsList) =>
                    {
                        UnityMainThreadDispatcher.Instance().Enqueue(() =>
                        {
                            if (this != null)
                            {
                                if (isSuccess)
                                {
                                    if (packsList == null)
                                    {
                                        packsList = new List<PackDetail>();
                                    }
                                    GameObject scrollObj = UIManager.Instance.CreateSubScreen("Prefabs/Store/PacksScrollPanel", 2);
                                    // Unlike the Boxes and VIP cases, packs are reordered only
                                    // when _drivenFrom is exactly "ClickOnContest". Otherwise
                                    // highlightedId is ignored here.
                                    if (_drivenFrom == "ClickOnContest" && !string.IsNullOrEmpty(highlightedId))
                                    {
                                        PackDetail highlightBox = packsList.Find(obj => obj._id == highlightedId);
                                        if (highlightBox != null)
                                        {
                                            highlightBox.isHighlight = true;
                                            packsList.Remove(highlightBox);
                                            packsList.Insert(0, highlightBox);
                                        }
                                    }
                                    scrollObj.GetComponent<StorePackScrollView>().SetData(packsList, _drivenFrom, _sceneHandler, xpPanel);
                                    scrollObj.gameObject.SetActive(true);
                                }
                            }
                            // Reached on every outcome, just like the Boxes case.
                            gameManager.stopLoadingSpinner();
                        });
                    });
                    break;
                }

             case StoreItemType.VIP:
                // Shared by both nested callbacks: boxes are added first, then packs, so the final
                // list holds boxes before packs.
                List<VIPData> vipList = new List<VIPData>();
                gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
                // The same request as the Boxes case, except the fifth argument is "true" instead
                // of "false".
                gameManager.apiHandler.GetBoxList(true, "0", detail._id, "100", "true", (isBoxSuccess, boxes) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (this != null)
                        {
                            if (isBoxSuccess)
                            {
                                if (boxes == null)
                                {
                                    boxes = new List<BoxData>();
                                }
                                // Copies each box into a VIPData tagged as Boxes. The box's
                                // a_s1_img becomes the frame image and its a_s2_img becomes the
                                // box image.
                                for (int i = 0; i < boxes.Count; i++)
                                {
                                    BoxData box = boxes[i];
                                    VIPData vipData = new VIPData();
                                    vipData.desc = box.desc;
                                    vipData.frame_image_url = box.a_s1_img;
                                    vipData.box_image_url = box.a_s2_img;
                                    vipData.nm = box.nm;
                                    vipData.price = box.price;
                                    vipData.price_typ = box.price_typ;
                                    vipData.type = StoreItemType.Boxes;
                                    vipData._id = box._id;
                                    vipData.on_offer = box.on_offer;
                                    // tot_packs arrives as text; a value that is not an integer
                                    // counts as 0.
                                    int.TryParse(box.tot_packs, out vipData.cnt);
                                    vipData.used_cnt = box.used_cnt;
                                    vipData.sold_cnt = box.sold_cnt;
                                    vipData.total_count = box.cnt;
                                    vipData.color = box.clr;
                                    vipData.app_bundle_identifier = box.app_bndle_id;
                                    vipData.one_time_per_user = box.one_time_per_user;
                                    vipData.disc_pct = box.disc_pct;
                                    vipList.Add(vipData);
                                }
                            }
                        }

                        // Packs are requested only after the box callback runs. The request is
                        // made whether the box call succeeded or not, so one failure still lets
                        // the other half fill the list.
                        gameManager.apiHandler.GetPacks(true, "0", detail._id, "100", "true", (isPackSuccess, expireCode, packsList) =>
                        {
                            UnityMainThreadDispatcher.Instance().Enqueue(() =>
                            {
                                if (this != null)
                                {
                                    if (isPackSuccess)
                                    {
                                        if (packsList == null)
                                        {
                                            packsList = new List<PackDetail>();
                                        }
                                        // Each pack becomes a VIPData tagged as Packs. The pack's
                                        // card count goes into cnt, and its banner image into
                                        // image_url.
                                        for (int i = 0; i < packsList.Count; i++)
                                        {
                                            PackDetail pack = packsList[i];
                                            VIPData vipData = new VIPData();
                                            vipData.desc = pack.desc;
                                            vipData.frame_image_url = pack.a_shp_img;
                                            vipData.image_url = pack.a_bnr_img;
                                            vipData.nm = pack.nm;
                                            vipData.l_desc = pack.l_desc;
                                            vipData.price = pack.price;
                                            vipData.price_typ = pack.price_typ;
                                            vipData.type = StoreItemType.Packs;
                                            vipData._id = pack._id;
                                            vipData.on_offer = pack.on_offer;
                                            vipData.cnt = pack.no_of_cards;
                                            vipData.sold_cnt = pack.sold_cnt;
                                            vipData.used_cnt = pack.used_cnt;
                                            vipData.total_count = pack.cnt;
                                            vipData.app_bundle_identifier = pack.app_bndl_id;
                                            vipData.disc_pct = pack.disc_pct;
                                            // The pack's flag is a bool, but VIPData takes it as 1
                                            // or 0. For example, true becomes 1.
                                            if (pack.one_time_per_user)
                                            {
                                                vipData.one_time_per_user = 1;
                                            }
                                            else
                                            {
                                                vipData.one_time_per_user = 0;
                                            }
                                            vipList.Add(vipData);
                                        }
                                    }
                                }
                                // The reordering runs over the merged list, so a highlighted pack
                                // can move ahead of all the boxes.
                                if (!string.IsNullOrEmpty(highlightedId))
                                {
                                    VIPData highlightItem = vipList.Find(obj => obj._id == highlightedId);
                                    if (highlightItem != null)
                                    {
                                        highlightItem.isHighlight = true;
                                        vipList.Remove(highlightItem);
                                        vipList.Insert(0, highlightItem);
                                    }
                                }
                                // Built even when both requests failed, in which case the VIP
                                // panel gets whatever was collected, possibly nothing.
                                GameObject scrollObj = UIManager.Instance.CreateSubScreen("Prefabs/Store/VIPScrollPanel", 2);
                                scrollObj.GetComponent<StoreVIPScrollView>().SetData(vipList, _drivenFrom, _sceneHandler, xpPanel);
                                scrollObj.gameObject.SetActive(true);
                                gameManager.stopLoadingSpinner();
                            });
                        });
                    });
                });
                break;
        }
    }
}

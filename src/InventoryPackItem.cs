/*
 * A table cell for one unopened pack in the inventory. Load fills the texts and turns on a VIP or
 * a normal frame. A tap opens the pack through UpdatePackStatusForPackId, adds the returned cards
 * and one pack to the local score, and shows a purchase popup. From the popup, option 0 plays the
 * opening animation and option 2 lists the cards; each then removes the pack from the
 * InventoryPackTableView four parents up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryPackItem : TableViewCell 
{
    public Text packName;
    public Text description;
    public Text indexCountText;
    public GameObject shineObject;
    public Image packIcon;
    public GameObject normalFrameObject;
    public GameObject vipFrameObject;
    /// <summary>
    /// Zero-based; shown to the user as index + 1.
    /// </summary>
    public int index { get; private set; } 
    public PackDetail item { get; private set; }
    private GameManager gameManager;
    private bool isVIPEnabled;
    public SceneHandler _sceneHandler;
    /// <summary>
    /// Holds just this pack's id, wrapped in a list because the update call takes a list.
    /// </summary>
    private List<string> pack_ids = new List<string>();

    public override void Awake() {
        base.Awake();
        gameManager = GameManager.getInstance();
        // Read once per cell, so a later VIP change shows only in newly created cells.
        isVIPEnabled = gameManager.vipManager.isUserVIPEnabled;
    }

    public void Load(PackDetail item, int index, SceneHandler handler) {
        // Hides both frames first so that only the one chosen below ends up active.
        Reset();
        _sceneHandler = handler;
        this.item = item;
        pack_ids.Clear();
        pack_ids.Add(item.pId);
        this.index = index;

        // Index 0 shows as "1".
        indexCountText.text = ((index + 1)).ToString();
        if (!string.IsNullOrEmpty(item.nm)) {
            packName.text = item.nm;
        } else {
            packName.text = string.Empty;
        }
        description.text = item.desc;

        if (isVIPEnabled) {
            vipFrameObject.SetActive(true);
        } else {
            normalFrameObject.SetActive(true);
        }
        shineObject.SetActive(true);
    }
    
    public void TapAction() {

        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        gameManager.startLoadingSpinner(_sceneHandler.topCanvas.transform);
        if (pack_ids.Count > 1) {
            pack_ids.Clear();
            pack_ids.Add(item.pId);
        }
       
        gameManager.apiHandler.UpdatePackStatusForPackId(true , 1 , pack_ids, (isUpdateSuccess , purchasedCards) =>
        {
            // The response may arrive off the main thread, so the UI work is queued onto it, and
            // the null check skips cells destroyed in the meantime.
            UnityMainThreadDispatcher.Instance().Enqueue(() => {
                if (this != null)
                {
                    if (isUpdateSuccess)
                    {
                       // For example, a pack yielding 5 cards adds 5 to Cards and 1 to Packs.
                       GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Cards, purchasedCards.Count,true);
                       GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Packs, 1, true);
                        ShowPurchasePopUp(purchasedCards);
                    }
                }
            });
        });

    }

    private void ShowPurchasePopUp(List<Card> cards) {
        // Decremented as soon as the popup appears, before the user picks an option.
        gameManager.inventoryPacksCount--;
        gameManager.stopLoadingSpinner();
        GameObject popUp = Instantiate(Resources.Load("Prefabs/Store/StorePurchasePopUp"), _sceneHandler.topCanvas.transform , false) as GameObject;
        popUp.GetComponent<PurchaseSuccessPopUp>().SetData(0, 2, (option , itemQuanity) => {
            // Only options 0 and 2 act; any other value does nothing.
            switch (option)
            {
                case 0:
                    ShowPackAnimation(cards);
                    break;
                   
                case 2:
                        GameObject consolidatedView = Instantiate(Resources.Load("Prefabs/Store/ConsolidatedView"), _sceneHandler.topCanvas.transform , false) as GameObject;
                        consolidatedView.transform.Find("ConsolidatedCardTableView").GetComponent<ConsolidatedCardsView>().SetData(cards, false, 0 , "YourCards", null);
                    // Relies on the cell sitting exactly four levels below the table view;
                    // changing the prefab nesting makes GetComponent return null here.
                    transform.parent.parent.parent.parent.GetComponent<InventoryPackTableView>().RemovePack(this.item);
                    break;
                        
            }
        } , 1);
    }

    private void ShowPackAnimation(List<Card> cards) {

        // Removes any earlier bottom and top images cached for this pack before they are
        // downloaded again under the same names.
        if (System.IO.File.Exists(Application.temporaryCachePath + "/PackImages/" + item._id + "_b"))
        {
            System.IO.File.Delete(Application.temporaryCachePath + "/PackImages/" + item._id + "_b");
        }
        if (System.IO.File.Exists(Application.temporaryCachePath + "/PackImages/" + item._id + "_t"))
        {
            System.IO.File.Delete(Application.temporaryCachePath + "/PackImages/" + item._id + "_t");
        }
        gameManager.startLoadingSpinner(_sceneHandler.topCanvas.transform);
        // Card images are prefetched into PackCards with no callback, and nothing waits for them.
        for (int i = 0; i < cards.Count; i++) {
            gameManager.DownloadFile(cards[i].img, Application.temporaryCachePath + "/PackCards", System.IO.Path.GetFileName(cards[i].img), QueuePriority.VeryHigh, null);
        }

        Sprite bottomSprite = new Sprite();
        Sprite topSprite = new Sprite();
        // The top download starts only inside the bottom one's callback, so both sprites are set
        // before the animation is created.
        gameManager.DownloadFile(item.a_btm_img, Application.temporaryCachePath + "/PackImages", item._id + "_b", QueuePriority.VeryHigh,null, delegate (Sprite sprite)
        {
            bottomSprite = sprite;
            gameManager.DownloadFile(item.a_tp_img, Application.temporaryCachePath + "/PackImages", item._id + "_t", QueuePriority.VeryHigh, null, delegate (Sprite stripSprite)
            {
                topSprite = stripSprite;
                GameObject storePackAnimationObject = Instantiate(Resources.Load("Prefabs/Store/StorePackAnimSet"), _sceneHandler.topCanvas.transform, false) as GameObject;
                StorePackAnimationHandler storePackAnimationHandler = storePackAnimationObject.GetComponent<StorePackAnimationHandler>();
                storePackAnimationHandler.SetPackImages(bottomSprite, topSprite, cards, "Purchase", false, 0, 1);
                transform.parent.parent.parent.parent.GetComponent<InventoryPackTableView>().RemovePack(this.item);
            });
            // Runs as soon as the top download is started, not when it completes.
            gameManager.stopLoadingSpinner();
        });
       
    }

    private void Reset() {
        normalFrameObject.SetActive(false);
        vipFrameObject.SetActive(false);
    }
}

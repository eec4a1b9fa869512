/*
 * Runs one store cell for a box that can be bought. SetData fills the labels from a BoxData,
 * chooses coin or in-app pricing, and sets the quantity stepper, the sold-out panel and the VIP
 * text. The plus and minus handlers move the quantity within the remaining stock, a 20-pack cap
 * and the user's coin balance, and show a popup when a limit is reached. BuyButtonAction opens a
 * confirmation alert; on confirm it buys through InAppPurchase or the coin API. A successful buy
 * reports analytics, opens the box animation and checks the sold-out state again. SetData must run
 * before any button is used, because every handler reads the box data it stores.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using DG.Tweening;

/// <summary>
/// The private fields below are filled by SetData. The button handlers read and change quantity,
/// remainingBoxs and canPurchase between calls.
/// </summary>
public class StoreBoxItem : TableViewCell
{
    public Text boxName;
    public Text cardCountText;
    public Text coinPurchaseValueText;
    public Text pricePurchaseValueText, descriptionText;
    public GameObject coinPanel, offerPanel, oneTimeofferPanel, soldOutPanel;
    public Text offerTag;
    public Text quatityText;
    public Button plus, minus;
    public GameObject popup;
    public Text popupText;
    public Text vipText;
    public GameObject vipBonusImage;
    public GameObject highlight;
    public GameObject shineObject;

    /// <summary>
    /// SetData sets this from price_typ: 1 gives Coins and any other value gives IAP.
    /// </summary>
    PurchaseType purchaseType;
    BoxData _boxData;
    private string _drivenFrom;
    /// <summary>
    /// Number of boxes to buy. SetData and CheckForSoldCondition reset it to 1, and OnPlusAction
    /// and OnMinusAction step it by one.
    /// </summary>
    int quantity = 1;
    /// <summary>
    /// This caps packs, not boxes: OnPlusAction compares quantity * totalPackInBox against it.
    /// </summary>
    int MaxQuantity = 20;
    int totalPackInBox;
    /// <summary>
    /// Computed as cnt - (sold_cnt + used_cnt). It is computed again when a failed coin purchase
    /// returns fresh counts.
    /// </summary>
    int remainingBoxs;
    /// <summary>
    /// Set to false when the box is sold out, which makes BuyButtonAction return at once.
    /// </summary>
    bool canPurchase = true;
    /// <summary>
    /// Snapshot of the user details taken in Start and in SetData. The coin checks in the stepper
    /// handlers and in the coin purchase branch read this snapshot.
    /// </summary>
    private UserDetailsResponseModel userModel;
    private GameManager gameManager;

    private SceneHandler _sceneHandler;

    // Param for analytics
    private int scoreCoins;

    /// <summary>
    /// Holds the localized template in which "@" becomes the hour count and "#" the bonus
    /// percentage.
    /// </summary>
    private string vipAccessText_Localised;

    /// <summary>
    /// Initialises DOTween before the stepper's punch-scale tweens run. The minus button starts
    /// disabled because quantity starts at 1.
    /// </summary>
    void Start()
    {
        DG.Tweening.DOTween.Init();

        gameManager = GameManager.getInstance();
        userModel = gameManager.dataHandler.GetLatestUserDetails();
        minus.interactable = false;
    }

    /// <summary>
    /// Resets the cell for a new box, so a reused cell starts again at quantity 1 with both stepper
    /// buttons enabled. After that step, each later check can only disable buttons, so they can run
    /// in any order.
    /// </summary>
    public void SetData(BoxData boxData, string drivenFrom, SceneHandler handler, ISelectCell iSelectCell)
    {
        this.iSelectCell = iSelectCell;
        _sceneHandler = handler;
        _drivenFrom = drivenFrom;
        _boxData = boxData;
        boxName.text = _boxData.nm;
        // With disc_pct 25 the tag reads "25% " followed by the upper-cased localized "Off" text.
        offerTag.text = _boxData.disc_pct.ToString() + "% " + LocalizationManager.Instance.GetText("Off").ToUpper();
        cardCountText.text = _boxData.tot_packs.ToString();
        if (quatityText != null)
        {
            quatityText.text = quantity.ToString();
        }
        // int.Parse throws a FormatException when tot_packs is not an integer string. The parsed
        // pack count feeds the 20-pack cap in OnPlusAction.
        totalPackInBox = int.Parse(boxData.tot_packs);
        descriptionText.text = _boxData.desc;

        // Example: cnt 10, sold_cnt 7 and used_cnt 1 give 2 boxes left.
        remainingBoxs = boxData.cnt - (boxData.sold_cnt + boxData.used_cnt);

        gameManager = GameManager.getInstance();
        userModel = gameManager.dataHandler.GetLatestUserDetails();

        quantity = 1;
        if (popup != null)
        {
            popup.SetActive(false);
        }
        plus.interactable = true;
        minus.interactable = true;
        quatityText.enabled = true;
        if (_boxData.price_typ == 1)
        {
            purchaseType = PurchaseType.Coins;
            pricePurchaseValueText.gameObject.SetActive(false);
            // A coin box priced at 0 is shown as Free, and its stepper is locked at 1.
            if (_boxData.price == 0)
            {
                DisableButtons();
                if (quatityText != null)
                {
                    quatityText.text = "1";
                }
                coinPurchaseValueText.text = LocalizationManager.Instance.GetText("Free").ToUpper();
            }
            else
            {
                coinPurchaseValueText.text = _boxData.price.ToString();
            }

            coinPanel.SetActive(true);
            if (vipBonusImage != null)
            {
                vipBonusImage.SetActive(false);
            }
            // Example: price 50 and 80 coins. 80 < 50 fails, so no popup shows; the next check, 80
            // < 100, disables plus.
            if (userModel.score.coins < _boxData.price * quantity)
            {
                popup.SetActive(true);
                plus.interactable = false;
                popupText.text = LocalizationManager.Instance.GetText("NoEnoughCoinsToBuyBoxes").ToUpper();
            }
            // Checks whether one more box would still be affordable, so plus is off before the
            // user can step past the balance.
            if (userModel.score.coins < _boxData.price * (quantity + 1))
            {
                plus.interactable = false;
            }
        }
        else
        {
            // In-app boxes are always bought one at a time, so the stepper is locked at 1.
            purchaseType = PurchaseType.IAP;
            DisableButtons();
            if (quatityText != null)
            {
                quatityText.text = "1";
            }
            quantity = 1;
            // The store's own price string is used when the product is known. Otherwise the price
            // falls back to "$" plus the raw price.
            InAppPurchaseModel model = InAppPurchase.Instance.GetProduct(_boxData.app_bndle_id);
            if (model != null)
            {
                pricePurchaseValueText.text = model.price;
            }
            else
            {
                pricePurchaseValueText.text = "$" + _boxData.price;
            }
            pricePurchaseValueText.gameObject.SetActive(true);
            coinPanel.SetActive(false);
            if (vipBonusImage != null)
            {
                vipBonusImage.SetActive(true);
                // paitializing vip text
                if (_boxData.duration > 0 && _boxData.duration < 24)
                {
                    if (_boxData.bonus_percentage > 0)
                    {
                        vipAccessText_Localised = LocalizationManager.Instance.GetText("VIPAccessWithHoursAndCoins").ToUpper();
                        // Example: duration 12 and bonus 10 replace "@" with "12" and "#" with
                        // "10%".
                        vipText.text = vipAccessText_Localised.Replace("@", _boxData.duration.ToString()).Replace("#", _boxData.bonus_percentage.ToString() + "%");
                    }
                    else
                    {
                        vipText.text = LocalizationManager.Instance.GetText("VipAccessFor")
                                         + " <color=#FFE673FF> "
                                         + _boxData.duration
                                         + LocalizationManager.Instance.GetText("Hours")
                                         + "</color>";
                    }
                }
                else if (_boxData.duration >= 24)
                {
                    // This is integer division, so 36 or 47 hours give 1 and use the singular
                    // "Day" branch, while 48 hours gives 2 and "Days".
                    if (((_boxData.duration / 24)) > 1)
                    {
                        if (_boxData.bonus_percentage > 0)
                        {
                            vipText.text = LocalizationManager.Instance.GetText("VipAccessFor")
                                         + " <color=#FFE673FF> "
                                         + (_boxData.duration / 24) + " " + LocalizationManager.Instance.GetText("Days")
                                         + "</color>"
                                         + "& "
                                         + LocalizationManager.Instance.GetText("Get")
                                         + "<color=#FFE673FF> " + _boxData.bonus_percentage + "% </color> "
                                         + LocalizationManager.Instance.GetText("MoreCoins");
                        }
                        else
                        {
                            vipText.text = LocalizationManager.Instance.GetText("VipAccessFor")
                                         + " <color=#FFE673FF> "
                                         + (_boxData.duration / 24) + " " + LocalizationManager.Instance.GetText("Days")
                                         + "</color>";
                        }
                    }
                    else
                    {
                        if (_boxData.bonus_percentage > 0)
                        {
                            vipText.text = LocalizationManager.Instance.GetText("VipAccessFor")
                                        + " <color=#FFE673FF> "
                                        + (_boxData.duration / 24) + LocalizationManager.Instance.GetText("Day")
                                        + "</color>"
                                        + "& "
                                        + LocalizationManager.Instance.GetText("Get")
                                        + "<color=#FFE673FF> " + _boxData.bonus_percentage + "% </color> "
                                        + LocalizationManager.Instance.GetText("MoreCoins");
                        }
                        else
                        {
                            vipText.text = LocalizationManager.Instance.GetText("VipAccessFor")
                                        + " <color=#FFE673FF> "
                                        + (_boxData.duration / 24) + LocalizationManager.Instance.GetText("Day")
                                        + "</color>";
                        }

                    }
                }
                else
                {
                    vipBonusImage.SetActive(false);
                }
            }
        }
        // Both panels are switched on here, then each is set again from its own flag below.
        offerPanel.SetActive(true);
        oneTimeofferPanel.SetActive(true);
        if (_boxData.on_offer == 1)
        {
            offerPanel.SetActive(true);
            
        }
        else
        {
            offerPanel.SetActive(false);
        }
        if (_boxData.one_time_per_user == 1)
        {
            // A box limited to one per user keeps the stepper locked.
            DisableButtons();
            oneTimeofferPanel.SetActive(true);
        }
        else
        {
            oneTimeofferPanel.SetActive(false);
        }
        // Example: cnt 10, sold_cnt 8 and used_cnt 2 reach 10, so the cell shows sold out and
        // hides the quantity.
        if (_boxData.sold_cnt + _boxData.used_cnt >= _boxData.cnt)
        {
            DisableButtons();
            if (quatityText != null)
            {
                quatityText.enabled = false;
            }
            SetStatus(false);
        }
        else
        {
            // Fetches fresh user details instead of the snapshot. If the balance is below one
            // box's price, the stepper is locked.
            if (GameManager.getInstance().dataHandler.GetLatestUserDetails().score.coins < _boxData.price)
            {
                DisableButtons();
            }

            SetStatus(true);
        }
        // The highlight object is optional on the prefab.
        if (highlight != null)
        {
            highlight.SetActive(_boxData.isHighlight);
        }
    }


    /// <summary>
    /// Does nothing unless both stepper buttons are assigned.
    /// </summary>
    void DisableButtons()
    {
        if (plus != null && minus != null)
        {
            plus.interactable = false;
            minus.interactable = false;
        }
    }

    /// <summary>
    /// true hides the sold-out panel and allows buying; false shows the panel and blocks
    /// BuyButtonAction.
    /// </summary>
    void SetStatus(bool status)
    {
        soldOutPanel.SetActive(!status);
        canPurchase = status;
    }
    /// <summary>
    /// Builds a confirmation alert whose text depends on the price type. The purchase itself runs
    /// only inside the alert's button callback, after the user confirms.
    /// </summary>
    public void BuyButtonAction()
    {
        if (!canPurchase)
        {
            return;
        }
        scoreCoins = gameManager.dataHandler.GetLatestUserDetails().score.coins;
        
        AlertModel alertModel = new AlertModel();
        alertModel.alertType = AlertType.Confirmation;
        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Cancel").ToUpper());
        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Proceed").ToUpper());
        // Receives whether the confirming button was tapped. A cancel only sends a "Cancel"
        // analytics event.
        alertModel.buttonTapped = (isYesButtonPressed) =>
        {
            // If user say OK
            if (isYesButtonPressed)
            {
                // The spinner starts before either branch, and each branch's completion or the
                // insufficient-coins path stops it.
                gameManager.startLoadingSpinner(_sceneHandler.topCanvas.transform);
                if (purchaseType == PurchaseType.IAP)
                {
                    InAppPurchase.Instance.PurchaseProduct(_boxData.app_bndle_id, _boxData._id, (isSuccess, response) =>
                    {

                        if (isSuccess)
                        {
                            BoxPurchaseResponse boxPurchaseResponse = JsonUtility.FromJson<BoxPurchaseResponse>(response);
                            // The VIP length passed to the box view is exp_at minus start_at,
                            // taken from the server's user info.
                            OpenBoxAnimation(boxPurchaseResponse.data.pack_info, true, boxPurchaseResponse.data.user_info.exp_at - boxPurchaseResponse.data.user_info.start_at);

                        }
                        else
                        {
                            BoxPurchaseAnalytics("Fail");
                        }
                        gameManager.stopLoadingSpinner();
                    }, true);
                }
                else if (userModel.score.coins >= _boxData.price * quantity)
                {
                    // The request body has the shape {attributes: {item_id, type: "box",
                    // quantity}}, with the outer key taken from UserRequestKeys.attributes.
                    JSONObject httpBodyParams = new JSONObject(); // Http body param
                    JSONObject attributes = new JSONObject(); //Http body param

                    attributes.AddField("item_id", _boxData._id);
                    attributes.AddField("type", "box");
                    attributes.AddField("quantity", quantity);


                    httpBodyParams.AddField(UserRequestKeys.attributes, attributes);

                    gameManager.apiHandler.PurchaseBoxWithCoins(true, httpBodyParams.ToString(), (isSuccess, packs, response) =>
                    {
                        // The API callback is queued through UnityMainThreadDispatcher so the UI
                        // and game objects are touched on the main thread.
                        UnityMainThreadDispatcher.Instance().Enqueue(() =>
                        {
                            if (isSuccess)
                            {
                                //Packs are avaliable to open lock free now.
                                iSelectCell.OnSelectCell(this, true);
                                // Deducts the coins locally. Example: price 50 and quantity 3
                                // subtract 150.
                                gameManager.dataHandler.AddLocalUserScore(ScoreType.Coins, -((int)_boxData.price) * quantity);
                                //Call to open box
                                OpenBoxAnimation(packs, false, 0);
                            }
                            else
                            {
                                if (response != null)
                                {
                                    // On failure the server's counts replace the local ones, so
                                    // the stepper limits use the real stock. Example: created 10,
                                    // sold 9 and used 0 leave 1.
                                    _boxData.cnt = response.error_object.box_created_count;
                                    _boxData.sold_cnt = response.error_object.box_sold_count;
                                    _boxData.used_cnt = response.error_object.box_used_count;
                                    remainingBoxs = _boxData.cnt - (_boxData.sold_cnt + _boxData.used_cnt);
                                }
                                BoxPurchaseAnalytics("Fail");
                            }
                            gameManager.stopLoadingSpinner();
                        });
                    });
                }
                else
                {
                    //Alert User that he have insufficient coins.
                    gameManager.stopLoadingSpinner();
                    // Shows a plain alert with a single OK button whose handler does nothing.
                    UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("insufficientcoins"),
                        LocalizationManager.Instance.GetText("YouDonthaveEnoughCoinsToBuyBox"),
                        AlertType.Default,
                        new List<string>() { LocalizationManager.Instance.GetText("Ok").ToUpper() },
                        (buttonAction) =>
                        {

                        });
                }
            }
            else
            {
                BoxPurchaseAnalytics("Cancel");
            }
        };
        if (_boxData.price_typ == 1)
        {
            if (_boxData.price > 0)
            {
                // {0} is the box name, {1} is price times quantity and {2} is quantity. Example: 3
                // boxes at 50 read roughly "… 3 "Name" for 150 Coins."
                alertModel.description = string.Format(LocalizationManager.Instance.GetText("youareabouttobuy") + " {2} " + "\"{0}\" " + LocalizationManager.Instance.GetText("for")
                + " {1} " + LocalizationManager.Instance.GetText("Coins") + ".", _boxData.nm, (_boxData.price * quantity).ToString(),quantity.ToString());
            }
            else
            {
                alertModel.description = string.Format(LocalizationManager.Instance.GetText("youareabouttobuy") + " \"{0}\" " + LocalizationManager.Instance.GetText("for")
                + " \n" + LocalizationManager.Instance.GetText("Free").ToUpper() + ".", _boxData.nm);
            }
        }
        else
        {
            // The localized store price is preferred. When it is null or empty, the text falls
            // back to "$ " plus the raw price.
            var amount = "$ " + _boxData.price;
            var localeCurrency = InAppPurchase.Instance.GetLocalPrice(_boxData.app_bndle_id);
            if (!string.IsNullOrEmpty(localeCurrency))
            {
                amount = localeCurrency;
            }
            else
            {
                amount = "$ " + _boxData.price;
            }
            alertModel.description = string.Format(LocalizationManager.Instance.GetText("youareabouttobuy") + " \"{0}\" " + LocalizationManager.Instance.GetText("for")
    + "\n{1}.", _boxData.nm, amount);

        }

        alertModel.title = LocalizationManager.Instance.GetText("BuyBox").ToUpper();
        // The alert is built from this prefab under Resources.
        alertModel.path = "Prefabs/Alerts/StoreAlertView";
        UIManager.Instance.alertViewController.CreateAlert(alertModel);
    }

    /// <summary>
    /// Reports the success, then downloads the box art and shows the Box prefab with the received
    /// packs once the sprite arrives.
    /// </summary>
    void OpenBoxAnimation(List<PackDetail> packs, bool isIAP, int expireTime)
    {
        BoxPurchaseAnalytics("Success");
        gameManager.startLoadingSpinner(_sceneHandler.topCanvas.transform);
        // The image is cached in temporaryCachePath under the file name taken from its URL. The
        // callback runs later, when the sprite is ready.
        gameManager.DownloadFile(_boxData.a_s2_img, Application.temporaryCachePath, Path.GetFileName(_boxData.a_s2_img), QueuePriority.High, null, (Sprite sprite) =>
        {
            GameManager.getInstance().soundManager.PlaySound(ESoundEffect.box_Opening);
            GameObject boxView = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Store/Box"));
            boxView.transform.SetParent(_sceneHandler.topCanvas.transform, false);

            boxView.GetComponent<Box>().SetView(packs, _boxData.clr, isIAP, expireTime, sprite);
            gameManager.stopLoadingSpinner();
        });
        // Runs right away, without waiting for the image download, so the sold-out state updates
        // while the spinner is still showing.
        CheckForSoldCondition();
    }

    /// <summary>
    /// The local counts are not refreshed after a successful buy, so the quantity counts the
    /// purchase just made. Example: 10 created, 7 sold, 1 used and 2 bought gives 10 &gt;= 10,
    /// which marks it sold out.
    /// </summary>
    void CheckForSoldCondition()
    {
        if (_boxData.sold_cnt + _boxData.used_cnt + quantity >= _boxData.cnt)
        {
            soldOutPanel.SetActive(true);
            canPurchase = false;
            DisableButtons();
            if (quatityText != null)
            {
                quatityText.enabled = false;
            }
        }
        else if (!userModel.on_boarding.Equals(0) && plus != null && minus != null && quatityText != null) //to give blurr for new user in coins option
        {
            quantity = 1;
            quatityText.text = "1";
            if (purchaseType == PurchaseType.Coins)
            {
                plus.interactable = true;
                minus.interactable = true;
                popup.SetActive(false);
                // Compares against the userModel snapshot from SetData or Start. The local coin
                // deduction made after the purchase is not part of it.
                if (userModel.score.coins < _boxData.price * quantity)
                {

                    popup.SetActive(true);
                    plus.interactable = false;
                    popupText.text = LocalizationManager.Instance.GetText("NoEnoughCoinsToBuyBoxes").ToUpper();
                }
            }
        }
    }


    /// <summary>
    /// Reads the current balance and level, then fires a "Box" event with the given status. A
    /// "Success" also logs the PurchasedBoxes activity, and an in-app success also fires a
    /// "Purchase" event.
    /// </summary>
    void BoxPurchaseAnalytics(string status)
    {
        scoreCoins = gameManager.dataHandler.GetLatestUserDetails().score.coins;
        int newUserLevel = gameManager.dataHandler.GetLatestUserDetails().score.level;
        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("StoreDrivenFrom", _drivenFrom);
        properties.Add("BoxName", _boxData.nm);
        properties.Add("Qty", 1);
        properties.Add("Price", _boxData.price);
        properties.Add("CurrentLevel", newUserLevel);
        properties.Add("isOfferedBox", _boxData.on_offer);
        properties.Add("Status", status);
        properties.Add("isGuestUser", (!GameManager.getInstance().IsRegisteredUser()).ToString());
        properties.Add("quantity", this.quantity);
        properties.Add("CoinBalance", scoreCoins);
        AnalyticsManager.FireAnalyticsEvent("Box", properties);

        if (status.Equals("Success"))
        {
            AnalyticsManager.FireActivity("PurchasedBoxes");

            if (purchaseType == PurchaseType.IAP)
            {
                properties = new Dictionary<string, object>();
                properties.Add("StoreDrivenFrom", _drivenFrom);
                properties.Add("ProductType", "Box");
                properties.Add("ProductName", _boxData.nm);
                properties.Add("Price", _boxData.price);
                properties.Add("CoinBalance", scoreCoins);
                properties.Add("isGuestUser", (!GameManager.getInstance().IsRegisteredUser()).ToString());
                AnalyticsManager.FireAnalyticsEvent("Purchase", properties);
            }
        }
    }

    /// <summary>
    /// Example with 5 packs per box and plenty of stock: quantity goes 1→2→3→4. At 4, 4 × 5 = 20 is
    /// not below MaxQuantity, so the next tap is refused with the maximum-limit popup.
    /// </summary>
    public void OnPlusAction()
    {

        if (remainingBoxs > 0 && quantity < remainingBoxs && quantity * totalPackInBox < MaxQuantity)
        {
            quantity++;
            quatityText.rectTransform.DOPunchScale(new Vector3(1, 1, 0), 0.15f, 1, 1f);

            // Shows the coin popup and disables plus as soon as the new total is no longer
            // affordable.
            if (userModel.score.coins < _boxData.price * quantity)
            {
                popup.SetActive(true);
                plus.interactable = false;
                popupText.text = LocalizationManager.Instance.GetText("NoEnoughCoinsToBuyBoxes").ToUpper();
            }
            if (minus.interactable.Equals(false))
            {
                minus.interactable = true;
            }


        }
        else
        {
            // The pack cap is checked before the stock limit, so when both apply, the
            // maximum-limit message is the one shown.
            if (quantity * totalPackInBox >= MaxQuantity)
            {
                popup.SetActive(true);
                popupText.text = LocalizationManager.Instance.GetText("maximumPurchaselimit") + " " + quantity + " " + LocalizationManager.Instance.GetText("Boxes").ToUpper() + ".";
            }
            else if (quantity >= remainingBoxs)
            {
                popup.SetActive(true);
                popupText.text = LocalizationManager.Instance.GetText("Requiredquantityof").ToUpper() + " " + LocalizationManager.Instance.GetText("Boxes").ToUpper() + LocalizationManager.Instance.GetText("isnotavailable").ToUpper() + ".";
            }

            // Every refused step leaves plus disabled until minus or SetData turns it back on.
            plus.interactable = false;
        }
        quatityText.text = quantity.ToString();


    }


    /// <summary>
    /// Steps quantity down by one but never below 1. Each step turns plus back on, and the coin
    /// popup hides once the smaller total is affordable.
    /// </summary>
    public void OnMinusAction()
    {
        if (remainingBoxs > 0 && quantity > 1)
        {
            quantity--;
            quatityText.rectTransform.DOPunchScale(new Vector3(1, 1, 0), 0.15f, 1, 1f);

            if (plus.interactable.Equals(false))
            {
                plus.interactable = true;
            }
            if (userModel.score.coins >= _boxData.price * quantity && quantity != 0)
            {
                popup.SetActive(false);
                plus.interactable = true;
            }

        }
        else
        {
            minus.interactable = false;
        }
        // At quantity 1, minus is disabled whichever branch ran.
        if(quantity == 1)
        {
            minus.interactable = false;
        }
        quatityText.text = quantity.ToString();

    }
}

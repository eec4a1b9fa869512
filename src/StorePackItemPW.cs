/*
 * Drives one cell of the pack store list. SetData fills the labels, price, offer, sold-out and VIP
 * text from a PackDetail, and for a zero-price coin pack it starts a countdown Timer that Update
 * polls every frame to decide whether the free pack can be claimed. Taps go either to buyFreepack
 * or to a confirmation alert that buys through in-app purchase or coins, and API callbacks are
 * queued onto the main thread before they touch UI. A paid purchase ends in PurchaseSuccess, whose
 * popup leads to the pack animation, the card view and pack-status updates. Shared state
 * (_packData, purchaseType, ts, the timer, the purchase flags) is set by SetData, so SetData must
 * run before any buy, flip or Update path.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0114,0108
using DG.Tweening;
using frame8.ScrollRectItemsAdapter.MultiplePrefabsExample;

/// <summary>
/// A recyclable cell: all visible state is rebuilt from the PackDetail passed to SetData, and the
/// flip state is written back into that PackDetail so a reused cell shows the same face.
/// </summary>
public class StorePackItemPW : TableViewCell
{
   public PackwarStoreView packwarStoreView;
   public Text packName, cardCountText, coinPurchaseValueText, pricePurchaseValueText, longDescriptionText, descriptionText;
   public GameObject coinPanel;
   public GameObject offerPanel;
   public GameObject oneTimeofferPanel;
   public GameObject soldOutPanel;
   public GameObject flipObject;
   public GameObject flipBackObject;
   public GameObject freePack;
   public GameObject freePackTimer;
   public Text timeDisplayText;
   public Text offerTag;
   public Animator flipAnimator;
   public Text vipText;
   public GameObject vipBonusImage;
   public GameObject highlight, shineObject;
   /// <summary>
   /// Set in SetData from price_typ: 1 means Coins, any other value means IAP. It later picks the
   /// payment path and the isIAP flag passed to the popups.
   /// </summary>
   PurchaseType purchaseType;
   /// <summary>
   /// Cleared when the pack counts as sold out (SetStatus, CheckForSoldCondition). While false,
   /// BuyButtonAction returns before any alert is shown.
   /// </summary>
   bool canPurchase = true;
   /// <summary>
   /// Never changed in this class, so every purchase, coin deduction and price check uses a
   /// quantity of 1.
   /// </summary>
   int quantity = 1;
   PackDetail _packData;

   string _drivenFrom,vipAccessText_Localised;
   UserDetailsResponseModel userModel;
   GameManager gameManager;
   public RemoteImageBehaviour itemIconImage, itemFrameImage;

   /// <summary>
   /// Countdown created in SetData only for zero-price coin packs. Update and OnDisable read it,
   /// and Update assumes it exists whenever the pack price is 0.
   /// </summary>
   private Timer freePackTime;
   /// <summary>
   /// ts is the time left until the free pack, computed in SetData. BuyButtonAction reads it again
   /// to block paid buys while the tutorial waits on a ready free pack.
   /// </summary>
   private TimeSpan ts, tsActive;
   public double serverTimeStamp;
   public double startTime;
        
   /// <summary>
   /// Filled in OnEnable and after a free claim. SetData reads its pft value, so OnEnable must have
   /// run before SetData.
   /// </summary>
   UserDetailsResponseModel userDetails;
   bool isFreePack = false;
   bool tutorialCheck = false;

   bool isFlipped = false;
   /// <summary>
   /// Updated every frame by Update: true once the timer has run out, false while it still counts.
   /// buyFreepack does nothing while it is false.
   /// </summary>
   bool canPurchageFree = true;

   int scoreCoins;

   /// <summary>
   /// Both values are whole Unix seconds, rounded and converted the same way, and the result is
   /// startTime minus serverTimeStamp. Example: startTime 1000 and serverTimeStamp 400 give 600
   /// seconds left; a start earlier than the server time gives a negative span, meaning the pack is
   /// already available.
   /// </summary>
   public TimeSpan RemainingTime
   {
      get
      {
         double timestampInSeconds = Math.Round(serverTimeStamp);
         var serverTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(timestampInSeconds).ToLocalTime();

         double startTimestampInSeconds = Math.Round(startTime);
         var StartTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(startTimestampInSeconds).ToLocalTime();

         TimeSpan ts = StartTime - serverTime;
         return ts;
      }
   }

   void Start()
   {
      DOTween.Init();
      gameManager = GameManager.getInstance();
   }

   /// <summary>
   /// Switches off GameManager counting while the cell is visible and caches the latest user
   /// details that SetData needs.
   /// </summary>
   void OnEnable()
   {
      GameManager.getInstance().startCounting = false;
      userDetails = GameManager.getInstance().dataHandler.GetLatestUserDetails();
   }

   /// <summary>
   /// Hands counting back to GameManager when the cell is hidden while the free-pack timer is still
   /// at or above zero. Cells without a timer (paid packs) leave the flag alone.
   /// </summary>
   void OnDisable()
   {
      if (freePackTime == null)
      {
         return;
      }
      if (freePackTime.currenttime >= 0)
      {
         gameManager.startCounting = true;
      }
   }

   /// <summary>
   /// Can be called again on a recycled cell, so every panel is set explicitly to on or off rather
   /// than only switched on. serTimeStamp is the server time in Unix seconds, used for the
   /// free-pack countdown. Images load only when isOnBoarding is true.
   /// </summary>
   public void SetData(PackDetail packsData, string drivenFrom, ISelectCell iSelectCell, long serTimeStamp, bool isOnBoarding = false)
    {
        gameManager = GameManager.getInstance();
        userModel = gameManager.dataHandler.GetLatestUserDetails();
        this.iSelectCell = iSelectCell;
        _drivenFrom = drivenFrom;
        /* Start of Change Name - Dont Delete this comment - Do not remove or delete */
        _packData = packsData;
        this.packName.text = _packData.nm;
        this.cardCountText.text = _packData.no_of_cards.ToString();
        // Short text keeps at most 35 characters, cut back to the last space and followed by
        // "...". Example: a 50-character text with its last space within the first 35 at index 30
        // shows 30 characters plus "...". With no space in that span, including an empty text, the
        // full text is shown. desc must not be null.
        string desc = _packData.desc;
        int limit = desc.Length <= 35 ? desc.Length : 35;
        string shortText = desc.Substring(0, limit);
        int lastIndex = shortText.LastIndexOf(' ');
        if (lastIndex != -1)
        {
            string shorerText1 = shortText.Substring(0, lastIndex);
            this.descriptionText.text = shorerText1 + "...";
        }
        else
        {
            this.descriptionText.text = desc;
        }
        this.longDescriptionText.text = _packData.l_desc;
        if (_packData.price_typ == 1)
        {
            this.purchaseType = PurchaseType.Coins;
            this.pricePurchaseValueText.gameObject.SetActive(false);
            this.coinPurchaseValueText.text = _packData.price.ToString();

            // Remaining time is the gap between the user's pft stamp and the server time, reduced
            // by gameManager.elapsedTime seconds. Example: 600 s gap and 100 s elapsed leave 500
            // s.
            startTime = userDetails.pft;
            serverTimeStamp = serTimeStamp;
            ts = RemainingTime;
            ts = ts.Subtract(TimeSpan.FromSeconds(gameManager.elapsedTime));
            if (_packData.price == 0)
            {
                isFreePack = true;
                // When the pack tutorial is active and the free pack is ready, this cell gets its
                // own Canvas with override sorting (order 3) so it draws above the tutorial
                // overlay. The added GraphicRaycaster is what lets that nested canvas still
                // receive clicks.
                tutorialCheck = CardsBattle.instance.tutorial.ShowTutorialPackBattle();
                if (tutorialCheck && ts.TotalSeconds <= 0)
                {
                    CardsBattle.instance.tutorial.ShowTutorial(TutorialState.PackSelect);
                    Canvas canvasCmp = gameObject.AddComponent<Canvas>();
                    canvasCmp.overrideSorting = true;
                    canvasCmp.sortingOrder = 3;
                    gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
                }
                // Destroys the timer from an earlier SetData call so a recycled cell never keeps
                // two countdowns running.
                if (freePackTime != null)
                {
                    freePackTime.DestroyTime();
                }

                freePackTime = Timer.Createtimer((float)ts.TotalSeconds, null, string.Empty, false);
                if (freePackTime.currenttime >= 0)
                {
                    CardsBattle.instance.tutorial.tutorialComplete();
                }
                timeDisplayText.text = Mathf.CeilToInt(freePackTime.currenttime).ToString();
                timeDisplayText.text = freePackTime.GetFormatedText();
                timeDisplayText.color = Color.white;
                // The label ends as the localized "FREE" here; Update replaces it with the
                // countdown text while the timer is above zero.
                timeDisplayText.text = LocalizationManager.Instance.GetText("Free").ToUpper();

                freePack.SetActive(true);
                // The parent Image is hidden for free packs and shown again in the paid branch
                // below, because recycled cells can switch between the two.
                freePack.transform.parent.GetComponent<Image>().enabled = false;
                coinPanel.SetActive(false);
            }
            else
            {
                coinPurchaseValueText.text = _packData.price.ToString();
                coinPanel.SetActive(true);
                freePack.SetActive(false);
                freePack.transform.parent.GetComponent<Image>().enabled = true;
                Color32 orangeColor = new Color32(243, 104, 8, 255);
                timeDisplayText.color = orangeColor;
                timeDisplayText.text = LocalizationManager.Instance.GetText("BuyNow").ToUpper();
                freePackTimer.SetActive(false);
                isFreePack = false;
            }
            //For Non Vip Modal Pop up.
            if (vipBonusImage != null)
            {
                vipBonusImage.SetActive(false);
            }
        }
        // Every price_typ other than 1 is treated as an in-app purchase.
        if (_packData.price_typ != 1)
        {
            this.purchaseType = PurchaseType.IAP;
            // Uses the store's formatted price when the product is known; otherwise shows "$"
            // followed by the raw price from the pack data.
            InAppPurchaseModel product = InAppPurchase.Instance.GetProduct(_packData.app_bndl_id);

            if (product != null)
            {
                this.pricePurchaseValueText.text = product.price;
            }
            else
            {
                this.pricePurchaseValueText.text = "$" + _packData.price;
            }

            this.pricePurchaseValueText.gameObject.SetActive(true);
            this.coinPanel.SetActive(false);

            //For Vip Modal Pop up.
            if (vipBonusImage != null)
            {
                vipBonusImage.SetActive(true);
                // duration is in hours. From 1 to 23 it is shown as hours: with a bonus, the
                // localized template has "@" replaced by the hours and "#" by the percent, so 12
                // hours and 10 become "12" and "10%".
                if (_packData.duration > 0 && _packData.duration < 24)
                {
                    if (_packData.bonus_percentage > 0)
                    {
                        vipAccessText_Localised = LocalizationManager.Instance.GetText("VIPAccessWithHoursAndCoins").ToUpper();
                        vipText.text = vipAccessText_Localised.Replace("@", _packData.duration.ToString()).Replace("#", _packData.bonus_percentage.ToString() + "%");
                    }
                    else
                    {
                        vipText.text = LocalizationManager.Instance.GetText("VipAccessFor") + " " + "<color=#FFE673FF> " + _packData.duration + LocalizationManager.Instance.GetText("Hours") + "</color>";
                    }
                }
                else
                {
                    // From 24 hours up, the text shows days as duration / 24. For example 48 gives
                    // 2 with the "Days" text, and 24 gives 1 with "Day". Zero or negative
                    // durations hide the VIP bonus image.
                    if (_packData.duration >= 24)
                    {
                        if (_packData.duration / 24 > 1)
                        {
                            if (_packData.bonus_percentage > 0)
                            {
                                vipText.text = LocalizationManager.Instance.GetText("VipAccessFor") + " " + "<color=#FFE673FF> " + (_packData.duration / 24) + " " + LocalizationManager.Instance.GetText("Days") + "</color>" + "& " + LocalizationManager.Instance.GetText("Get") + "<color=#FFE673FF> " + _packData.bonus_percentage + "% " + "</color> " + LocalizationManager.Instance.GetText("MoreCoins");
                            }
                            else
                            {
                                vipText.text = LocalizationManager.Instance.GetText("VipAccessFor") + " " + "<color=#FFE673FF> " + (_packData.duration / 24) + " " + LocalizationManager.Instance.GetText("Days") + "</color>";
                            }
                        }
                        else
                        {
                            if (_packData.bonus_percentage > 0)
                            {
                                vipText.text = LocalizationManager.Instance.GetText("VipAccessFor") + " " + "<color=#FFE673FF> " + (_packData.duration / 24) + LocalizationManager.Instance.GetText("Day") + "</color>" + "& " + LocalizationManager.Instance.GetText("Get") + "<color=#FFE673FF> " + _packData.bonus_percentage + "% " + "</color> " + LocalizationManager.Instance.GetText("MoreCoins");
                            }
                            else
                            {
                                vipText.text = LocalizationManager.Instance.GetText("VipAccessFor") + " " + "<color=#FFE673FF> " + (_packData.duration / 24) + LocalizationManager.Instance.GetText("Day") + "</color>";
                            }
                        }
                    }
                    else
                    {
                        vipBonusImage.SetActive(false);
                    }
                }
            }
        }

        // Both panels are switched on first and then set from the on_offer and one_time_per_user
        // flags, so their final state always follows the pack data.
        offerPanel.SetActive(true);
        oneTimeofferPanel.SetActive(true);

        if (_packData.on_offer == 1)
        {
            offerPanel.SetActive(true);
        }
        else
        {
            offerPanel.SetActive(false);
        }
        if (_packData.one_time_per_user == true)
        {
            oneTimeofferPanel.SetActive(true);
        }
        else
        {
            oneTimeofferPanel.SetActive(false);
        }

        // The pack counts as sold out once sold plus used reaches the stock. Example: cnt 5,
        // sold_cnt 3 and used_cnt 2 give 5 >= 5, so the sold-out panel shows and buying is
        // blocked.
        if (_packData.sold_cnt + _packData.used_cnt >= _packData.cnt)
        {
            SetStatus(false);
        }
        else
        {
            SetStatus(true);
        }

        // Restores the face stored in the PackDetail so a recycled cell shows the side the user
        // last flipped to, without running the animation.
        isFlipped = _packData.isFlipped;
        if (_packData.isFlipped == true)
        {
            flipObject.SetActive(false);
            flipBackObject.SetActive(true);
        }
        else
        {
            flipObject.SetActive(true);
            flipBackObject.SetActive(false);
        }

        if (isOnBoarding)
        {           
            itemFrameImage.Load(_packData.a_shp_img, true, (fromCache, success) => { }, null);
            itemIconImage.Load(_packData.a_bnr_img, true, (fromCache, success) => { }, null);
        }

        /* End of Change Name - Dont Delete this comment - Do not remove or delete */
        if (highlight != null)
        {
            highlight.SetActive(packsData.isHighlight);
        }
        // The shine effect always starts off after a data refresh.
        shineObject.SetActive(false);
    }


   /// <summary>
   /// Claims the zero-price pack after a confirmation alert. The spinner covers only the alert
   /// setup and is stopped at the end of this method, before the user answers. The pack tutorial is
   /// hidden while the alert is open and shown again on Cancel.
   /// </summary>
   public void buyFreepack()
   {
      // Blocks the claim until Update has seen the free-pack timer reach zero.
      if (!canPurchageFree)
      {
         return;
      }

      gameManager.startLoadingSpinner(gameManager.sceneHandler.topCanvas.transform);
      if (CardsBattle.instance.tutorial.ShowTutorialPackBattle())
      {
         CardsBattle.instance.tutorial.DisableTutorial();
      }

      JSONObject parameters = new JSONObject();
      JSONObject attributeData = new JSONObject();
      attributeData.AddField("item_id", this._packData._id);
      attributeData.AddField("type", "pack");
      attributeData.AddField("quantity", quantity);

      AlertModel alertModel = new AlertModel();
      alertModel.alertType = AlertType.Confirmation;
      alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Cancel").ToUpper());
      alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Proceed").ToUpper());

      parameters.AddField(UserRequestKeys.attributes, attributeData);

      alertModel.buttonTapped = ((bool isYesButtonPressed) =>
      {
         if (isYesButtonPressed)
         {
            // On success the new pack is added to the local pack list, the view switches to tab 1,
            // the battle connection starts and the store object is destroyed. User details are
            // then re-fetched so the next pft stamp is cached.
            gameManager.apiHandler.freeBattlePack(true, parameters.ToString(), (isSuccess, cards, pack_info, response) =>
            {
               UnityMainThreadDispatcher.Instance().Enqueue(() =>
               {
                  if (isSuccess)
                  {
                     GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
                     GameManager.getInstance().packWarPacks.Add(pack_info);
                     PackwarsViewController.instance.SwitchTab(1);
                     CardsBattle.instance.Connect(true);
                     if (PackwarsViewController.instance.store != null)
                     {
                        UnityEngine.Object.Destroy(PackwarsViewController.instance.store);
                     }
                     PackPurchaseAnalytics("Success", true);

                     GameManager.getInstance().dataHandler.GetUpdatedUserDetails(false, (details =>
                     {
                           if (details != null)
                           {
                              userDetails = details;
                           }

                     }));
                  }
                  else
                  {
                     PackPurchaseAnalytics("Fail", true);
                  }
               });
            });
         }
         else
         {
            PackPurchaseAnalytics("Cancel", true);
            gameManager.stopLoadingSpinner();
            if (CardsBattle.instance.tutorial.ShowTutorialPackBattle())
            {
               CardsBattle.instance.tutorial.ShowTutorial(TutorialState.PackSelect);
            }
         }
      });
      alertModel.description = LocalizationManager.Instance.GetText("AboutToBuyFreePack");
      alertModel.title = LocalizationManager.Instance.GetText("BuyPack").ToUpper();
      alertModel.path = "Prefabs/Alerts/StoreAlertView";
      UIManager.Instance.alertViewController.CreateAlert(alertModel);
      gameManager.stopLoadingSpinner();
   }

   /// <summary>
   /// Entry point for the cell's buy button. It refreshes the user model and the tutorial state
   /// first, because the coin check and the tutorial guard below read them.
   /// </summary>
   public void BuyButtonAction()
   {
      userModel = gameManager.dataHandler.GetLatestUserDetails();
      if (CardsBattle.instance.tutorial != null)
      {
         tutorialCheck = CardsBattle.instance.tutorial.ShowTutorialPackBattle();
      }
      gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
      if (!canPurchase)
      {
         return;
      }

      //if free pack
      if (_packData.nm.Contains("FREE") || isFreePack)
      {
         buyFreepack();
      }
      else
      {
         // While the pack tutorial is active and the free pack is ready, paid packs ignore taps so
         // the user is steered to the free one.
         if (tutorialCheck && ts.TotalSeconds <= 0)
         {
            return;
         }
         else
         {
            AlertModel playAgainModel = new AlertModel();
            playAgainModel.alertType = AlertType.Confirmation;
            playAgainModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Cancel").ToUpper());
            playAgainModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Proceed").ToUpper());

            playAgainModel.buttonTapped = ((bool isYesButtonPressed) =>
            {
               if (isYesButtonPressed)
               {
                  gameManager.startLoadingSpinner(gameManager.sceneHandler.topCanvas.transform);
                  if (this.purchaseType == PurchaseType.IAP)
                  {
                     // The IAP response is parsed as a PackPurchaseResponse. VIP length is passed
                     // as exp_at minus start_at; for example start 1000 and exp 4600 give 3600.
                     InAppPurchase.Instance.PurchaseProduct(_packData.app_bndl_id, _packData.pId, (isSuccess, response) =>
                     {
                        if (isSuccess)
                        {
                           PackPurchaseResponse responseModel = JsonUtility.FromJson<PackPurchaseResponse>(response);
                           PurchaseSuccess(responseModel.data.cards, responseModel.data.pack_info, responseModel.data.pack_ids, responseModel.data.user_info.exp_at - responseModel.data.user_info.start_at);

                        }
                        else
                        {
                           PackPurchaseAnalytics("Fail");
                        }
                        gameManager.stopLoadingSpinner();
                     }, true);
                  }
                  else if (userModel.score.coins >= _packData.price * quantity)
                  {
                     JSONObject parameters = new JSONObject();
                     JSONObject attributeData = new JSONObject();
                     attributeData.AddField("item_id", this._packData._id);
                     attributeData.AddField("type", "pack");
                     attributeData.AddField("quantity", quantity);

                     parameters.AddField(UserRequestKeys.attributes, attributeData);

                     gameManager.apiHandler.PurchasePackWithCoins(true, parameters.ToString(), (isSuccess, cards, pack_info, response) =>
                     {
                        UnityMainThreadDispatcher.Instance().Enqueue(() =>
                        {
                           if (isSuccess)
                           {
                              // After the server confirms, the price is subtracted from the local
                              // coin score, so the shown balance drops without waiting for a
                              // refresh. Coin packs pass 0 as the VIP expiry.
                              gameManager.dataHandler.AddLocalUserScore(ScoreType.Coins, -(int)_packData.price * quantity, false);
                              PurchaseSuccess(cards, pack_info, response.data.pack_ids, 0);
                           }
                           else
                           {
                              PackPurchaseAnalytics("Fail");
                           }
                           gameManager.stopLoadingSpinner();
                        });
                     });
                  }
                  else
                  {
                     gameManager.stopLoadingSpinner();
                     UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("insufficientcoins"), LocalizationManager.Instance.GetText("DontHaveEnoughMoney") + "!", AlertType.YesOrNo, new List<string>() { LocalizationManager.Instance.GetText("Ok").ToUpper() }, (buttonAction) =>
                     {
                     });
                  }
               }
               else
               {
                  PackPurchaseAnalytics("Cancel");
               }
            });
            // The alert text uses the coin amount, a free wording for zero-price coin packs, or
            // the store's local price for IAP packs, falling back to "$ " and the raw price when
            // the store has none.
            if (_packData.price_typ == 1)
            {
               if (_packData.price > 0)
               {
                  playAgainModel.description = string.Format(LocalizationManager.Instance.GetText("youareabouttobuy") + "\"{0}\"" + LocalizationManager.Instance.GetText("for") + "\n{1}" + LocalizationManager.Instance.GetText("Coins") + ".", _packData.nm, (_packData.price * quantity).ToString());
               }
               else
               {
                  playAgainModel.description = string.Format(LocalizationManager.Instance.GetText("youareabouttobuy") + "\"{0}\"" + LocalizationManager.Instance.GetText("forfree"), _packData.nm);
               }
            }
            else
            {
               string localPrice, defaultPrice;
               defaultPrice = "$ " + _packData.price;
               localPrice = InAppPurchase.Instance.GetLocalPrice(_packData.app_bndl_id);
               if (!string.IsNullOrEmpty(localPrice))
               {
                  defaultPrice = localPrice;
               }
               else
               {
                  defaultPrice = "$ " + _packData.price;
               }
               playAgainModel.description = string.Format(LocalizationManager.Instance.GetText("youareabouttobuy") + "\"{0}\"" + LocalizationManager.Instance.GetText("for") + "\n{1}.", _packData.nm, defaultPrice);
            }
            playAgainModel.title = LocalizationManager.Instance.GetText("BuyPack").ToUpper();
            playAgainModel.path = "Prefabs/Alerts/StoreAlertView";
            UIManager.Instance.alertViewController.CreateAlert(playAgainModel);
         }
      }
   }

   /// <summary>
   /// Shows the purchase popup and, straight away, marks the cell sold out if this purchase used
   /// the last stock and logs a successful purchase. The popup callback then handles the user's
   /// choice: 0 closes, 1 runs the pack-moving animation, 2 opens the card list and sets the pack
   /// status on the server.
   /// </summary>
   void PurchaseSuccess(List<Card> cards, PackDetail purchasedPack, List<string> pack_ids, int expireTime)
   {
      GameObject popUpObject = Instantiate(Resources.Load("Prefabs/Store/StorePurchasePopUp"), UIManager.Instance.UINatigationController.topPanel.transform, false) as GameObject;
      popUpObject.GetComponent<PurchaseSuccessPopUp>().SetData(0, 3, (option, purchasedQuantity) =>
      {
         switch (option)
         {
            case 0:
               //Hide
               break;
            case 1:
               //Open Later
               ShowPackMovingAnimation(purchasedPack, expireTime, purchasedQuantity);
               break;
            case 2:
               bool isIAP = false;
               if (this.purchaseType == PurchaseType.IAP)
               {
                  isIAP = true;
               }
               // Opening now builds the card list immediately. The pack status update to 1 then
               // adds the returned cards and the purchased quantity to the local scores and
               // applies VIP with the expiry passed in.
               GameObject consolidatedCardsView = Instantiate(Resources.Load("Prefabs/Store/ConsolidatedView"), gameManager.sceneHandler.topCanvas.transform, false) as GameObject;
               consolidatedCardsView.transform.Find("ConsolidatedCardTableView").GetComponent<ConsolidatedCardsView>().SetData(cards, isIAP, expireTime, "YourCards", null);
               gameManager.apiHandler.UpdatePackStatusForPackId(true, 1, pack_ids, (isSuccess, purchasedCards) =>
               {
                  UnityMainThreadDispatcher.Instance().Enqueue(() =>
                  {
                     GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Cards, purchasedCards.Count, true);
                     GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Packs, purchasedQuantity, true);
                     GameManager.getInstance().EnableVIP(isIAP, expireTime);
                  });
               });

               break;
         }
      }, quantity, true, purchasedPack);
      CheckForSoldCondition();
      PackPurchaseAnalytics("Success");
   }

   /// <summary>
   /// Plays the "Later" pack animation without cards. Cached top and bottom images keyed by
   /// pack_real_id are deleted first so DownloadFile writes fresh copies, and the top image is
   /// fetched only after the bottom one has arrived, so both sprites exist when LoadAnimation runs.
   /// </summary>
   void ShowPackMovingAnimation(PackDetail purchasedPack, int expireTime, int purchasedQuantity)
   {
      if (System.IO.File.Exists(Application.temporaryCachePath + "/PackImages/" + purchasedPack.pack_real_id + "_b"))
      {
         System.IO.File.Delete(Application.temporaryCachePath + "/PackImages/" + purchasedPack.pack_real_id + "_b");
      }
      if (System.IO.File.Exists(Application.temporaryCachePath + "/PackImages/" + purchasedPack.pack_real_id + "_t"))
      {
         System.IO.File.Delete(Application.temporaryCachePath + "/PackImages/" + purchasedPack.pack_real_id + "_t");
      }
      gameManager.startLoadingSpinner(gameManager.sceneHandler.topCanvas.transform);
      Sprite bottomSprite = new Sprite();
      Sprite topSprite = new Sprite();
      gameManager.DownloadFile(purchasedPack.a_btm_img, Application.temporaryCachePath + "/PackImages", purchasedPack.pack_real_id + "_b", QueuePriority.VeryHigh, null, (sprite) =>
      {
         bottomSprite = sprite;

         gameManager.DownloadFile(purchasedPack.a_tp_img, Application.temporaryCachePath + "/PackImages", purchasedPack.pack_real_id + "_t", QueuePriority.VeryHigh, null, (stripSprite) =>
         {
            topSprite = stripSprite;
            LoadAnimation(bottomSprite, topSprite, null, "Later", expireTime, purchasedQuantity);
            GameManager.getInstance().soundManager.PlaySound(ESoundEffect.packs_card_to_inventory);
         });
      });
   }

   /// <summary>
   /// Same chain as ShowPackMovingAnimation but keyed by _id and with the "Purchase" trigger. It
   /// also queues each card image into the PackCards cache at High priority, below the VeryHigh
   /// pack images.
   /// </summary>
   void ShowPackAnimation(List<Card> cards, PackDetail purchasedPack, int expireTime, int purchasedQuantity)
   {
      if (System.IO.File.Exists(Application.temporaryCachePath + "/PackImages/" + purchasedPack._id + "_b"))
      {
         System.IO.File.Delete(Application.temporaryCachePath + "/PackImages/" + purchasedPack._id + "_b");
      }
      if (System.IO.File.Exists(Application.temporaryCachePath + "/PackImages/" + purchasedPack._id + "_t"))
      {
         System.IO.File.Delete(Application.temporaryCachePath + "/PackImages/" + purchasedPack._id + "_t");
      }
      gameManager.startLoadingSpinner(gameManager.sceneHandler.topCanvas.transform);
      for (int i = 0; i < cards.Count; i++)
      {
         gameManager.DownloadFile(cards[i].img, Application.temporaryCachePath + "/PackCards", Path.GetFileName(cards[i].img), QueuePriority.High, null, null);
         Resources.UnloadUnusedAssets();
         System.GC.Collect();
      }
      Sprite bottomSprite = new Sprite();
      Sprite topSprite = new Sprite();
      gameManager.DownloadFile(purchasedPack.a_btm_img, Application.temporaryCachePath + "/PackImages", purchasedPack._id + "_b", QueuePriority.VeryHigh, null, (sprite) =>
      {
         bottomSprite = sprite;

         gameManager.DownloadFile(purchasedPack.a_tp_img, Application.temporaryCachePath + "/PackImages", purchasedPack._id + "_t", QueuePriority.VeryHigh, null, (stripSprite) =>
         {
            topSprite = stripSprite;
            LoadAnimation(bottomSprite, topSprite, cards, "Purchase", expireTime, purchasedQuantity);
         });
      });
   }
   /// <summary>
   /// Ends the spinner started by the two animation methods and spawns the animation prefab.
   /// UpdatePackCountWithDelay is invoked by its name as a string 3 seconds later, so renaming that
   /// method stops the badge update without any compile error.
   /// </summary>
   void LoadAnimation(Sprite bottomSprite, Sprite topSprite, List<Card> cards, string trigger, int expireTime, int purchasedQuantity)
   {
      bool isIAP = false;
      if (this.purchaseType == PurchaseType.IAP)
      {
         isIAP = true;
      }
      gameManager.stopLoadingSpinner();
      GameObject StorePackAnimSet = Instantiate(Resources.Load("Prefabs/Store/StorePackAnimSet"), gameManager.sceneHandler.topCanvas.transform, false) as GameObject;
      StorePackAnimationHandler anim = StorePackAnimSet.GetComponent<StorePackAnimationHandler>();
      anim.SetPackImages(bottomSprite, topSprite, cards, trigger, isIAP, expireTime, purchasedQuantity);
      /* Start of Change Name - Dont Delete this comment - Do not remove or delete */
      Invoke("UpdatePackCountWithDelay", 3);
      /* End of Change Name - Dont Delete this comment - Do not remove or delete */
   }

   /* Start of Change Name - Dont Delete this comment - Do not remove or delete */
   void UpdatePackCountWithDelay()
   {
      // Raises the store badge by one for the newly stored pack.
      packwarStoreView.SetBadge(packwarStoreView.badgeCount + 1);
   }
   /* End of Change Name - Dont Delete this comment - Do not remove or delete */

   public void FlipButtonAction()
   {
      // A flipped card always flips back. Otherwise, during onboarding (on_boarding not 0) every
      // sibling cell is flipped back first, so at most one card shows its back. That loop expects
      // each child of the grandparent to hold a StorePackItemPW on its first child.
      if (isFlipped)
      {
         isFlipped = false;
         flipAnimator.SetTrigger("FlipBack");
      }
      else
      {
         if (gameManager.dataHandler.GetLatestUserDetails().on_boarding.Equals(0))
         {
            FlipBack();
         }
         else
         {
            for (int i = 0; i < transform.parent.parent.childCount; i++)
            {
               transform.parent.parent.GetChild(i).GetChild(0).GetComponent<StorePackItemPW>().FlipBack();
            }
         }
         isFlipped = true;
         flipAnimator.SetTrigger("Flip");
      }
      // Stores the new face in the shared PackDetail; SetData reads it when the cell is reused.
      _packData.isFlipped = isFlipped;
   }

   /// <summary>
   /// Called on sibling cells. It only triggers the animation when the card is flipped, but always
   /// writes the flag back.
   /// </summary>
   public void FlipBack()
   {
      if (isFlipped)
      {
         isFlipped = false;
         flipAnimator.SetTrigger("FlipBack");
      }
      _packData.isFlipped = isFlipped;
   }

   /// <summary>
   /// Animation event handlers: the two faces swap partway through the clip rather than on the tap.
   /// The method names must match the events in the flip clips.
   /// </summary>
   public void OnFlipAnimEvent()
   {
      flipObject.SetActive(false);
      flipBackObject.SetActive(true);
   }

   public void OnFlipBackAnimEvent()
   {
      flipObject.SetActive(true);
      flipBackObject.SetActive(false);
   }


   /// <summary>
   /// Onboarding purchase, run as a coroutine. It waits for the onboarding view's PackItemAction
   /// before buying with coins, and its request has no quantity field. On success it advances the
   /// onboarding step on the server and, only if that update succeeds, marks the pack status and
   /// plays the purchase animation. LoadAnimation stops the spinner at the end of that chain.
   /// </summary>
   IEnumerator BuyOnboardingPack()
   {
      gameManager.startLoadingSpinner(gameManager.sceneHandler.topCanvas.transform);
      OnBoardingView view = FindObjectOfType<OnBoardingView>();
      yield return StartCoroutine(view.PackItemAction());
      JSONObject parameters = new JSONObject();
      JSONObject attributeData = new JSONObject();
      attributeData.AddField("item_id", this._packData._id);
      attributeData.AddField("type", "pack");

      parameters.AddField(UserRequestKeys.attributes, attributeData);

      gameManager.apiHandler.PurchasePackWithCoins(true, parameters.ToString(), (isSuccess, cards, pack_info, response) =>
      {
         UnityMainThreadDispatcher.Instance().Enqueue(() =>
         {
            if (isSuccess)
            {
               view.go_BubbleGuide.SetActive(false);
               gameManager.dataHandler.AddLocalUserScore(ScoreType.Coins, -(int)_packData.price * quantity, true);
               // The next step is the view's current count plus one. Example: step 2 is sent as
               // "3", together with source "Social" or otherwise "Guest".
               int onboardingStep = FindObjectOfType<OnBoardingView>().GetStepCount();
               onboardingStep++;
               Dictionary<string, string> updateUserParams = new Dictionary<string, string>();
               JSONObject attributes = new JSONObject();
               attributes.AddField(UserDetailsRequestKeys.on_boarding_step_count, onboardingStep.ToString());
               if (gameManager.dataHandler.GetLatestUserDetails().source == "Social")
               {
                  attributes.AddField(UserDetailsRequestKeys.source, "Social");
               }
               else
               {
                  attributes.AddField(UserDetailsRequestKeys.source, "Guest");
               }
               updateUserParams.Add(UserRequestKeys.attributes, attributes.ToString());
               gameManager.apiHandler.UpdateUserDetails(updateUserParams, null, string.Empty, string.Empty, false, (status) =>
               {
                  if (status)
                  {
                     List<string> packIds = new List<string>();
                     packIds.Add(pack_info.pId);
                     gameManager.apiHandler.UpdatePackStatusForPackId(true, 1, packIds, (successStatus, purchasedCards) =>
                     {
                        UnityMainThreadDispatcher.Instance().Enqueue(() =>
                        {
                           GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Packs, 1, true);
                           GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Cards, purchasedCards.Count, true);
                        });
                     });
                     ShowPackAnimation(cards, pack_info, 0, 1);
                  }
               });
            }
         });
      });
   }

   /// <summary>
   /// When a CardsBattle instance exists, its battleDivenFrom replaces the source given to SetData.
   /// Quantity is always reported as 1. PurchaseThrough is "Free" only when isFree is passed as
   /// true.
   /// </summary>
   void PackPurchaseAnalytics(string status, bool isFree = false)
   {
      string eventName = "PackBattle";
      if (CardsBattle.instance != null)
      {
         _drivenFrom = CardsBattle.instance.battleDivenFrom;
      }
      int currentlevel = gameManager.dataHandler.GetLatestUserDetails().score.level;
      scoreCoins = gameManager.dataHandler.GetLatestUserDetails().score.coins;

      Dictionary<string, object> parameters = new Dictionary<string, object>();
      parameters.Add("StoreDrivenFrom", _drivenFrom);
      parameters.Add("PackName", _packData.nm);
      parameters.Add("Qty", 1);
      parameters.Add("Price", _packData.price);
      parameters.Add("CurrentLevel", currentlevel);
      parameters.Add("Status", status);
      if (isFree)
      {
         parameters.Add("PurchaseThrough", "Free");
      }
      else
      {
         parameters.Add("PurchaseThrough", "Coins");
      }

      AnalyticsManager.FireAnalyticsEvent(eventName, parameters);
      // Only successful purchases fire the activity, the AppsFlyer pack_purchased event and, for
      // IAP packs, an extra Purchase event that includes the coin balance read above.
      if (status.Equals("Success"))
      {
         AnalyticsManager.FireActivity("PurchasedPacks");

         Dictionary<string, string> afParameters = new Dictionary<string, string>();
         afParameters.Add("af_Qty", "1");
         afParameters.Add("af_Price", _packData.price.ToString());
         afParameters.Add("af_isOfferedPack", _packData.on_offer.ToString());
         AppsFlyer.trackRichEvent("pack_purchased", afParameters);

         if (purchaseType == PurchaseType.IAP)
         {
            Dictionary<string, object> userActions = new Dictionary<string, object>();
            userActions.Add("StoreDrivenFrom", _drivenFrom);
            userActions.Add("ProductType", "BattlePack");
            userActions.Add("ProductName", _packData.nm);
            userActions.Add("Price", _packData.price);
            userActions.Add("CoinBalance", scoreCoins);
            userActions.Add("isGuestUser", (!GameManager.getInstance().IsRegisteredUser()).ToString());
            AnalyticsManager.FireAnalyticsEvent("Purchase", userActions);
         }
      }
   }


   /// <summary>
   /// Adds 1 for the purchase just made, because the cached counts are not updated here. Example:
   /// cnt 5, sold 3 and used 1 give 3 + 1 + 1 = 5, so the cell becomes sold out and the tutorial is
   /// marked complete.
   /// </summary>
   void CheckForSoldCondition()
   {
      if (_packData.sold_cnt + _packData.used_cnt + 1 >= _packData.cnt)
      {
         soldOutPanel.SetActive(true);
         canPurchase = false;
         CardsBattle.instance.tutorial.tutorialComplete();
      }
   }

   /// <summary>
   /// Keeps the sold-out panel and the purchase flag in step: showing the panel always disables
   /// buying.
   /// </summary>
   void SetStatus(bool status)
   {
      soldOutPanel.SetActive(!status);
      canPurchase = status;
   }

   /// <summary>
   /// Runs only for zero-price packs and needs the timer created by SetData. While time remains, it
   /// shows the formatted countdown, shows the timer object and blocks claims. At zero or below, it
   /// shows "FREE", hides the timer object and allows the claim.
   /// </summary>
   void Update()
   {
      if (_packData.price == 0)
      {
         timeDisplayText.text = Mathf.CeilToInt(freePackTime.currenttime).ToString();
         timeDisplayText.text = freePackTime.GetFormatedText();
         if (freePackTime.currenttime <= 0)
         {
            canPurchageFree = true;
            timeDisplayText.text = LocalizationManager.Instance.GetText("Free").ToUpper();
         }
         else
         {
            canPurchageFree = false;
         }

         if (freePackTime.currenttime > 0)
         {
            if (freePackTimer != null)
            {
               freePackTimer.SetActive(true);
            }
         }
         else
         {
            if (freePackTimer != null)
            {
               freePackTimer.SetActive(false);
            }
         }
      }
   }
}

/*
 * Displays one coin bundle in the store list and runs its buy flow. SetData fills the labels,
 * price, VIP-bonus text and offer banners from a CoinsBundle. BuyButtonAction then branches on the
 * user's on_boarding flag: it either runs the onboarding claim coroutine or shows a confirmation
 * alert that starts an in-app purchase. A successful purchase reaches Success, which credits coins
 * with any bonus, plays a coin animation, may enable VIP, and reports through
 * CoinsPurchaseAnalytics. SetData must run before the button is used, because every later step
 * reads the bundle, handler and selection callback it stores.
 */
using System.Collections;
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.MultiplePrefabsExample;
using UnityEngine;
using UnityEngine.UI;

public class StoreCoinsItem : TableViewCell
{
    public Text packName;

    public Text coinsValue;

    public Text priceText;

    public GameObject offerPanel;

    public GameObject oneTimeofferPanel;

    public Text offerTag;

    public Text vipText;

    public GameObject vipBinusImage;

    public Text txt_BuyButton;

    public GameObject highlight;

    public GameObject shineObject;

    [HideInInspector]
    public CoinsBundle _coinData;

    /// <summary>
    /// Origin label of the store visit, passed through to every analytics event this cell fires.
    /// </summary>
    string _drivenFrom;

    private string vipAccessText_Localised;
    GameManager gameManager;
    SceneHandler _sceneHandler;

    // Use this for initialization
    void Start()
    {
        gameManager = GameManager.getInstance();
    }

    public RemoteImageBehaviour iconImage;

    /// <summary>
    /// Coin balance captured when the buy button is tapped and reported as CoinBalance in
    /// analytics; it stays 0 until that first tap.
    /// </summary>
    int scoreCoins = 0;
    /// <summary>
    /// SetData fetches the GameManager itself, so the field is set even when this runs before
    /// Start. isOnBoarding only controls whether the bundle icon is loaded.
    /// </summary>
    public void SetData(CoinsBundle coinsData, string drivenFrom, SceneHandler handler, ISelectCell iSelectCell, bool isOnBoarding = false)
    {
        this.iSelectCell = iSelectCell;
        _sceneHandler = handler;
        gameManager = GameManager.getInstance();
        _drivenFrom = drivenFrom;
        _coinData = coinsData;
        packName.text = _coinData.nm.ToUpper();

        // Example: disc_pct 20 gives "20% " followed by the upper-cased localized Off text.
        offerTag.text = coinsData.disc_pct.ToString() + "% " + LocalizationManager.Instance.GetText("Off").ToUpper();
        coinsValue.text = _coinData.no_of_coins.ToString();
        // When on_boarding is 0 the bundle is a free claim, so there is no price, the button reads
        // Claim Coins and there is no VIP badge.
        if (gameManager.dataHandler.GetLatestUserDetails().on_boarding.Equals(0))
        {
            priceText.text = string.Empty;
            txt_BuyButton.text = LocalizationManager.Instance.GetText("Claim").ToUpper() + " " + LocalizationManager.Instance.GetText("Coins").ToUpper();
            vipBinusImage.SetActive(false);
        }
        else
        {
            // The price reported by the in-app purchase layer is preferred; if the product is not
            // found, the bundle's own price is shown with a dollar prefix.
            InAppPurchaseModel inAppPurchaseModel = InAppPurchase.Instance.GetProduct(coinsData.app_bndle_id);
            if (inAppPurchaseModel != null)
            {
                priceText.text = inAppPurchaseModel.price;
            }
            else
            {
                priceText.text = "$" + _coinData.price;
            }

            if (vipBinusImage != null)
            {
                vipBinusImage.SetActive(true);
                // duration is labeled in hours here: under 24 shows hours, 24 and above shows
                // whole days, and 0 or less hides the VIP badge.
                if (coinsData.duration > 0L && coinsData.duration < 24L)
                {
                    if (coinsData.bonus_percent > 0)
                    {
                        // The localized template has @ replaced by the hours and # by the bonus
                        // with a percent sign; for example, duration 12 and bonus_percent 10 fill
                        // in 12 and 10%.
                        vipAccessText_Localised  = LocalizationManager.Instance.GetText("VIPAccessWithHoursAndCoins").ToUpper();
                        vipText.text = vipAccessText_Localised.Replace("@", coinsData.duration.ToString()).Replace("#", coinsData.bonus_percent.ToString() + "%");
                    }
                    else
                    {
                        vipText.text = LocalizationManager.Instance.GetText("VipAccessFor")
                            + " <color=#FFE673FF> "
                            + coinsData.duration
                            + LocalizationManager.Instance.GetText("Hours")
                            + "</color>";
                        
                    }
                }
                else if (coinsData.duration >= 24L)
                {
                    // Integer division drops partial days: 36 gives 1 and falls to the singular
                    // Day branches, while 48 gives 2 and uses Days.
                    if ((coinsData.duration / 24L) > 1L)
                    {
                        if (coinsData.bonus_percent > 0)
                        {
                            vipText.text = LocalizationManager.Instance.GetText("VipAccessFor")
                                + " <color=#FFE673FF> " 
                                + coinsData.duration / 24L 
                                + " " 
                                + LocalizationManager.Instance.GetText("Days")
                                + "</color>& "
                                + LocalizationManager.Instance.GetText("Get")
                                + "<color=#FFE673FF> " 
                                + coinsData.bonus_percent
                                + "% </color> " 
                                + LocalizationManager.Instance.GetText("MoreCoins");
                        }
                        else
                        {
                            vipText.text = LocalizationManager.Instance.GetText("VipAccessFor")
                            + " <color=#FFE673FF> "
                                + coinsData.duration / 24L
                                + " "
                                + LocalizationManager.Instance.GetText("Days")
                                + "</color>";
                            
                        }
                    }
                    else if (coinsData.bonus_percent > 0)
                    {
                        vipText.text = LocalizationManager.Instance.GetText("VipAccessFor")
                        + " <color=#FFE673FF> "
                            + coinsData.duration / 24L
                            + LocalizationManager.Instance.GetText("Day")
                            + "</color>& " 
                            + LocalizationManager.Instance.GetText("Get") 
                            + "<color=#FFE673FF> "
                            + coinsData.bonus_percent 
                            + "% </color> " 
                            + LocalizationManager.Instance.GetText("MoreCoins");
                    }
                    else
                    {
                        vipText.text = LocalizationManager.Instance.GetText("VipAccessFor")
                            + " <color=#FFE673FF> "
                            + coinsData.duration / 24L
                            + LocalizationManager.Instance.GetText("Day")
                            + "</color>";
                        
                    }
                }
                else
                {
                    vipBinusImage.SetActive(false);
                }
            }
        }

        //If offered coin package
        if (this._coinData.on_offer == 1)
        {
            offerPanel.SetActive(true);
        }
        else if(this._coinData.one_time_per_user == 1)//Show special offer banner
        {
            offerPanel.SetActive(false);
            oneTimeofferPanel.SetActive(true);

        }
        else
        {
            offerPanel.SetActive(false);
            oneTimeofferPanel.SetActive(false);
        }

        if (isOnBoarding)
        {
            // The shine overlay is hidden once the load callback fires, whether or not the image
            // loaded.
            iconImage.Load(coinsData.a_img, true,(bool fromCache, bool success) => {
                shineObject.SetActive(false);
            });
        }

        // highlight may be unassigned in the prefab, hence the null check.
        if (highlight != null)
            highlight.SetActive(this._coinData.isHighlight);


    }

    public void BuyButtonAction()
    {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        // During onboarding (on_boarding 0), tapping claims the bundle through the onboarding view
        // instead of the store purchase flow.
        if (gameManager.dataHandler.GetLatestUserDetails().on_boarding.Equals(0))
        {
            StartCoroutine(OnboardingCoinBundleClaimAction());
            return;
        }
        else
        {
            AlertModel model = new AlertModel();
                     
                // The balance is read before purchasing, so analytics report the coins held when
                // the purchase started.
                scoreCoins = gameManager.dataHandler.GetLatestUserDetails().score.coins;
                
            
            model.alertType = AlertType.Confirmation;
            model.buttonTitles.Add(LocalizationManager.Instance.GetText("Cancel").ToUpper());
            model.buttonTitles.Add(LocalizationManager.Instance.GetText("Proceed").ToUpper());
            // true means Proceed was tapped; Cancel only logs a Cancel analytics event.
            model.buttonTapped = (isYesButtonPressed) =>
            {
                if (isYesButtonPressed)
                {
                    // The spinner is stopped inside the purchase callback after both success and
                    // failure.
                    gameManager.startLoadingSpinner(_sceneHandler.topCanvas.transform);
                    InAppPurchase.Instance.PurchaseProduct(_coinData.app_bndle_id, _coinData._id, (isSuccess, response) =>
                    {
                        if (isSuccess)
                        {
                            PurchaseResponse vipResponse = JsonUtility.FromJson<PurchaseResponse>(response);
                            PurchaseUserInfo vipResponseUserInfo = vipResponse.data.user_info;
                            // The VIP duration handed to Success is the expiry stamp minus the
                            // server timestamp from the same response.
                            int expiryTime = vipResponseUserInfo.exp_at - vipResponse.timestamp;
                            Success(expiryTime);
                        }
                        else
                        {
                            CoinsPurchaseAnalytics("FAIL");
                        }

                        gameManager.stopLoadingSpinner();
                    }, true);
                }
                else
                {
                    CoinsPurchaseAnalytics("Cancel");
                }
            };

            string localPrice = "$ " + _coinData.price;

            // localized price available then use it, otherwise use basic price
            string tempPrice = InAppPurchase.Instance.GetLocalPrice(_coinData.app_bndle_id);
            // An empty local price falls back to the bundle price with a dollar prefix.
            if (!string.IsNullOrEmpty(tempPrice))
            {
                localPrice = tempPrice;
            }
            else
            {
                localPrice = "$ " + _coinData.price;
            }


            // Placeholder {1} is the coin count and {0} the price, so the line reads the buy text,
            // the count, Coins, for, then the price on a new line.
            model.description = string.Format(LocalizationManager.Instance.GetText("youareabouttobuy") 
                + " {1} "
                + LocalizationManager.Instance.GetText("Coins")
                + " "
                + LocalizationManager.Instance.GetText("for")
                + "\n{0}.",
                localPrice, _coinData.no_of_coins);
            model.title = LocalizationManager.Instance.GetText("BuyCoins").ToUpper();
            model.path = "Prefabs/Alerts/StoreAlertView";

            UIManager.Instance.alertViewController.CreateAlert(model);
        }
    }

    /// <summary>
    /// The cell is reported as selected before the onboarding view is looked up, so the scroll view
    /// starts its HUD animation even when no OnBoardingView exists. The claim steps run only when
    /// one is found, after its claim coroutine finishes.
    /// </summary>
    IEnumerator OnboardingCoinBundleClaimAction()
    {
        OnBoardingView onboardingViewObj = FindObjectOfType<OnBoardingView>();
        iSelectCell.OnSelectCell(this, true);
        if (onboardingViewObj != null)
        {
            yield return StartCoroutine(onboardingViewObj.CoinBundleClaimAction());

            gameManager.soundManager.PlaySound(ESoundEffect.coins_Purchase);

            // The base coin count is credited with no bonus, unlike Success.
            gameManager.dataHandler.AddLocalUserScore(ScoreType.Coins, _coinData.no_of_coins, true);

            GameObject coinMoving = (GameObject) Instantiate(Resources.Load("Prefabs/Store/CoinMoving"), _sceneHandler.topCanvas.transform, false);
            coinMoving.transform.Find("Rewards").GetComponent<CoinsMovingAnimation>().SetAnimationType(0);

            StartCoroutine(onboardingViewObj.ShowClaimCoinsSuccess(true));
        }

    }

    /// <summary>
    /// Called after a successful purchase with the remaining VIP time; it credits coins, spawns the
    /// flying coin effect, and enables VIP only when on_boarding is 1.
    /// </summary>
    public void Success(int vipExpiryTime)
    {
        int bonusProcentPlusOne = 0;
        if (_coinData.bonus_percent > 0)
        {
            bonusProcentPlusOne = _coinData.bonus_percent;
        }
        iSelectCell.OnSelectCell(this, true);

        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.coins_Purchase);


        // Integer arithmetic multiplies before dividing: 1000 coins with bonus 15 credits 1000 +
        // 15000/100 = 1150, and 333 coins with bonus 10 credits 333 + 33 = 366.
        gameManager.dataHandler.AddLocalUserScore(ScoreType.Coins,this._coinData.no_of_coins + bonusProcentPlusOne * this._coinData.no_of_coins / 100, true);

        GameObject coinMoving = (GameObject)Instantiate(Resources.Load("Prefabs/Store/CoinMoving"), _sceneHandler.topCanvas.transform, false);

        UserDetailsResponseModel _user = gameManager.dataHandler.GetLatestUserDetails();
      

        if (_user.on_boarding.Equals(1))
        {

           
            // The animation type follows the cell's vertical position: y at or below 0 and above
            // -600 uses type 1, and any other position uses type 2.
            if (base.transform.localPosition.y <= 0f && base.transform.localPosition.y > -600f)
            {
                coinMoving.transform.Find("Rewards").GetComponent<CoinsMovingAnimation>().SetAnimationType(1);

            }
            else if (base.transform.localPosition.y <= -600f && base.transform.localPosition.y >= -1200f)
            {
                coinMoving.transform.Find("Rewards").GetComponent<CoinsMovingAnimation>().SetAnimationType(2);
            }
            else
            {
                coinMoving.transform.Find("Rewards").GetComponent<CoinsMovingAnimation>().SetAnimationType(2);
            }
            gameManager.EnableVIP(true, vipExpiryTime);
        }
        else
        {
            
            // When on_boarding is not 1, type 0 is used and VIP is not enabled here.
            coinMoving.transform.Find("Rewards").GetComponent<CoinsMovingAnimation>().SetAnimationType(0);
        }

        CoinsPurchaseAnalytics("Success");
    }

    /// <summary>
    /// A Coins event with the given status is always fired; only the status Success adds a Purchase
    /// event, a PurchasedCoins activity, a CoinsAcquisition event and an AppsFlyer af_purchase
    /// event.
    /// </summary>
    void CoinsPurchaseAnalytics(string status)
    {
      
        
        
        UserDetailsResponseModel _user = gameManager.dataHandler.GetLatestUserDetails();

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("StoreDrivenFrom", _drivenFrom);
        parameters.Add("CoinPackName", _coinData.nm);
        parameters.Add("Qty", _coinData.no_of_coins);
        parameters.Add("Price", _coinData.price);
        parameters.Add("CurrentLevel", _user.score.level);
        parameters.Add("isOfferedCoin", _coinData.on_offer);
        parameters.Add("isGuestUser", (!GameManager.getInstance().IsRegisteredUser()).ToString());
        parameters.Add("Status", status);
        parameters.Add("CoinBalance", scoreCoins);

        AnalyticsManager.FireAnalyticsEvent("Coins", parameters);


        if (status.Equals("Success"))
        {
            Dictionary<string, object> parametersPurchase = new Dictionary<string, object>();
            parametersPurchase.Add("StoreDrivenFrom", _drivenFrom);
            parametersPurchase.Add("ProductType", "Coins");
            parametersPurchase.Add("ProductName", _coinData.nm);
            parametersPurchase.Add("Price", _coinData.price);
            parametersPurchase.Add("isGuestUser", (!GameManager.getInstance().IsRegisteredUser()).ToString());
            parametersPurchase.Add("CoinBalance", scoreCoins);

            AnalyticsManager.FireAnalyticsEvent("Purchase", parametersPurchase);
            AnalyticsManager.FireActivity("PurchasedCoins");
            Dictionary<string, object> parameters2 = new Dictionary<string, object>();
            parameters2.Add("Amount", _coinData.no_of_coins);
            parameters2.Add("Source", "IAP");
            // The acquisition amount is the base no_of_coins, without the bonus credited in
            // Success.
            AnalyticsManager.FireAnalyticsEvent("CoinsAcquisition", parameters2);
            
            //AppsFlyer

            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            // Revenue is sent as the bundle's base price labeled USD, not the localized store
            // price.
            eventValue.Add("af_currency", "USD");
            eventValue.Add("af_revenue", _coinData.price.ToString());
            eventValue.Add("af_quantity", _coinData.no_of_coins.ToString());
            AppsFlyer.trackRichEvent("af_purchase", eventValue);
        }
    }
}

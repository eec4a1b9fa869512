/*
 * Renders one store cell for either a card pack (PackDetail, bound by SetData) or a power-up combo
 * (PowerData, bound by SetDataForCombos), with a quantity stepper, a flip-to-details view and the
 * buy actions. A setup method must run before any button handler: it stores the user snapshot,
 * scene handler, selection callback and item data that the later handlers read. Buying goes
 * through a confirmation alert, then either the coin purchase API, the cover purchase API or
 * in-app purchase, and ends in a box or pack animation. While onboarding is active (on_boarding
 * equals 0), the stepper is locked and purchases go through the BuyOnboardingPack coroutine
 * instead of the alert. Coin and cover API callbacks are enqueued on UnityMainThreadDispatcher
 * before they touch UI or local scores.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;

using frame8.Logic.Misc.Other.Extensions;
using frame8.ScrollRectItemsAdapter.MultiplePrefabsExample;

/// <summary>
/// The iSelectCell field set in both setup methods is inherited from TableViewCell. It is told
/// about each successful coin purchase through OnSelectCell(this, true).
/// </summary>
public class StorePackItem : TableViewCell
{
	public UnityEngine.UI.Text packName;
	public UnityEngine.UI.Text cardCountText;

	public UnityEngine.UI.Text coinPurchaseValueText;
	public UnityEngine.UI.Text pricePurchaseValueText;

	public UnityEngine.UI.Text longDescriptionText;

	public UnityEngine.UI.Text descriptionText;

	public UnityEngine.UI.Text cardsText;

	public GameObject coinPanel;
	public GameObject offerPanel;
	public GameObject oneTimeofferPanel;
	public GameObject soldOutPanel;
	public GameObject flipObject;
	public GameObject flipBackObject;

	public UnityEngine.UI.Button plus;
	public UnityEngine.UI.Button minus;

	public UnityEngine.UI.Text offerTag;
	public UnityEngine.UI.Text quatityText;

	public Animator flipAnimator;
	public GameObject popup;
	public Text popupText;
	public Text vipText;
	public Text comboText;
	public GameObject vipBonusImage;
	public GameObject highlight;
	public GameObject shineObject;

	/// <summary>
	/// Decides the purchase path in BuyButtonAction and the isIAP flag passed on to the animation
	/// and VIP code. SetData sets it to Coins or IAP; SetDataForCombos sets it to Coins only when
	/// price_type is 1.
	/// </summary>
	PurchaseType purchaseType;

	/// <summary>
	/// Pack bound by SetData. Its stock counts are overwritten in place when a coin purchase fails
	/// with an error object, and its isFlipped flag mirrors this cell's flip state so a later
	/// SetData with the same data restores the side.
	/// </summary>
	PackDetail _packData;
	/// <summary>
	/// Combo bound by SetDataForCombos; BuyAreanaButtonAction, OpenBoxAnimation and CheckAnimation
	/// read it.
	/// </summary>
	PowerData _powerpackData;
	/// <summary>
	/// Passed in by the caller and reported as StoreDrivenFrom in the pack analytics events.
	/// </summary>
	string _drivenFrom;
	string vipAccessText_Localised;
	/// <summary>
	/// Stock left for this pack: cnt minus sold and used counts. For example, cnt 50, sold_cnt 30
	/// and used_cnt 5 give 15; OnPlusAction will not raise quantity to that value or beyond.
	/// </summary>
	int remainingPacks;

    //Used for Onboarding Combos
    public UnityEngine.UI.Image energyBar;
    public UnityEngine.UI.Image energyJuc;
    public UnityEngine.UI.Image energyBoost;
    public UnityEngine.UI.Image packImage;
    public UnityEngine.UI.Image baseCoverImage;
    public UnityEngine.UI.Image insertCoverImage;
    public UnityEngine.UI.Text arenaDescText;
    public RectTransform xpAnimationPosition;
    /// <summary>
    /// User details snapshot taken at setup. The stepper and purchase affordability checks compare
    /// against this copy, which is refreshed only in BuyAreanaButtonAction, not before each check.
    /// </summary>
    UserDetailsResponseModel userModel;
    GameManager gameManager;
    SceneHandler _sceneHandler;
    /// <summary>
    /// Set by PurchaseSuccess after a free coin pack (price_typ 1, price 0) is bought. SetData does
    /// not reset it, so binding this same cell again shows CLAIMED and clears canPurchase.
    /// </summary>
    bool isFreePackClaimed;

    /// <summary>
    /// Optional shared view whose _isBoxLoading flag blocks a second combo purchase while one is
    /// running. BuyAreanaButtonAction raises the flag; the failure, cancel and insufficient-coin
    /// branches and AnimationComplete lower it.
    /// </summary>
    public StorePowerScrollView storeview;

    /// <summary>
    /// Units chosen in the stepper, starting at 1. Both setup methods reset it to 1, and
    /// OnPlusAction and OnMinusAction move it.
    /// </summary>
    int quantity = 1;
    /// <summary>
    /// First check in both buy actions. SetStatus(false), a claimed free pack and
    /// CheckForSoldCondition clear it; SetStatus(true) sets it again.
    /// </summary>
    bool canPurchase=true;
    /// <summary>
    /// Upper bound used by OnPlusAction for both regular packs and card hunter covers.
    /// </summary>
    int MaxQuantity = 20;

    public RemoteImageBehaviour itemIconImage;
    public RemoteImageBehaviour itemFrameImage;
    /// <summary>
    /// Regular or CardHunterPacks. It selects the stock rules in the stepper, the labels set in
    /// SetData and the purchase call in BuyButtonAction.
    /// </summary>
    EPackType packType;
    /// <summary>
    /// Seconds before the combo box is destroyed and AnimationComplete runs, computed in
    /// CheckAnimation.
    /// </summary>
    float duration;
	/// <summary>
	/// True while the details side is showing. It is copied into _packData.isFlipped by the flip
	/// methods and restored from it in SetData.
	/// </summary>
	bool isFlipped;

	/// <summary>
	/// Coin balance captured at the start of PackPurchaseAnalytics and reported as CoinBalance in
	/// the IAP purchase event.
	/// </summary>
	int scoreCoins;

	/// <summary>
	/// Initializes DOTween before the DOPunchScale tweens used by the stepper, and caches the game
	/// manager. The minus button starts disabled because quantity starts at 1.
	/// </summary>
	void Start ()
	{
		DOTween.Init();
		gameManager = GameManager.getInstance();
		
		minus.interactable = false;
	}
    /// <summary>
    /// Binds a combo. It fills the name, description and a one-kind label with its count, resets
    /// quantity and the stepper, and configures the coin price. Only price_type 1 touches the coin
    /// panel and purchaseType here; other price types leave those as the previous binding set them.
    /// </summary>
    public void SetDataForCombos(PowerData packsData,string drivenFrom,SceneHandler handler, ISelectCell iSelectCell,bool isOnBoarding = false)
    {
        gameManager =  GameManager.getInstance();
        userModel = gameManager.dataHandler.GetLatestUserDetails();
        this.iSelectCell = iSelectCell;
        _sceneHandler = handler;
        _drivenFrom = drivenFrom;
        _powerpackData = packsData;
        packName.text = _powerpackData.nm;
        if(quatityText!=null)
        {
            quatityText.text = quantity.ToString();
        }
        longDescriptionText.text = _powerpackData.desc;

        // The chain picks a label only when one kind is present. For example, jucs 3 with bars 0
        // and boost 0 shows 3 and JUICE, and b_cvrs 2 with i_cvrs 0 shows SLEEVES. Earlier
        // branches win, so jucs 3 with bars 2 and no covers falls through to the combo name.
        if(packsData.jucs > 0 && packsData.bars==0 && packsData.boost == 0)
        {
            comboText.text = LocalizationManager.Instance.GetText("Juice").ToUpper();
            cardCountText.text = packsData.jucs.ToString();
        }
        else if(packsData.bars > 0 && packsData.jucs == 0 && packsData.boost == 0)
        {
            cardCountText.text =packsData.bars.ToString();
            comboText.text = LocalizationManager.Instance.GetText("Bar").ToUpper();
        }
        else if(packsData.boost>0 && packsData.bars==0 && packsData.jucs==0)
        {
            cardCountText.text = packsData.boost.ToString();
            comboText.text = LocalizationManager.Instance.GetText("Boost").ToUpper();
        }
        else if(packsData.b_cvrs > 0 && packsData.i_cvrs == 0)
        {
            cardCountText.text = packsData.b_cvrs.ToString();
            comboText.text = LocalizationManager.Instance.GetText("Sleeves").ToUpper();
        }
        else if(packsData.i_cvrs > 0 && packsData.b_cvrs == 0)
        {
            cardCountText.text = packsData.i_cvrs.ToString();
            comboText.text = LocalizationManager.Instance.GetText("Hardcovers").ToUpper();
        }
        else
        {
            // No single kind matched, so the combo name is shown and cardCountText keeps whatever
            // an earlier binding left in it.
            comboText.text = _powerpackData.nm;
        }
        quantity = 1;
        if(popup!=null)
        {
            popup.SetActive(false);
        }
        // The stepper is enabled first; the free-price and onboarding branches below disable it
        // again.
        plus.interactable = true;
        minus.interactable = true;
        quatityText.enabled = true;
        if (_powerpackData.price_type == 1)
        {
            purchaseType = PurchaseType.Coins;
            pricePurchaseValueText.gameObject.SetActive(false);
            coinPurchaseValueText.text = _powerpackData.price.ToString();

            // A free combo is bought one at a time: the stepper is disabled, the quantity shows 1
            // and the price label reads FREE.
            if (_powerpackData.price == 0)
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
                coinPurchaseValueText.text = _powerpackData.price.ToString();
                arenaDescText.text = _powerpackData.desc.ToString();
            }

            if (userModel.score.coins < (_powerpackData.price * (quantity+1)) && _powerpackData.price != 0)
            {
                popupText.text = LocalizationManager.Instance.GetText("DontHaveEnoughMoney").ToUpper();
            }
            coinPanel.SetActive(true);
            if(vipBonusImage!=null){
                vipBonusImage.SetActive(false);
            }
        }

        // The onboarding check runs last, so it overrides the stepper state set by the price
        // branch.
        if (GameManager.getInstance().dataHandler.GetLatestUserDetails().on_boarding.Equals(0))
        {
            DisableButtons();
            quantity = 1;
            if (quatityText != null)
            {
                quatityText.text = quantity.ToString();
            }            
        }
    }
		
	/// <summary>
	/// Binds a pack and configures the label, price, VIP text, offer panels, sold-out state,
	/// onboarding lock, flip side and highlight, in that order. Later steps override earlier ones.
	/// For example, the stepper is enabled, then disabled by a free price, IAP, one-time offer,
	/// sold-out or unaffordable pack, and finally by onboarding.
	/// </summary>
	public void SetData(PackDetail packsData, string drivenFrom, SceneHandler handler, ISelectCell iSelectCell,bool isOnBoarding = false, EPackType packType=EPackType.Regular)
	{
        gameManager = GameManager.getInstance();

        this.packType = packType;
        userModel = gameManager.dataHandler.GetLatestUserDetails();
        this.iSelectCell = iSelectCell;
		_sceneHandler = handler;
		_drivenFrom = drivenFrom;
		_packData = packsData;

		packName.text = _packData.nm;
		// With disc_pct 25 this reads "25% " followed by the localized Off text in upper case.
		offerTag.text = _packData.disc_pct.ToString() + "% " + LocalizationManager.Instance.GetText ("Off").ToUpper();
		cardCountText.text = _packData.no_of_cards.ToString();

        if (quatityText != null)
        {
            quatityText.text = quantity.ToString();
        }

		string description = _packData.desc;

		// For example, cnt 20, sold_cnt 12 and used_cnt 3 leave 5 packs for the stepper to allow.
		remainingPacks = _packData.cnt - (_packData.sold_cnt + _packData.used_cnt);

		// Takes at most the first 35 characters before the cut below. For example, "Contains five
		// rare cards and a bonus reward" (43 characters) becomes "Contains five rare cards and
		// a...". When those characters hold no space, the whole description is shown unchanged,
		// and an empty description stays empty.
		int length = description.Length <= 35 ? description.Length : 35;
		string limitedString = description.Substring (0, length);

		// Find the last space in the limited string and cut off the string after that space
		int lastSpaceIndex = limitedString.LastIndexOf (' ');
		if (lastSpaceIndex != -1) {
			string trimmedString = limitedString.Substring (0, lastSpaceIndex);

			descriptionText.text = trimmedString + "...";
		} else {
			descriptionText.text = description;
		}

		longDescriptionText.text = _packData.l_desc;
        // Reset after the quantity label was written above; the branches that follow write the
        // label again where they show it.
        quantity = 1;

        if (popup != null)
        {
            popup.SetActive(false);
        }

        // Reopened for this binding; the price, offer, stock and onboarding checks below may close
        // them again.
        plus.interactable = true;
        minus.interactable = true;
        quatityText.enabled = true;

		// Based on price update the Purchase Type
		if (_packData.price_typ == 1) {
			purchaseType = PurchaseType.Coins;
			pricePurchaseValueText.gameObject.SetActive (false);
			coinPurchaseValueText.text = _packData.price.ToString();

            // Free coin pack: the stepper is locked at 1, and the label reads FREE until this cell
            // records a claim, then CLAIMED with purchases blocked.
            if (_packData.price == 0)
            {
                DisableButtons();
                if (quatityText != null)
                {
                    quatityText.text = "1";
                }               
                if (!isFreePackClaimed)
                {
                    coinPurchaseValueText.text = LocalizationManager.Instance.GetText("Free").ToUpper();                   
                }
                else
                {
                    coinPurchaseValueText.text = LocalizationManager.Instance.GetText("Claimed").ToUpper();
                    canPurchase = false;
                }
                              
                // Moves the label to a separate anchored position while the coin icon is hidden.
                // Find("CoinIcon") depends on the coin panel prefab having a child with that name.
                coinPurchaseValueText.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(35f, -170f);
                coinPanel.transform.Find("CoinIcon").gameObject.SetActive(false);
            }
            else
            {
                coinPurchaseValueText.text = _packData.price.ToString();
                coinPanel.transform.Find("CoinIcon").gameObject.SetActive(true);
                coinPurchaseValueText.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(66f, -170f);
            }

            // At quantity 1, a balance below one unit's price shows the not-enough-money popup.
            // For example, 80 coins against a price of 100.
            if (userModel.score.coins < (_packData.price * quantity))
            {
                popup.SetActive(true);
                popupText.text = LocalizationManager.Instance.GetText("DontHaveEnoughMoney").ToUpper();
            }
            // Plus is disabled when one more unit is unaffordable. For example, 150 coins, price
            // 100 and quantity 1 give 150 < 200.
            if (userModel.score.coins < (_packData.price * (quantity + 1)))
            {
                plus.interactable = false;
            }
            coinPanel.SetActive(true);
            if (vipBonusImage != null)
            {
                vipBonusImage.SetActive(false);
            }
        } else {
			// In-app purchases are bought one at a time, so the stepper is locked and quantity
			// forced to 1.
			purchaseType = PurchaseType.IAP;
            DisableButtons();
            if (quatityText != null)
            {
                quatityText.text = "1";
            }
            quantity= 1;
            // Prefers the store-formatted price from the product model; without one it falls back
            // to "$" and the server price.
            InAppPurchaseModel model = InAppPurchase.Instance.GetProduct (_packData.app_bndl_id);
			if (model != null) {
				pricePurchaseValueText.text = model.price;
			} else {
				pricePurchaseValueText.text = "$" +_packData.price;
			}
			pricePurchaseValueText.gameObject.SetActive (true);
			coinPanel.SetActive (false);

            if (vipBonusImage != null)
            {
                vipBonusImage.SetActive(true);
                // The VIP line depends on duration in hours. For example, duration 12 with
                // bonus_percentage 10 fills the localized template, replacing "@" with 12 and "#"
                // with 10%. Durations of 24 or more are shown in days, and a duration of 0 or less
                // hides the bonus image.
                if (_packData.duration > 0 && _packData.duration < 24)
                {
                    if (_packData.bonus_percentage > 0)
                    {
                        vipAccessText_Localised = LocalizationManager.Instance.GetText("VIPAccessWithHoursAndCoins").ToUpper();
                        vipText.text = vipAccessText_Localised.Replace("@", _packData.duration.ToString()).Replace("#", _packData.bonus_percentage.ToString() + "%");
                    }
                    else
                    {
                        vipText.text = LocalizationManager.Instance.GetText("VipAccessFor") + " <color=#FFE673FF> " + _packData.duration +
                            LocalizationManager.Instance.GetText("Hours") + "</color>";
                    }
                }
                else if (_packData.duration >= 24)
                {
                    // Plural wording when more than one day. For example, 72 hours shows 3 with
                    // the Days text, while 24 hours takes the singular branch and shows 1 with the
                    // Day text.
                    if ((_packData.duration / 24) > 1)
                    {
                        if (_packData.bonus_percentage > 0)
                        {
                            vipText.text = LocalizationManager.Instance.GetText("VipAccessFor") + " <color=#FFE673FF> " + (_packData.duration / 24) +
                            " " + LocalizationManager.Instance.GetText("Days") + "</color>& " + LocalizationManager.Instance.GetText("Get") +
                            "<color=#FFE673FF> " + _packData.bonus_percentage + "% </color> " + LocalizationManager.Instance.GetText("MoreCoins");
                        }
                        else
                        {
                            vipText.text = LocalizationManager.Instance.GetText("VipAccessFor") + " <color=#FFE673FF> " + (_packData.duration / 24) +
                            " " + LocalizationManager.Instance.GetText("Days") + "</color>";
                        }
                    }
                    else
                    {
                        if (_packData.bonus_percentage > 0)
                        {
                            vipText.text = LocalizationManager.Instance.GetText("VipAccessFor") + " <color=#FFE673FF> " + (_packData.duration / 24) +
                            LocalizationManager.Instance.GetText("Day") + "</color>& " + LocalizationManager.Instance.GetText("Get") +
                            "<color=#FFE673FF> " + _packData.bonus_percentage + "% </color> " + LocalizationManager.Instance.GetText("MoreCoins");
                        }
                        else
                        {
                            vipText.text = LocalizationManager.Instance.GetText("VipAccessFor") + " <color=#FFE673FF> " + (_packData.duration / 24) +
                            LocalizationManager.Instance.GetText("Day") + "</color>";
                        }
                    }
                }
                else
                {
                    vipBonusImage.SetActive(false);
                }
            }
        }
			
		// Show or Hide the LimitedOffer
		offerPanel.SetActive (true);
		oneTimeofferPanel.SetActive (true);
		if (packType == EPackType.Regular)
		{
            if (_packData.on_offer == 1)
            {
                offerPanel.SetActive(true);
            }
            else
            {
                offerPanel.SetActive(false);
            }

            // One-time offers are bought one at a time, so the stepper is disabled here.
            if (_packData.one_time_per_user == true)
            {
                DisableButtons();
                oneTimeofferPanel.SetActive(true);
            }
            else
            {
                oneTimeofferPanel.SetActive(false);
            }

            // Sold out when sold plus used reaches cnt. For example, cnt 50, sold_cnt 45 and
            // used_cnt 5 hide the offer panels and quantity label and call SetStatus(false), which
            // shows the sold-out panel and blocks buying.
            if ((_packData.sold_cnt + _packData.used_cnt) >= _packData.cnt)
            {
                offerPanel.SetActive(false);
                oneTimeofferPanel.SetActive(false);
                DisableButtons();
                if (quatityText != null)
                {
                    quatityText.enabled = false;
                }
                SetStatus(false);
            }
            else
            {
                // Compares against one unit's price; if unaffordable, only the stepper is locked
                // and the pack still counts as purchasable.
                if (GameManager.getInstance().dataHandler.GetLatestUserDetails().score.coins < packsData.price)
                {
                    DisableButtons();
                }
                SetStatus(true);
            }
		}
		else if (packType == EPackType.CardHunterPacks)
		{
            if (GameManager.getInstance().dataHandler.GetLatestUserDetails().score.coins < packsData.price)
            {
                DisableButtons();
            }
            SetStatus(true);
			// Card hunter packs show the short description in the long field, and the card count
			// is replaced by the cover count below.
			longDescriptionText.text = _packData.desc;
			cardsText.text = LocalizationManager.Instance.GetText ("Covers").ToUpper();
			offerPanel.SetActive (false);
			oneTimeofferPanel.SetActive (false);
			SetCardHunterCoverCount();
			// Minus starts disabled because quantity is 1.
			minus.interactable = false;
            if (userModel.score.coins < (_packData.price * quantity))
            {
                popup.SetActive(true);
                popupText.text = LocalizationManager.Instance.GetText("DonthaveEnoughcoinsforCovers").ToUpper();
            }
        }

        // Runs after all the pack-type branches, so onboarding always ends with a locked stepper
        // and a quantity of 1.
        if (GameManager.getInstance().dataHandler.GetLatestUserDetails().on_boarding.Equals(0))
        {
            DisableButtons();
            quantity = 1;
            if (quatityText != null)
            {
                quatityText.text = quantity.ToString();
            }            
        }

		// Restores the side saved by FlipButtonAction or FlipBack into the data object. The faces
		// are swapped directly because no flip animation runs here.
		isFlipped = _packData.isFlipped;

		if (_packData.isFlipped) {
			flipObject.SetActive (false);
			flipBackObject.SetActive (true);
		} else {
			flipObject.SetActive (true);
			flipBackObject.SetActive (false);

		}

        // During onboarding the frame and icon images are loaded, and the shine is hidden when the
        // icon load callback fires, whether or not the load succeeded.
        if (isOnBoarding)
        {
            itemFrameImage.Load(_packData.a_shp_img, true,
                       (bool fromCache, bool success) =>
                       {
                       }
                   );
            itemIconImage.Load(_packData.a_bnr_img, true,
                       (bool fromCache, bool success) =>
                       {
                           shineObject.SetActive(false);
                       }
                   );
        }
        if(highlight != null)
        {
            highlight.SetActive(packsData.isHighlight);
        }

	}

	/// <summary>
	/// Base covers take priority over insert covers. If both are zero, cardCountText keeps the
	/// no_of_cards value written earlier in SetData.
	/// </summary>
	void SetCardHunterCoverCount(){
		if (_packData.b_cvrs > 0) {
			cardCountText.text = _packData.b_cvrs.ToString ();
		} else if (_packData.i_cvrs > 0) {
			cardCountText.text = _packData.i_cvrs.ToString ();
		}
	}

    /// <summary>
    /// Buys a combo. The order is: tap sound, loading guard, canPurchase check, onboarding
    /// redirect, then the confirmation alert, whose callback makes the coin purchase.
    /// </summary>
    public void BuyAreanaButtonAction()
    {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        if (storeview != null)
        {
            // A combo purchase is already in progress, so this tap is ignored. Raising the flag
            // here blocks further taps until a branch below or AnimationComplete lowers it.
            if (storeview._isBoxLoading == true)
            {
                return;
            }
            storeview._isBoxLoading = true;
        }
        if (!canPurchase)
            return;

        userModel = gameManager.dataHandler.GetLatestUserDetails();
        // Onboarding users skip the confirmation and go straight to the guided purchase coroutine.
        if (userModel.on_boarding.Equals(0))
        {
            StartCoroutine(BuyOnboardingPack());
            return;
        }
        
        AlertModel alertModel = new AlertModel();
        alertModel.alertType = AlertType.Confirmation;
        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("keyCancel").ToUpper());
        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Proceed").ToUpper());
        alertModel.buttonTapped = delegate (bool isYesButtonPressed)
        {
            if (isYesButtonPressed)
            {
                // The spinner is stopped in each branch below: after the API result, when coins
                // are insufficient, or by OpenBoxAnimation once the box image arrives.
                GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
                // Affordability is checked against the snapshot refreshed when the button was
                // tapped. Only coin-priced combos (price_type 1) reach the API; anything else gets
                // the insufficient-coins alert.
                if ((userModel.score.coins >= (_powerpackData.price * quantity) && _powerpackData.price_type == 1))
                {
                    JSONObject postJson = new JSONObject();
                    JSONObject attributeData = new JSONObject();
                    attributeData.AddField("item_id", _powerpackData._id);
                    attributeData.AddField("type", "combo");
                    attributeData.AddField("quantity", 1);

                    postJson.AddField(UserRequestKeys.attributes, attributeData);

                    // The API callback is enqueued on the main thread because it updates UI, local
                    // scores and analytics.
                    gameManager.apiHandler.PurchasePackWithCoins(true, postJson.ToString(), (isSuccess, cards, pack_info,response) =>
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                     {
                         if (isSuccess)
                         {
                             iSelectCell.OnSelectCell(this, true);
                             if (gameManager.powerUpPerchased != null)
                             {
                                 gameManager.powerUpPerchased(true);
                             }
                             // The local balance is debited by price times quantity, and any
                             // achievement XP or coins in the response are credited, so the top
                             // bar updates without a new fetch.
                             gameManager.dataHandler.AddLocalUserScore(ScoreType.Coins, -_powerpackData.price * quantity,true);
                             if (response.data.achievement.xp > 0)
                             {
                                 gameManager.dataHandler.AddLocalUserScore(ScoreType.Xp, response.data.achievement.xp, true);
                             }
                             if (response.data.achievement.coin > 0)
                             {
                                 gameManager.dataHandler.AddLocalUserScore(ScoreType.Coins, response.data.achievement.coin, true);
                             }
                             OpenBoxAnimation();

                             Dictionary<string, object> analyticsData = new Dictionary<string, object>();
                             // Combos containing covers are reported as CoverPurchase; the rest
                             // are reported as StadiumPowerUp with a Success status.
                             if (_powerpackData.b_cvrs > 0 || _powerpackData.i_cvrs > 0)
                             {
                                 analyticsData.Add("CoverName", _powerpackData.nm);
                                 analyticsData.Add("Price", _powerpackData.price);
                                 analyticsData.Add("Quantity", quantity);
                                 AnalyticsManager.FireAnalyticsEvent("CoverPurchase", analyticsData);
                             }
                             else
                             {
                                 analyticsData.Add("Type", _powerpackData.nm);
                                 analyticsData.Add("Status", "Success");
                                 analyticsData.Add("coins", _powerpackData.price);
                                 AnalyticsManager.FireAnalyticsEvent("StadiumPowerUp", analyticsData);
                             }
                         }
                         else
                         {
                             // On failure the loading flag is lowered so the user can try again,
                             // and a Fail event is reported.
                             if (storeview != null)
                             {
                                 storeview._isBoxLoading = false;
                             }

                             Dictionary<string, object> analyticsData = new Dictionary<string, object>();
                             analyticsData.Add("Type", _powerpackData.nm);
                             analyticsData.Add("Status", "Fail");
                             analyticsData.Add("coins", _powerpackData.price);
                             AnalyticsManager.FireAnalyticsEvent("StadiumPowerUp", analyticsData);
                         }
                         gameManager.stopLoadingSpinner();
                     }));
                }
                else
                {
                    // Not enough coins or not coin-priced: the loading flag is cleared and the
                    // spinner stopped before the insufficient-coins alert is shown.
                    if (storeview != null)
                    {
                        storeview._isBoxLoading = false;
                    }
                    gameManager.stopLoadingSpinner();
                    UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("insufficientcoins"), LocalizationManager.Instance.GetText("Donthaveenoughcoinstobuy") + " " + LocalizationManager.Instance.GetText("PowerUps").ToUpper() + "!", AlertType.OK, new List<string> { LocalizationManager.Instance.GetText("Ok").ToUpper() },
                        delegate (bool buttonAction)
                        {
                        });
                }
            }
            else
            {
                // Cancel lowers the loading flag and reports a Cancel status.
                if (storeview != null)
                {
                    storeview._isBoxLoading = false;
                }

                Dictionary<string, object> analyticsData = new Dictionary<string, object>();
                analyticsData.Add("Type", _powerpackData.nm);
                analyticsData.Add("Status", "Cancel");
                analyticsData.Add("coins", _powerpackData.price);
                AnalyticsManager.FireAnalyticsEvent("StadiumPowerUp", analyticsData);
            }
        };
        // Placeholders are {0} name, {1} total and {2} quantity. For example, price 50 and
        // quantity 2 read roughly: buy 2 "name" for 100 Coins, with the words taken from
        // localization.
        if (_powerpackData.price > 0)
        {
            alertModel.description = string.Format(LocalizationManager.Instance.GetText("youareabouttobuy") + " {2} \"{0}\" " + LocalizationManager.Instance.GetText("for") + " \n{1} " + LocalizationManager.Instance.GetText("Coins") + ".", _powerpackData.nm, (_powerpackData.price * quantity).ToString(), quantity.ToString());

        }
        else
        {
            alertModel.description = string.Format(LocalizationManager.Instance.GetText("youareabouttobuy") + " \"{0}\" " + LocalizationManager.Instance.GetText("forfree") + ".", _powerpackData.nm);
        }

        alertModel.title = LocalizationManager.Instance.GetText("BuyCombo").ToUpper();
        // The confirmation uses the store alert prefab loaded from Resources at this path.
        alertModel.path = "Prefabs/Alerts/StoreAlertView";
        UIManager.Instance.alertViewController.CreateAlert(alertModel);
    }

    /// <summary>
    /// Disables input on the main and top canvases until AnimationComplete re-enables them. It
    /// downloads the combo image into the temporary cache under its file name, then builds the box
    /// animation under the top canvas with the combo color and sprite.
    /// </summary>
    void OpenBoxAnimation()
    {
        UIManager.Instance.CurrentView.SceneHandler.mainCanvas.GetComponent<CanvasGroup>().interactable = false;
        UIManager.Instance.CurrentView.SceneHandler.topCanvas.GetComponent<CanvasGroup>().interactable = false;
        gameManager.DownloadFile(_powerpackData.a_img, Application.temporaryCachePath, Path.GetFileName(_powerpackData.a_img), QueuePriority.High, null, (sprite) =>
        {
            GameObject box = Instantiate(Resources.Load("Prefabs/Store/Box_PowerUp_Anim")) as GameObject;
            GameManager.getInstance().soundManager.PlaySound(ESoundEffect.comboClip);
            
            box.transform.SetParent(gameManager.sceneHandler.topCanvas.transform, false);
            box.GetComponent<Box>().SetViewForCombo(_powerpackData.clr, sprite);
            gameManager.stopLoadingSpinner();
            CheckAnimation(box);
        });
    }

    /// <summary>
    /// Fills the box slots PowerUp_1, PowerUp_2 and so on in a fixed order: juice, bar, boost,
    /// pack, base cover, insert cover. For example, a combo with bars and base covers puts the bar
    /// icon in PowerUp_1 and the base cover in PowerUp_2. Coins take a slot with no icon, are
    /// credited locally and play the HUD animation.
    /// </summary>
    void CheckAnimation(GameObject box)
    {
        Animator animator = box.GetComponent<Animator>();
        int powerUpcount = 0;
        if(_powerpackData.jucs>0)
        {
            powerUpcount = powerUpcount + 1;
            box.transform.Find("PowerUp_" + powerUpcount + "/PowerUp/Icon").gameObject.GetComponent<Image>().sprite = energyJuc.sprite;
        }
        if (_powerpackData.bars > 0)
        {
            powerUpcount = powerUpcount + 1;
            box.transform.Find("PowerUp_" + powerUpcount + "/PowerUp/Icon").gameObject.GetComponent<Image>().sprite = energyBar.sprite;
        }
        if(_powerpackData.boost>0)
        {
            powerUpcount = powerUpcount + 1;
            box.transform.Find("PowerUp_" + powerUpcount + "/PowerUp/Icon").gameObject.GetComponent<Image>().sprite = energyBoost.sprite;
        }
        if(_powerpackData.p_cnt>0)
        {
            powerUpcount = powerUpcount + 1;
            box.transform.Find("PowerUp_" + powerUpcount + "/PowerUp/Icon").gameObject.GetComponent<Image>().sprite = packImage.sprite;
        }
        if (_powerpackData.b_cvrs > 0)
        {
            powerUpcount = powerUpcount + 1;
            box.transform.Find("PowerUp_" + powerUpcount + "/PowerUp/Icon").gameObject.GetComponent<Image>().sprite = baseCoverImage.sprite;
        }
        if (_powerpackData.i_cvrs > 0)
        {
            powerUpcount = powerUpcount + 1;
            box.transform.Find("PowerUp_" + powerUpcount + "/PowerUp/Icon").gameObject.GetComponent<Image>().sprite = insertCoverImage.sprite;
        }
        if (_powerpackData.coins > 0)
        {
            powerUpcount = powerUpcount + 1;
            box.GetComponent<Box>().coinexist = true;
            box.GetComponent<Box>().PowerUpCount(powerUpcount);
            gameManager.dataHandler.AddLocalUserScore(ScoreType.Coins, _powerpackData.coins,true);
            xpAnimationPosition.GetComponent<Animator>().Play("Hud_anim");

        }

        // The wait is the current state length plus 2 seconds, rising by 0.5 per slot. For
        // example, 3 slots with a 1-second state give 4 seconds. With 0 or more than 7 slots no
        // case matches, so duration keeps its previous value (zero on the first call).
        switch (powerUpcount)
        {
            case 1:
                duration = animator.GetCurrentAnimatorStateInfo(0).length+2f;
                animator.SetTrigger("single");
                break;
            case 2:
                duration = animator.GetCurrentAnimatorStateInfo(0).length + 2.5f;
                animator.SetTrigger("double");
                break;
            case 3:
                duration = animator.GetCurrentAnimatorStateInfo(0).length + 3f;
                animator.SetTrigger("triple");
                break;
            case 4:
                duration = animator.GetCurrentAnimatorStateInfo(0).length + 3.5f;
                animator.SetTrigger("four");
                break;
            case 5:
                duration = animator.GetCurrentAnimatorStateInfo(0).length + 4f;
                animator.SetTrigger("five");
                break;
            case 6:
                duration =  animator.GetCurrentAnimatorStateInfo(0).length + 4.5f;
                animator.SetTrigger("six");
                break;
            case 7:
                duration = animator.GetCurrentAnimatorStateInfo(0).length + 5f;
                animator.SetTrigger("seven");
                break;


        }
        // Every item count except coins is added to the inventory badge total. For example, bars
        // 2, boost 1 and b_cvrs 3 add 6.
        int totalpowerUpCount = _powerpackData.bars + _powerpackData.boost + _powerpackData.jucs + _powerpackData.p_cnt + _powerpackData.b_cvrs + _powerpackData.i_cvrs;
        gameManager.inventoryPacksCount = gameManager.inventoryPacksCount + totalpowerUpCount;
        // The box is destroyed and AnimationComplete runs after the same delay. Invoke looks the
        // method up by name, so renaming AnimationComplete would silently stop the canvases from
        // being re-enabled.
        Destroy(box, duration);
        Invoke("AnimationComplete", duration);
    }

    /// <summary>
    /// Refreshes the inventory badge and clears the loading flag. Outside the store scene it also
    /// resets the store badge to 0. Finally it makes both canvases interactable again.
    /// </summary>
    void AnimationComplete()
    {
        UIManager.Instance.CurrentView.SceneHandler.topPanel.SetImage(ButtonSide.Right, TopBarImages.Inventory, GameManager.getInstance().inventoryPacksCount);

        // "this != null" uses Unity's overloaded equality, which is false once this component has
        // been destroyed.
        if (storeview != null && this != null)
        {
            storeview._isBoxLoading = false;
        }
        if (!GameManager.getInstance().sceneController.CurrentScene.Equals(SceneType.StoreScene))
        {
            UIManager.Instance.CurrentView.SceneHandler.topPanel.SetImage(ButtonSide.Right, TopBarImages.Store, 0);
        }
        UIManager.Instance.CurrentView.SceneHandler.mainCanvas.GetComponent<CanvasGroup>().interactable = true;
        UIManager.Instance.CurrentView.SceneHandler.topCanvas.GetComponent<CanvasGroup>().interactable = true;
    }

    /// <summary>
    /// Buys a pack. After the canPurchase and onboarding checks it shows a confirmation whose
    /// callback picks in-app or coin purchase by purchaseType, and a regular or cover purchase by
    /// packType. Unlike the combo action, it has no storeview loading guard.
    /// </summary>
    public void BuyButtonAction()
	{
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);

        if (!canPurchase)
            return;

        if (gameManager.dataHandler.GetLatestUserDetails().on_boarding.Equals(0))
        {
            StartCoroutine(BuyOnboardingPack());
            return;
        }

        AlertModel alertModel = new AlertModel();
        alertModel.alertType = AlertType.Confirmation;
        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Cancel").ToUpper());
        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Proceed").ToUpper());
        alertModel.buttonTapped = delegate (bool isYesButtonPressed) {
                if (isYesButtonPressed)
                {
                    gameManager.startLoadingSpinner(_sceneHandler.topCanvas.transform);

                    // In-app results come back through the InAppPurchase callback directly,
                    // without the main-thread dispatcher.
                    if (purchaseType == PurchaseType.IAP)
                    {
                            if (packType == EPackType.Regular)
                            { 
							    InAppPurchase.Instance.PurchaseProduct (_packData.app_bndl_id, _packData._id,(isSuccess,response) =>
								{
									if(isSuccess)
									{
										PackPurchaseResponse responseData = JsonUtility.FromJson<PackPurchaseResponse>(response);
										// The VIP length passed on is exp_at minus start_at. For
										// example, start_at 1000 and exp_at 4600 give 3600.
										PurchaseSuccess(responseData.data.cards,responseData.data.pack_info,
											responseData.data.pack_ids,(responseData.data.user_info.exp_at-responseData.data.user_info.start_at));
									}
									else
									{
										PackPurchaseAnalytics("Fail");
									}
									gameManager.stopLoadingSpinner();
								},true);
						}
						else if (packType == EPackType.CardHunterPacks) {
							InAppPurchase.Instance.PurchaseProduct (_packData.app_bndl_id, _packData._id, (isSuccess, response) =>
							{
								// The server counts the covers bought with money; the counts are read again.
								if (isSuccess)
									CardHunterController.Instance.UpdateCovers ();
								else
									PackPurchaseAnalytics ("Fail");
								gameManager.stopLoadingSpinner ();
							}, true);
						}

					} else {

						// Coin purchases of regular packs send the chosen quantity in the
						// request's attributes.
						if(packType == EPackType.Regular)
						{
                            if (userModel.score.coins >= (_packData.price * quantity))
                            {
                                JSONObject postJson = new JSONObject();
                                JSONObject attributeData = new JSONObject();
                                attributeData.AddField("item_id", _packData._id);
                                attributeData.AddField("type", "pack");
                                attributeData.AddField("quantity", quantity);

                                postJson.AddField(UserRequestKeys.attributes, attributeData);

                                gameManager.apiHandler.PurchasePackWithCoins(true, postJson.ToString(), (isSuccess, cards, pack_info, response) =>
                                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                                {
                                    if (isSuccess)
                                    {
                                        iSelectCell.OnSelectCell(this, true);
                                        // Price is cast to int before multiplying. For example,
                                        // price 100 and quantity 3 debit 300 locally.
                                        gameManager.dataHandler.AddLocalUserScore(ScoreType.Coins, -(int)(_packData.price) * quantity,true);

                                        if (response.data.achievement.xp > 0)
                                        {
                                            gameManager.dataHandler.AddLocalUserScore(ScoreType.Xp, response.data.achievement.xp, true);
                                        }
                                        if (response.data.achievement.coin > 0)
                                        {
                                            gameManager.dataHandler.AddLocalUserScore(ScoreType.Coins, response.data.achievement.coin, true);
                                        }
                                        PurchaseSuccess(cards, pack_info, response.data.pack_ids);
                                    }
                                    else
                                    {
                                        // A failure response carries the server's current counts.
                                        // They replace the cached ones and remainingPacks is
                                        // recomputed, so later stepper limits follow server stock.
                                        if (response != null)
                                        {
                                            _packData.cnt = response.error_object.pack_count;
                                            _packData.sold_cnt = response.error_object.pack_sold_count;
                                            _packData.used_cnt = response.error_object.pack_used_count;
                                            remainingPacks = _packData.cnt - (_packData.sold_cnt + _packData.used_cnt);
                                        }
                                        PackPurchaseAnalytics("Fail");
                                    }
                                    gameManager.stopLoadingSpinner();
                                }));
                            }
                            else
                            {
                                gameManager.stopLoadingSpinner();
                                UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("insufficientcoins"), LocalizationManager.Instance.GetText("DontHaveEnoughMoney").ToUpper() + "!", AlertType.OK, new List<string> { LocalizationManager.Instance.GetText("Ok").ToUpper() },
                                    delegate (bool buttonAction)
                                    {
                                    });
                            }
						}
						else if(packType == EPackType.CardHunterPacks)
						{
                            // Cover packs are bought through a separate API in CoversPostAPICall,
                            // which also stops the spinner.
                            if (userModel.score.coins >= (_packData.price * quantity))
                            {
                                CoversPostAPICall();

                            }
                            else
                            {
                                gameManager.stopLoadingSpinner();
                                UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("insufficientcoins"), LocalizationManager.Instance.GetText("DontHaveEnoughMoney").ToUpper() + "!", AlertType.OK, new List<string> { LocalizationManager.Instance.GetText("Ok").ToUpper() },
                                    delegate (bool buttonAction)
                                    {
                                    });
                            }
                        }
					}
				}
                else
                {
                    // Declining the confirmation only reports a Cancel event; the spinner was
                    // never started.
                    PackPurchaseAnalytics("Cancel");
                }
			};

			// Coin packs show total price and quantity, or FREE at price 0. In-app packs show the
			// store's local price string when it is non-empty, otherwise "$ " and the server
			// price.
			if (_packData.price_typ == 1) {
				if (_packData.price > 0) {
					alertModel.description = string.Format (LocalizationManager.Instance.GetText("youareabouttobuy") + " {2} " + "\"{0}\" " + LocalizationManager.Instance.GetText("for") +" \n{1} "+ LocalizationManager.Instance.GetText("Coins")+".", _packData.nm, (_packData.price * quantity).ToString(), quantity.ToString ());
				} else {
                    alertModel.description = string.Format(LocalizationManager.Instance.GetText("youareabouttobuy") + " \"{0}\" "+LocalizationManager.Instance.GetText("forfree")+".", _packData.nm);
                }
			} else {
				string localPrice = "$ " + _packData.price;

				string price = InAppPurchase.Instance.GetLocalPrice (_packData.app_bndl_id);

				if (!string.IsNullOrEmpty (price)) {
					localPrice = price;
				} else {
					localPrice = "$ " + _packData.price;
				}
                alertModel.description = string.Format(LocalizationManager.Instance.GetText("youareabouttobuy") + " \"{0}\" " + LocalizationManager.Instance.GetText("for") +"\n{1}.", _packData.nm, localPrice);
			}

            // Same alert prefab as the combo flow, with the pack purchase title.
            alertModel.title = LocalizationManager.Instance.GetText("BuyPack").ToUpper();
            alertModel.path = "Prefabs/Alerts/StoreAlertView";
            UIManager.Instance.alertViewController.CreateAlert(alertModel);
	}


	/// <summary>
	/// Posts the cover pack id and quantity. On success it plays the cover box animation, adds
	/// covers to the CardHunterController totals, reports the purchase and resets the stepper to 1.
	/// The spinner stops in both outcomes.
	/// </summary>
	void CoversPostAPICall ()
	{
		GameManager.getInstance().apiHandler.PurchaseCover(true, _packData._id, quantity, (isSuccess,packDetails)  =>
			UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
					if (isSuccess) {
						
						Debug.LogError ("Purchase Completed");

						Transform parentObj = UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform;
                        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.box_Opening);

						GameObject Box_Prefab = Resources.Load<GameObject> ("Prefabs/Store/BoxCoverOpen_Anim");
						GameObject boxObj = Instantiate <GameObject> (Box_Prefab, parentObj, false) as GameObject;

						boxObj.GetComponent<Box> ().SetViewForCover (_packData.GetCoverType (_packData.nm));
						minus.interactable = false;

						// Base covers take priority as in SetCardHunterCoverCount. For example,
						// b_cvrs 5 with quantity 3 adds 15 base covers.
						if (_packData.b_cvrs > 0) {
							CardHunterController.Instance.baseCovers += _packData.b_cvrs * quantity;
						} else if (_packData.i_cvrs > 0) {
							CardHunterController.Instance.insertCovers += _packData.i_cvrs * quantity;
						}
						Dictionary<string, object> analyticsData = new Dictionary<string, object>();
						analyticsData.Add("CoverName", _packData.nm);
						analyticsData.Add("Price", _packData.price);
						analyticsData.Add("Quantity", quantity);
						AnalyticsManager.FireAnalyticsEvent("CoverPurchase", analyticsData);
						// Reset after the analytics event so that the event reports the quantity
						// actually bought.
						quantity = 1;
						quatityText.text = quantity.ToString ();
					} 
					else {
						
						Debug.LogError ("Purchase Failed");

					}
					gameManager.stopLoadingSpinner ();
				}
			)
		);
	}


	/// <summary>
	/// Opens the purchase popup, whose callback plays out the chosen option. Analytics and the
	/// sold-out check run right after the popup is created, before the user picks.
	/// </summary>
	void PurchaseSuccess (List<Card> cards, PackDetail purchasedPack, List<string> pack_ids, int expireTime = 0)
	{
		GameObject popupObj = Instantiate (Resources.Load ("Prefabs/Store/StorePurchasePopUp"), _sceneHandler.topCanvas.transform, false) as GameObject;
		popupObj.GetComponent<PurchaseSuccessPopUp> ().SetData (0, 3, delegate(int option, int purchasedQuantity) {
			// Option 0 sends status 1 for the purchased pack ids, adds the returned card count to
			// local scores and plays the opening animation. Option 1 plays the move-to-inventory
			// animation. Option 2 shows the consolidated card view, sends the same status update,
			// adds scores and calls EnableVIP.
			switch (option) {
			case 0:
				gameManager.apiHandler.UpdatePackStatusForPackId(true,1,pack_ids,(successStatus,purchasedCards)  =>
						UnityMainThreadDispatcher.Instance().Enqueue(() =>
							{												
								GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Cards, purchasedCards.Count,true);								
								GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Packs, quantity,true);							
							}
						)
					);

				ShowPackAnimation (cards, purchasedPack, expireTime, purchasedQuantity);
				break;
			case 1:
				ShowPackMovingAnimation (purchasedPack, expireTime, purchasedQuantity);
				break;
			case 2:
				bool isIAP = false;
				if (purchaseType == PurchaseType.IAP)
					isIAP = true;

                        
                        GameObject consolidatedCardsView = Instantiate(Resources.Load("Prefabs/Store/ConsolidatedView"), _sceneHandler.topCanvas.transform, false) as GameObject;
				consolidatedCardsView.transform.Find("ConsolidatedCardTableView").GetComponent<ConsolidatedCardsView> ().SetData (cards, isIAP, expireTime/*from api*/, "YourCards");
				gameManager.apiHandler.UpdatePackStatusForPackId(true,1,pack_ids,(isSuccess,purchasedCards)  =>
					UnityMainThreadDispatcher.Instance().Enqueue(() =>
						{								
							GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Cards, purchasedCards.Count,true);
							GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Packs, purchasedQuantity,true);

							GameManager.getInstance().EnableVIP(isIAP,expireTime);
						}
					)
				);

				break;
			}
        }, quantity);
		// Recording the claim lets a later SetData of this cell show CLAIMED for a free pack.
		if(_packData.price_typ == 1 && _packData.price == 0) {
			isFreePackClaimed = true;
		}

		PackPurchaseAnalytics ("Success");
		CheckForSoldCondition ();
	}

	/// <summary>
	/// Deletes any cached bottom and top images for this pack, keyed by pack_real_id, so the
	/// downloads write fresh files. It fetches the bottom image, then the top image in its
	/// callback, and only then starts the "Later" animation with no cards.
	/// </summary>
	void ShowPackMovingAnimation (PackDetail purchasedPack, int expireTime, int purchasedQuantity)
	{
		if (File.Exists (Application.temporaryCachePath + "/PackImages/" + purchasedPack.pack_real_id + "_b")) {
			File.Delete (Application.temporaryCachePath + "/PackImages/" + purchasedPack.pack_real_id + "_b");
		}

		if (File.Exists (Application.temporaryCachePath + "/PackImages/" + purchasedPack.pack_real_id + "_t")) {
			File.Delete (Application.temporaryCachePath + "/PackImages/" + purchasedPack.pack_real_id + "_t");
		}

		gameManager.startLoadingSpinner (_sceneHandler.topCanvas.transform);

		// Placeholders that the download callbacks replace before LoadAnimation reads them.
		Sprite bottomSprite = new Sprite ();
		Sprite topSprite = new Sprite ();

		gameManager.DownloadFile (purchasedPack.a_btm_img, Application.temporaryCachePath + "/PackImages", purchasedPack.pack_real_id + "_b", QueuePriority.VeryHigh, null, delegate (Sprite sprite) {

			bottomSprite = sprite;

			gameManager.DownloadFile (purchasedPack.a_tp_img, Application.temporaryCachePath + "/PackImages", purchasedPack.pack_real_id + "_t", QueuePriority.VeryHigh, null, (stripSprite) =>
				{
					topSprite = stripSprite;

					LoadAnimation (bottomSprite, topSprite, null, "Later", expireTime, purchasedQuantity);

					gameManager.soundManager.PlaySound(ESoundEffect.packs_card_to_inventory);
						
				});
		});
	}

	/// <summary>
	/// Same flow as ShowPackMovingAnimation but keyed by _id, and it uses the "Purchase" trigger
	/// with the card list. Each card image is queued for download into the PackCards cache with no
	/// callback before the pack images load.
	/// </summary>
	void ShowPackAnimation (List<Card> cards, PackDetail purchasedPack, int expireTime, int purchasedQuantity)
	{
		
		if (File.Exists (Application.temporaryCachePath + "/PackImages/" + purchasedPack._id + "_b")) {
			File.Delete (Application.temporaryCachePath + "/PackImages/" + purchasedPack._id + "_b");
		}

		if (File.Exists (Application.temporaryCachePath + "/PackImages/" + purchasedPack._id + "_t")) {
			File.Delete (Application.temporaryCachePath + "/PackImages/" + purchasedPack._id + "_t");
		}

		gameManager.startLoadingSpinner (_sceneHandler.topCanvas.transform);
		for (int i = 0; i < cards.Count; i++) {
			gameManager.DownloadFile (cards [i].img, Application.temporaryCachePath + "/PackCards", Path.GetFileName (cards [i].img), QueuePriority.High, null, null);
            // Runs once per card, inside the loop, right after each download is queued.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
		}

		Sprite bottomSprite = new Sprite ();
		Sprite topSprite = new Sprite ();

		gameManager.DownloadFile (purchasedPack.a_btm_img, Application.temporaryCachePath + "/PackImages", purchasedPack._id + "_b", QueuePriority.VeryHigh, null, delegate (Sprite sprite) {

			bottomSprite = sprite;

			gameManager.DownloadFile (purchasedPack.a_tp_img, Application.temporaryCachePath + "/PackImages", purchasedPack._id + "_t", QueuePriority.VeryHigh, null, (stripSprite) =>
				{
					topSprite = stripSprite;

					LoadAnimation (bottomSprite, topSprite, cards, "Purchase", expireTime, purchasedQuantity);

				}
			);
		});
			
	}

	/// <summary>
	/// Stops the spinner started by the calling animation method, instantiates the animation set
	/// under the top canvas and hands it the sprites, cards, trigger, purchase kind, VIP length and
	/// quantity.
	/// </summary>
	void LoadAnimation (Sprite bottomSprite, Sprite topSprite, List<Card> cards, string trigger, int expireTime, int purchasedQuantity)
	{
		bool isIAP = false;
		if (purchaseType == PurchaseType.IAP)
			isIAP = true;
		gameManager.stopLoadingSpinner ();

		GameObject packSetObj = Instantiate (Resources.Load ("Prefabs/Store/StorePackAnimSet"), _sceneHandler.topCanvas.transform, false) as GameObject;
		StorePackAnimationHandler packHandler = packSetObj.GetComponent <StorePackAnimationHandler> ();
		packHandler.SetPackImages (bottomSprite, topSprite, cards, trigger, isIAP, expireTime, purchasedQuantity);
	}

	/// <summary>
	/// Toggles the details side. Before flipping to the back outside onboarding, it flips back
	/// every sibling under the grandparent, so a single cell shows its back at a time. This expects
	/// each sibling's first child to carry a StorePackItem. The new state is written into _packData
	/// for SetData to restore.
	/// </summary>
	public void FlipButtonAction ()
	{
		if (isFlipped) {
			isFlipped = false;
			flipAnimator.SetTrigger ("FlipBack");
		} else {
            if (gameManager.dataHandler.GetLatestUserDetails().on_boarding.Equals(0))
            {
                // During onboarding only this cell is touched. isFlipped is false here, so
                // FlipBack only records that state in the data.
                FlipBack();
            }
            else
            {
                for (int i = 0; i < transform.parent.parent.childCount; i++)
                {
                    transform.parent.parent.GetChild(i).GetChild(0).GetComponent<StorePackItem>().FlipBack();
                }
            }
			isFlipped = true;
			flipAnimator.SetTrigger ("Flip");
		}

		if (_packData != null) {
			_packData.isFlipped = isFlipped;
		}
	}
	/// <summary>
	/// Returns to the front when flipped and does nothing otherwise. Sibling cells call it from
	/// FlipButtonAction.
	/// </summary>
	public void FlipBack ()
	{
		if (isFlipped) {
			isFlipped = false;
			flipAnimator.SetTrigger ("FlipBack");
		}
		if (_packData != null) {
			_packData.isFlipped = isFlipped;
		}
	}

	/// <summary>
	/// Raised by the flip animation. The faces change when this event fires, not when the trigger
	/// is set.
	/// </summary>
	public void OnFlipAnimEvent ()
	{
		flipObject.SetActive (false);
		flipBackObject.SetActive (true);
	}

	/// <summary>
	/// Raised by the flip-back animation to show the front face again.
	/// </summary>
	public void OnFlipBackAnimEvent ()
	{
		flipObject.SetActive (true);
		flipBackObject.SetActive (false);
	}

	/// <summary>
	/// Guided onboarding purchase. It shows the spinner, finds the OnBoardingView and waits for its
	/// tap animation, then buys the pack with coins without a quantity field. On success it hides
	/// the guide bubble, debits coins, advances the onboarding step on the server, and after that
	/// update succeeds sends pack status 1 and plays the pack animation for one pack.
	/// </summary>
	IEnumerator BuyOnboardingPack ()
    {
		gameManager.startLoadingSpinner (_sceneHandler.topCanvas.transform);
        OnBoardingView onboardingView = FindObjectOfType<OnBoardingView>();

        //Tap  on Get button click animation
        yield return StartCoroutine(onboardingView.PackItemAction());

        JSONObject postJson = new JSONObject();
        JSONObject attributeData = new JSONObject();

        attributeData.AddField("item_id",_packData._id);
        attributeData.AddField("type","pack");

        postJson.AddField(UserRequestKeys.attributes, attributeData);

        gameManager.apiHandler.PurchasePackWithCoins(true,postJson.ToString(),(isSuccess,cards,pack_info,response) =>
             UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (isSuccess)
                    {
                        onboardingView.go_BubbleGuide.SetActive(false);
                        gameManager.dataHandler.AddLocalUserScore(ScoreType.Coins, -(int)_packData.price*quantity,true);
                        // The next step is sent as a string. For example, step 3 is sent as "4".
                        int step_count = FindObjectOfType<OnBoardingView>().GetStepCount();

                        step_count++;
                        Dictionary<string,string> posJson = new Dictionary<string, string>();
                        JSONObject onboard = new JSONObject();
                        onboard.AddField(UserDetailsRequestKeys.on_boarding_step_count, step_count.ToString());
                        // The source is "Social" when the stored source matches that text exactly;
                        // any other value is sent as "Guest".
                        if (gameManager.dataHandler.GetLatestUserDetails().source == "Social")
                        {
                            onboard.AddField(UserDetailsRequestKeys.source, "Social");

                        }
                        else
                        {
                            onboard.AddField(UserDetailsRequestKeys.source, "Guest");
                        }
                        posJson.Add(UserRequestKeys.attributes, onboard.ToString());

                        // The user-update callback and the pack-status callback inside it run
                        // without the main-thread dispatcher.
                        gameManager.apiHandler.UpdateUserDetails(posJson, null, string.Empty, string.Empty, false, (status) =>
                        {
                            if (status)
                            {
                                List<string> pack_ids = new List<string>();
                                pack_ids.Add(pack_info.pId);
                                gameManager.apiHandler.UpdatePackStatusForPackId(false, 1, pack_ids, (successStatus, purchasedCards) =>
                                    {
                                    GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Packs, 1, true);
                                    GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Cards, purchasedCards.Count, true);
                                });

                                // The spinner keeps running until LoadAnimation stops it after
                                // both pack images have downloaded.
                                ShowPackAnimation(cards, pack_info, 0, 1);
                            }
                            else
                            {
                                gameManager.stopLoadingSpinner();
                            }
                        });
                    }
                    else
                    {
                        gameManager.stopLoadingSpinner();
                    }

                }));

    }

	/// <summary>
	/// Raises quantity by one within the stock, MaxQuantity and coin limits, disabling plus and
	/// showing a popup when the next step is blocked. For example, with 350 coins, price 100 and 10
	/// left, presses take quantity from 1 to 2 to 3; then 400 exceeds 350, so plus turns off with
	/// the not-enough-money popup.
	/// </summary>
	public void OnPlusAction ()
	{		
		if (packType == EPackType.Regular) {			
			if (remainingPacks > 0 && quantity < remainingPacks && quantity < MaxQuantity) {
				if(userModel.score.coins < (_packData.price * quantity))
				{
					popup.SetActive (true);
					plus.interactable = false;
					popupText.text = LocalizationManager.Instance.GetText("DontHaveEnoughMoney").ToUpper();
				}
                else
                {
                    quantity++;
                    quatityText.GetComponent<RectTransform>().DOPunchScale(new Vector3(1f, 1f, 0f), 0.15f, 1, 1f);
                    if (userModel.score.coins < (_packData.price * (quantity + 1)))
                    {
                        popup.SetActive(true);
                        plus.interactable = false;
                        popupText.text = LocalizationManager.Instance.GetText("DontHaveEnoughMoney").ToUpper();
                    }
                }
				// The maximum message wins over the stock message. For example, with 3 packs left,
				// stepping from 2 to 3 shows the not-available popup and disables plus.
				if (quantity >= MaxQuantity) {
					popup.SetActive (true);
					popupText.text = LocalizationManager.Instance.GetText("maximumPurchaselimit") +" "+ MaxQuantity+" "+LocalizationManager.Instance.GetText("Packs").ToUpper() + ".";
					plus.interactable = false;
				} else if (quantity >= remainingPacks) {
					
					popup.SetActive (true);
					popupText.text = LocalizationManager.Instance.GetText("Requiredquantityof").ToUpper()+" "+LocalizationManager.Instance.GetText("Packs").ToUpper()+ LocalizationManager.Instance.GetText("isnotavailable").ToUpper()+".";
					plus.interactable = false;
				}
				// Once quantity can exceed 1, minus is reopened.
				if (!minus.interactable) {
					minus.interactable = true;
				}
			} else {
				
				// Already at a limit: the popup explains which one and plus stays off without
				// changing quantity.
				if (quantity >= MaxQuantity) {
					popup.SetActive (true);
					popupText.text = LocalizationManager.Instance.GetText("maximumPurchaselimit") +" "+ MaxQuantity +" "+LocalizationManager.Instance.GetText("Packs").ToUpper()+ ".";
				} else if (quantity >= remainingPacks) {
					
					popup.SetActive (true);
					popupText.text = LocalizationManager.Instance.GetText("Requiredquantityof").ToUpper()+" "+LocalizationManager.Instance.GetText("Packs").ToUpper()+ LocalizationManager.Instance.GetText("isnotavailable").ToUpper()+".";
				}
				plus.interactable = false;
			}
			quatityText.text = quantity.ToString ();

		} else if (packType == EPackType.CardHunterPacks) {

            // Cover packs have no stock cap; only coins and MaxQuantity limit the count.
            if (userModel.score.coins < (_packData.price * quantity))
            {
                popup.SetActive(true);
                plus.interactable = false;
                popupText.text = LocalizationManager.Instance.GetText("DonthaveEnoughcoinsforCovers").ToUpper();
            }
            else
            {
                quantity++;
                quatityText.GetComponent<RectTransform>().DOPunchScale(new Vector3(1f, 1f, 0f), 0.15f, 1, 1f);
                if (userModel.score.coins < (_packData.price * (quantity + 1)))
                {
                    popup.SetActive(true);
                    plus.interactable = false;
                    popupText.text = LocalizationManager.Instance.GetText("DonthaveEnoughcoinsforCovers").ToUpper();
                }
            }
            if (!minus.interactable)
            {
                minus.interactable = true;
            }
            quatityText.text = quantity.ToString();

			if (quantity >= MaxQuantity) {
				popup.SetActive (true);
				popupText.text = LocalizationManager.Instance.GetText("maximumPurchaselimit") + (MaxQuantity) + " " + LocalizationManager.Instance.GetText("Covers").ToUpper() + "";
				plus.interactable = false;
			}
			if (!minus.interactable) {
				minus.interactable = true;
			}
		} else {
			
			// Pack types other than Regular or CardHunterPacks never increase quantity; plus is
			// simply disabled.
			if (quantity >= MaxQuantity) {
				popup.SetActive (true);
				popupText.text = LocalizationManager.Instance.GetText("maximumPurchaselimit") + " " + MaxQuantity + " " + LocalizationManager.Instance.GetText("Packs").ToUpper() + ".";
			} else if (quantity >= remainingPacks) {
				
				popup.SetActive (true);
				popupText.text = LocalizationManager.Instance.GetText("Requiredquantityof").ToUpper() + " " + LocalizationManager.Instance.GetText("Packs").ToUpper() + LocalizationManager.Instance.GetText("isnotavailable").ToUpper() + ".";
			}
			plus.interactable = false;
		}

	}

	/// <summary>
	/// Lowers quantity when stock remains and quantity is above 1, or for cover packs with no lower
	/// check. It reopens plus, and hides the popup once the new total is affordable and non-zero.
	/// Reaching 1 disables minus.
	/// </summary>
	public void OnMinusAction ()
	{
		if ((remainingPacks > 0 && quantity > 1) || packType == EPackType.CardHunterPacks) {			
			quantity--;
            quatityText.GetComponent<RectTransform>().DOPunchScale(new Vector3(1f, 1f, 0f), 0.15f, 1, 1f);
			if (!plus.interactable) {
				plus.interactable = true;
			}

            if (userModel.score.coins >= (_packData.price * quantity) && quantity!=0)
            {
                popup.SetActive(false);
                plus.interactable = true;
            }

        } else {
			minus.interactable = false;
		}
		if (quantity == 1) {
			minus.interactable = false;
		}
		quatityText.text = quantity.ToString ();
	}
	/// <summary>
	/// Runs after a purchase, before local counts are refreshed, so the +1 counts the pack just
	/// bought. For example, cnt 10, sold 8 and used 1 reach 10 and show the sold-out panel.
	/// Otherwise, outside onboarding, the stepper is reset to 1 and coin packs re-check
	/// affordability.
	/// </summary>
	void CheckForSoldCondition()
    {
		if(packType == EPackType.Regular && (_packData.sold_cnt + _packData.used_cnt + 1 >= _packData.cnt)) {
			soldOutPanel.SetActive (true);
			canPurchase = false;
			DisableButtons();
            if (quatityText != null)
            {
                quatityText.enabled = false;
            }
        }
        else if(!userModel.on_boarding.Equals(0))
        {
            if(plus!=null && minus!=null && quatityText!=null)
            {
                quantity = 1;
                quatityText.text = "1";
                if (purchaseType == PurchaseType.Coins)
                {
                    plus.interactable = true;
                    minus.interactable = true;
                    popup.SetActive(false);
                    // The check uses the userModel snapshot and skips free packs, so a price of 0
                    // never triggers the popup.
                    if ((_packData != null) && (userModel.score.coins < (_packData.price * quantity) && _packData.price != 0))
                    {
                        popup.SetActive(true);
                        plus.interactable = false;
                        popupText.text = LocalizationManager.Instance.GetText("DontHaveEnoughMoney");
                    }
                }
            }
            
        }
        
	}

    /// <summary>
    /// Does nothing unless both buttons are assigned. Otherwise it disables both, leaving the
    /// quantity label as it is.
    /// </summary>
    void DisableButtons()
    {
        if(plus!=null && minus!=null)
        {
            plus.interactable = false;
            minus.interactable = false;
        }       
    }

    /// <summary>
    /// The sold-out panel is visible exactly when status is false, and canPurchase follows status.
    /// </summary>
    void SetStatus(bool status)
    {
        soldOutPanel.SetActive(!status);
        canPurchase = status;
	}

	/// <summary>
	/// Reports the pack outcome as "Pack", or as "ContextPackPurchase" when typ is "Contest". Qty
	/// is fixed at 1 while the chosen quantity goes in a separate field. On Success it also fires
	/// the purchase activity and an AppsFlyer rich event, and for in-app purchases a Purchase event
	/// with the coin balance.
	/// </summary>
	void PackPurchaseAnalytics(string status)
	{
		scoreCoins = gameManager.dataHandler.GetLatestUserDetails ().score.coins;
		
		string eventType = "Pack";
		int playerLevel = gameManager.dataHandler.GetLatestUserDetails ().score.level;
		Dictionary<string, object> analyticsData = new Dictionary<string, object>();
		analyticsData.Add("StoreDrivenFrom", _drivenFrom);
		if(_packData.typ=="Contest")
		{
			eventType = "ContextPackPurchase";
			analyticsData.Add("ContextPackName", _packData.nm);
		}
		else
		{
			analyticsData.Add("PackName", _packData.nm);
		}
		analyticsData.Add("Qty", 1);
		analyticsData.Add("Price", _packData.price);
		analyticsData.Add("CurrentLevel", playerLevel);
		analyticsData.Add("isOfferedPack", _packData.on_offer);
		analyticsData.Add("Status", status);
		analyticsData.Add("isGuestUser",( !GameManager.getInstance().IsRegisteredUser()).ToString());
		analyticsData.Add("quantity", quantity);

		AnalyticsManager.FireAnalyticsEvent(eventType, analyticsData);

		if (status.Equals("Success"))
		{
			AnalyticsManager.FireActivity("PurchasedPacks");

			Dictionary<string, string> loggingInfo = new Dictionary<string, string>();
			loggingInfo.Add("af_Qty", "1");
			loggingInfo.Add("af_Price", _packData.price.ToString());
			loggingInfo.Add("af_isOfferedPack", _packData.on_offer.ToString());
			AppsFlyer.trackRichEvent("pack_purchased", loggingInfo);

			if (purchaseType == PurchaseType.IAP)
			{				
				Dictionary<string, object> purchaseAnalyticsData = new Dictionary<string, object>();
				purchaseAnalyticsData.Add("StoreDrivenFrom", _drivenFrom);
				purchaseAnalyticsData.Add("ProductType", "Pack");
				purchaseAnalyticsData.Add("ProductName", _packData.nm);
				purchaseAnalyticsData.Add("Price", _packData.price);
				purchaseAnalyticsData.Add("CoinBalance", scoreCoins);
				purchaseAnalyticsData.Add("isGuestUser",( !GameManager.getInstance().IsRegisteredUser()).ToString());
				AnalyticsManager.FireAnalyticsEvent("Purchase", purchaseAnalyticsData);
			}
		}
	}
}

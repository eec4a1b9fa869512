/*
 * Runs the store screen. On Start it reads optional deep-link data from the scene controller,
 * fetches brand lists and coin bundles from the API, and fills the packs, boxes, VIP and coins
 * tables. Each request's result is handled on Unity's main thread and reported to DataLoaded,
 * which opens the store only after both flags are set, or hands control back to the scene handler
 * when either returns 401. Users whose on_boarding is 0 instead get one dummy pack and the
 * onboarding overlay, driven by the saved step. Tab toggles, subview push and pop, and score
 * events then switch the active table and keep the title and coin count current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using frame8.ScrollRectItemsAdapter.GridExample;
public class StoreView : PaniniBase
{
   
    /// <summary>
    /// Indexed as the switches use them: 0 packs, 1 boxes, 2 coins, 3 VIP, 4 power ups. Both
    /// currentTab and the deep-link loadTab value index into this array.
    /// </summary>
    public Toggle[] allTabs;
    /// <summary>
    /// Selection marker that SelectTab slides to the chosen toggle's local x position.
    /// </summary>
    public RectTransform tabSelectionTrans;
    
    /// <summary>
    /// Shows the coin total, abbreviated in millions above one million, so 2,500,000 shows as
    /// "2.5M". Start and UpdateScore set it.
    /// </summary>
    public Text totalCoinsText;
    /// <summary>
    /// Shown on the coins tab only when the loaded bundle list is empty.
    /// </summary>
    public Text wipText;
    public StoreBrandScrollView packsTableView;
    public StoreBrandScrollView boxesTableView;
    public StoreCoinsScrollView coinsTableView;
    public StoreBrandScrollView vipTableView;
    public TabBarAnimationHandler tabBarAnimationHandler;
    public GameObject xpPanel;
    public GameObject freeCoins;
    public GameObject tapJoyPanel;
    /// <summary>
    /// Shows the dummy pack during onboarding. Start destroys it in the normal path, which is why
    /// the coins tab null-checks it before use.
    /// </summary>
    public StorePackItem onboaringDummyPackObject;
    public Text inCount;
    /// <summary>
    /// Copied from GameManager.storeDriven in Start and passed to each table's SetData.
    /// </summary>
    public string drivenFrom;
    public bool _isBoxLoading;
    
    /// <summary>
    /// Null until Start reads or fetches the details. SelectTab reads on_boarding from it.
    /// </summary>
    private UserDetailsResponseModel userDetails;
   

    /// <summary>
    /// Brand subsets are filtered from the brand response in ord order, and a deep-linked brand is
    /// moved to the front.
    /// </summary>
    private List<BrandDetail> packsList = new List<BrandDetail>();
    private List<BrandDetail> boxesList = new List<BrandDetail>();
    /// <summary>
    /// Holds whichever of the VIP pack and VIP box subsets is larger.
    /// </summary>
    private List<BrandDetail> vipList = new List<BrandDetail>();
    /// <summary>
    /// Stays null until the coins request succeeds. SelectTab treats null as not loaded and skips
    /// the empty-list message.
    /// </summary>
    private List<CoinsBundle> coinsBundleList;

    private int currentTab = 0;
    private Text topPanelText;
    private GameManager gameManager;
    /// <summary>
    /// Set only when scene data carries loadTab. Its t value selects the tab type, bId is matched
    /// against brand ids and pId against pack or bundle ids.
    /// </summary>
    private Others deepLinkData;
    /// <summary>
    /// Filled with the first pack of the first pack brand on the onboarding path.
    /// </summary>
    private PackDetail onboaringDummyPack = new PackDetail();
    /// <summary>
    /// This flag and coinsLoaded must both be true before ShowStore runs. A successful response
    /// from the matching request sets each one.
    /// </summary>
    private bool brandLoaded = false;
    private bool coinsLoaded = false;

    /// <summary>
    /// Hides child 1 and the coins table's parent, the same objects OnAddSubView hides on the coins
    /// tab. It then pushes the TapJoy panel as a subview and logs the tap with empty event data.
    /// </summary>
    public void FreeCoinButtonAction()
    {
		transform.GetChild(1).gameObject.SetActive(false);
		
		coinsTableView.transform.parent.gameObject.SetActive(false);
        gameManager.CreateSubView("Prefabs/Store/TapJoyPanel", 0);

        Dictionary<string, object> eventData = new Dictionary<string, object>();
        AnalyticsManager.FireAnalyticsEvent("TapOnFreeCoins", eventData);
    }
	
	
	 protected override void Awake()
    {
        base.Awake();
        // Subscribing in Awake lets tab taps reach SelectTab from the first frame. OnDestroy
        // removes the handler.
        tabBarAnimationHandler.tabAction += SelectTab;
    }

    protected override void Start()
    {
        base.Start();
        currentTab = 0;
        // Deep-link data is read before any request is made, so the callbacks can reorder lists
        // and pick a tab.
        SceneController.SceneData sceneData = GameManager.getInstance().sceneController.Data;
        if ((sceneData != null) && sceneData.data != null && sceneData.data.ContainsKey("loadTab"))
        {
            // Whenever loadTab is present, it must hold an int and Data must hold an Others, or
            // these casts throw InvalidCastException.
            currentTab = (int)sceneData.data["loadTab"];
            deepLinkData = (Others)sceneData.data["Data"];
        }

        // gameManager must be assigned here, before the API calls below use it.
        gameManager = GameManager.getInstance();
        gameManager.stopLoadingSpinner();
	
        
		// Hides the top panel's scroll text and search field so only its title shows. The title
		// text is kept in topPanelText for tab names.
		TopPanel topPanel = UINavigationController.topPanel;
        topPanel.go_TextScroll.SetActive(false);
        topPanel.searchInputField.gameObject.SetActive(false);
        topPanelText = topPanel.titleText;
        topPanelText.gameObject.SetActive(true);

        userDetails = gameManager.dataHandler.GetLatestUserDetails();
		drivenFrom = gameManager.storeDriven;
        if (userDetails != null && userDetails.on_boarding.Equals(0))
        {
            // During onboarding, the main canvas and the top panel stop taking input.
            SceneHandler.mainCanvas.GetComponent<CanvasGroup>().interactable = false;
            SceneHandler.topPanel.GetComponent<CanvasGroup>().interactable = false;
        }
		// Keeps the coin text in step with score events. OnDestroy removes this handler.
		gameManager.dataHandler.OnScoreUpdate += UpdateScore;
        // Without cached details they are fetched first, and the callback fills the coin text from
        // the latest details.
        if (userDetails == null)
        {
            gameManager.dataHandler.GetUpdatedUserDetails (true, (UserDetailsResponseModel action) => {
				if(action != null){
					userDetails = action;
					int coins = gameManager.dataHandler.GetLatestUserDetails().score.coins;
					// Only values strictly above 1,000,000 are abbreviated: 2,500,000 becomes
					// "2.5M", while exactly 1,000,000 stays "1000000".
					if(coins > 1000000)
					{
						totalCoinsText.text = string.Format("{0:0.0}M", (coins / 1000000f));
					}

					else
						totalCoinsText.text = coins.ToString();
                }
            });
        }
        else
        {
            int coins = gameManager.dataHandler.GetLatestUserDetails().score.coins;
            if(coins > 1000000)
            {
            totalCoinsText.text = string.Format("{0:0.0}M", (coins / 1000000f));
            }
            else 
                totalCoinsText.text =coins.ToString();
	}

        wipText.gameObject.SetActive(false);
       
        // Sets the top panel's right button to the inventory image, passing the inventory pack
        // count.
        topPanel.SetImage(ButtonSide.Right, TopBarImages.Inventory, gameManager.inventoryPacksCount);
      // The onboarding path runs only when on_boarding is 0 and no OnBoardingView is already in
      // the scene. Otherwise the full store loads.
      if(userDetails != null && userDetails.on_boarding.Equals(0) && FindObjectOfType<OnBoardingView>() == null)
            {
            	// Onboarding needs a single pack. Brands listed in pack_brand_ids are kept, and
            	// the packs of the first one are fetched.
            	gameManager.apiHandler.GetAllBrands (true, "0", "10", (bool isSuccess, int expireCode, BrandData brandData) => {UnityMainThreadDispatcher.Instance().Enqueue(()=>{

                    if (isSuccess)
                    {
                        var dummyBrandIds = new List<BrandDetail>();
                        if (brandData.pack_brand_ids != null && brandData.pack_brand_ids.Count > 0)
                        {
                            dummyBrandIds = brandData.brands.Where(obj => brandData.pack_brand_ids.Contains(obj._id)).ToList();
                            
                        }
						
						// With no pack brand, the brand side is marked loaded at once, so the
						// coins request alone decides when the store shows.
						if (dummyBrandIds.Count == 0)
						{
							brandLoaded = true;
							DataLoaded(expireCode == HTTPResponseCodes.UNAUTHORIZED);
							return;
						}
						gameManager.apiHandler.GetPacks(true, "0", dummyBrandIds[0]._id, "1", "false", (bool isPackSuccess, int packStatusCode, List<PackDetail> packsList) => {UnityMainThreadDispatcher.Instance().Enqueue(()=> {
							if (isPackSuccess)
							{
								if(packsList == null){
									packsList = new List<PackDetail>();
								}
						       
								// An empty pack list leaves the dummy pack object without data,
								// but brandLoaded is still set.
								if (packsList.Count > 0)
								{
									onboaringDummyPack = packsList[0];
									onboaringDummyPackObject.SetData(onboaringDummyPack, string.Empty, null, null, true);
								}
							   
								brandLoaded = true;
								// True only for status 401. In the failure branches below, only a
								// 401 reaches DataLoaded; any other failure leaves brandLoaded
								// false, so this request never opens the store.
								bool isSessionExpired = packStatusCode == 401 ? true : false;
								DataLoaded(isSessionExpired);
							}
							else
							{
								bool isSessionExpired = packStatusCode == 401 ? true : false;
								if (isSessionExpired)
								{
									DataLoaded(isSessionExpired);
								}
							}
						});});
                    }
                    else
                    {
                        bool isSessionExpired = expireCode == 401 ? true : false;
                        if (isSessionExpired)
                        {
                            DataLoaded(isSessionExpired);
                        }
                    }
				});});
			
                // At step 4, the step count is raised to 5 and saved with source "Social", or
                // "Guest" for any other source. Details are then refetched, and the onboarding
                // view starts from the refreshed data. If the update or the fetch fails, no view
                // is started.
                if (userDetails.on_boarding_step_count.Equals(4))
                {
                    int onBoardingCount = userDetails.on_boarding_step_count;
                    onBoardingCount++;
                    Dictionary<string, string> attributes = new Dictionary<string, string>();

                    JSONObject data = new JSONObject();
                    data.AddField(UserDetailsRequestKeys.on_boarding_step_count, onBoardingCount.ToString());
                    if (userDetails.source == "Social"){
                         data.AddField (UserDetailsRequestKeys.source, "Social");
                    }else{
                        data.AddField (UserDetailsRequestKeys.source, "Guest");
                    }
                    attributes.Add(UserRequestKeys.attributes, data.ToString());
                    gameManager.apiHandler.UpdateUserDetails(attributes, null, string.Empty, string.Empty, false, (bool successStatus) =>
                    {
						if(successStatus){
							gameManager.dataHandler.GetUpdatedUserDetails (false, (UserDetailsResponseModel userData) => {
								if(userData != null){
									userDetails = userData;
										
									StartCoroutine(ShowOnboardingView(userDetails));
								}
							});
						}
                    });
                }
                else
                {
                // Any other step starts the onboarding view with the cached details.
                StartCoroutine(ShowOnboardingView(userDetails));

                }
                
            }
            else
            {
                // The normal path has no use for the dummy pack object.
                Destroy(onboaringDummyPackObject.gameObject);
                gameManager.apiHandler.GetAllBrands (true, "0", "100", (bool isSuccess, int statusCode, BrandData brandData) => {UnityMainThreadDispatcher.Instance().Enqueue(()=>{
						    		if(isSuccess){
						        // Sorting by ord first fixes the order of every filtered list
						        // below, because Where keeps source order.
						        brandData.brands = brandData.brands.OrderBy(b => b.ord).ToList();
						    if (brandData.box_brand_ids != null && brandData.box_brand_ids.Count > 0)
						    {
							  boxesList = brandData.brands.Where(obj => brandData.box_brand_ids.Contains(obj._id)).ToList();
						    }

						    if (brandData.pack_brand_ids != null && brandData.pack_brand_ids.Count > 0)
						    {
						        packsList = brandData.brands.Where(obj => brandData.pack_brand_ids.Contains(obj._id)).ToList();
						    }

						    List<BrandDetail> vipPacksList = new List<BrandDetail>();
						    List<BrandDetail> vipBoxesList = new List<BrandDetail>();
						    if (brandData.vip_pack_brand_ids != null && brandData.vip_pack_brand_ids.Count>0)
						    {
							  vipPacksList = brandData.brands.Where(obj => brandData.vip_pack_brand_ids.Contains(obj._id)).ToList();
						    }

						    if (brandData.vip_box_brand_ids != null && brandData.vip_box_brand_ids.Count > 0)
						    {
							vipBoxesList = brandData.brands.Where(obj => brandData.vip_box_brand_ids.Contains(obj._id)).ToList();
						    }

						    // A tie goes to packs. Three VIP boxes and three VIP packs give the
						    // pack list; four boxes and three packs give the box list.
						    if (vipBoxesList.Count > vipPacksList.Count)
						    {
							 vipList = vipBoxesList;
						    }
						    else
						    {
							vipList = vipPacksList;
						    }

						    BrandDetail brandToHighlight = null;
						    // A deep-linked brand is moved to index 0 of the list that t names and
						    // is flagged isHighlight. If t names no list or the id is absent,
						    // nothing changes.
						    if (deepLinkData != null && !string.IsNullOrEmpty(deepLinkData.bId))
						    {
						        if (deepLinkData.t == "store_packs")
						        {
						            brandToHighlight = packsList.Find(obj => obj._id == deepLinkData.bId);
						            if (brandToHighlight != null)
						            {
						                packsList.Remove(brandToHighlight);
						                packsList.Insert(0, brandToHighlight);
						            }
						        }
						        else if (deepLinkData.t == "store_boxes")
						        {
						            brandToHighlight = boxesList.Find(obj => obj._id == deepLinkData.bId);
						            if (brandToHighlight != null)
						            {
						                boxesList.Remove(brandToHighlight);
						                boxesList.Insert(0, brandToHighlight);
						            }
						        }
						        else if (deepLinkData.t == "store_vip")
						        {
						            brandToHighlight = vipList.Find(obj => obj._id == deepLinkData.bId);
						            if (brandToHighlight != null)
						            {
						                vipList.Remove(brandToHighlight);
						                vipList.Insert(0, brandToHighlight);
						            }
						        }
						    }

						    if (brandToHighlight != null)
						    {
						        brandToHighlight.isHighlight = true;
						    }

						    // The tables receive the lists after reordering, so a highlighted
						    // brand comes first.
						    packsTableView.SetData(packsList,drivenFrom,this.SceneHandler, StoreItemType.Packs, xpPanel);
						    
						    boxesTableView.SetData(boxesList,drivenFrom,this.SceneHandler, StoreItemType.Boxes, xpPanel);
						    
						    vipTableView.SetData(vipList,drivenFrom,this.SceneHandler, StoreItemType.VIP, xpPanel);
						    
						    brandLoaded = true;

						    // Non-coin deep links pick their tab here, once the brand tables have
						    // data. Coin deep links wait for the coins callback. loadTab is read
						    // again from the sceneData captured by this closure.
						    if (deepLinkData != null && deepLinkData.t != "store_coins")
						    {
						        currentTab = (int)sceneData.data["loadTab"];
						        SelectTab(currentTab);

						        if (!string.IsNullOrEmpty(deepLinkData.pId) && !string.IsNullOrEmpty(deepLinkData.bId))
						        {
						            // OpenBrand runs only when both a pack id and a brand id are
						            // present, and only after a 0.05 second delay so the table has
						            // a moment to build its items.
						            Invoke("OpenBrand", 0.05f);
						        }
						    }

						    bool isSessionExpired = statusCode == 401 ? true : false;
						    DataLoaded(isSessionExpired);
						}
						else
						    {
						        bool isSessionExpired = statusCode == 401 ? true : false;
						        if (isSessionExpired)
						        {
						            DataLoaded(isSessionExpired);
						        }
						    }
						});});
            }
            // Coin bundles load on both paths, independently of the brand request. Whichever
            // request succeeds second triggers ShowStore through DataLoaded.
            gameManager.apiHandler.GetStoreCoinsList(true, (bool isSuccess, int statusCode, List<CoinsBundle> coinBundles) => {

                UnityMainThreadDispatcher.Instance().Enqueue(()=> {

                    if (isSuccess)
                    {
                        coinsBundleList = coinBundles;

                        if (coinsBundleList == null)
                        {
                            coinsBundleList = new List<CoinsBundle>();
                        }
						 
                        CoinsBundle couponToHighlight;
                        // A coins deep link matches pId against bundle ids. The match moves to the
                        // front and is flagged isHighlight before the table gets the list.
                        if (deepLinkData != null && deepLinkData.t == "store_coins" && !string.IsNullOrEmpty(deepLinkData.pId))
                        {
                            couponToHighlight = coinsBundleList.Find(obj => obj._id == deepLinkData.pId);
                            if (couponToHighlight != null)
                            {
                                coinsBundleList.Remove(couponToHighlight);
                                coinsBundleList.Insert(0, couponToHighlight);

                                couponToHighlight.isHighlight = true;
                            }
                        }
                        coinsTableView.SetData(coinsBundleList,drivenFrom, this.SceneHandler, xpPanel);

                        int count = coinsBundleList.Count;
                        InAppPurchaseModel consumableProduct = null;
                        List<InAppPurchaseModel> comsumableProductList = new List<InAppPurchaseModel>();
                        CoinsBundle bundleData = null;
                        for (int i = 0; i < count; i++)
                        {
                            bundleData = coinsBundleList[i];

                            if (!string.IsNullOrEmpty(bundleData.app_bndle_id))
                            {
                                consumableProduct = new InAppPurchaseModel();
                                consumableProduct.productName = bundleData.nm;
                                consumableProduct.productIdentifier = bundleData.app_bndle_id;

                                comsumableProductList.Add(consumableProduct);
                            }
                        }
                        // The coins tab is selected only after its table has data.
                        if (deepLinkData != null && deepLinkData.t == "store_coins")
                        {
                            currentTab = (int)sceneData.data["loadTab"];
                            SelectTab(currentTab);
                        }
                        coinsLoaded = true;
                        bool isSessionExpired = statusCode == 401 ? true : false;
                        DataLoaded(isSessionExpired);
                    }
                    else
                    {
                        if(statusCode == 401){
                            bool isSessionExpired = true;
                            DataLoaded(isSessionExpired);
                        }
                    }
                });
            });
    }

    /// <summary>
    /// Finds the content of the table that t names and taps the BrandItem under its last child. It
    /// first sets highlightedId to pId so the opened brand can mark that pack. It is only invoked
    /// when t is not "store_coins".
    /// </summary>
    private void OpenBrand()
    {
        Transform contentParent = null;

        if (deepLinkData.t == "store_packs")
        {
            contentParent = packsTableView.GetComponent<ScrollRect>().content;
        }
        else if (deepLinkData.t == "store_boxes")
        {
            contentParent = boxesTableView.GetComponent<ScrollRect>().content;
        }
        else if (deepLinkData.t == "store_vip")
        {
            contentParent = vipTableView.GetComponent<ScrollRect>().content;
        }

        if (contentParent.childCount > 0)
        {
            BrandItem firstBrandItem = contentParent.GetChild(contentParent.childCount - 1).Find("BrandItem(Clone)").gameObject.GetComponent<BrandItem>();
            if (firstBrandItem != null)
            {
                firstBrandItem.highlightedId = deepLinkData.pId;
                firstBrandItem.TapAction();
            }
        }
    }

   


    /// <summary>
    /// Each request's callback calls this. A 401 from either request ends loading at once through
    /// OnSceneLoaded without showing the store. Otherwise the store waits for both flags: if brands
    /// succeed first, nothing happens; when coins then succeed, ShowStore runs.
    /// </summary>
    private void DataLoaded(bool isSessionExpired)
    {
        if (isSessionExpired)
        {
            this.SceneHandler.OnSceneLoaded();
            return;
        }

        if (brandLoaded && coinsLoaded)
        {
            ShowStore();
        }
    }
	
   

    /// <summary>
    /// Turns on the toggle for currentTab, logs the Store activity, and sets the title and page
    /// event. It then activates the table of whichever toggle is on and refreshes it a frame later.
    /// The final branch covers every index other than 0, 1 and 4.
    /// </summary>
    private void ShowStore()
    {
        allTabs[currentTab].isOn = true;
        AnalyticsManager.FireActivity("Store");
        if (currentTab == 0)
        {
            if (topPanelText != null)
            {
                topPanelText.text = "PACKS";
            }

            AnalyticsManager.FirePage("PACKS");
        }
        else if (currentTab == 1)
        {
            if (topPanelText != null)
            {
                topPanelText.text = "BOXES";
            }

            AnalyticsManager.FirePage("BOXES");
        }
        else if (currentTab == 4)
        {
            if (topPanelText != null)
            {
                topPanelText.text = "POWER UPS";
            }

            AnalyticsManager.FirePage("POWER UPS");
        }
        else
        {
            if (topPanelText != null)
            {
                topPanelText.text = "COINS";
            }

            AnalyticsManager.FirePage("COINS");
        }
        // The index is taken from the toggle states rather than from currentTab, so the table that
        // is activated matches the toggle that is on.
        int selectedTab = allTabs.ToList().FindIndex(obj => obj.isOn);
        if (allTabs[selectedTab].isOn)
        {
            switch (selectedTab)
            {
                case 0:
                    packsTableView.gameObject.SetActive(true);
                    break;
                case 1:
                    boxesTableView.gameObject.SetActive(true);
                    break;
                case 2:
                    coinsTableView.gameObject.SetActive(true);
                    break;
                case 3:
                    vipTableView.gameObject.SetActive(true);
                    break;
            }
        }
        // Deferring by about one frame (Time.deltaTime seconds) lets the grid refresh after its
        // object has become active.
        Invoke("RefreshTableView", Time.deltaTime);
    }

    /// <summary>
    /// Refreshes the grid adapter of the tab whose toggle is on, then tells the scene handler that
    /// loading is done. On the power-ups tab no grid is refreshed, but OnSceneLoaded still runs.
    /// </summary>
    private void RefreshTableView()
    {
        int selectedTab = allTabs.ToList().FindIndex(obj => obj.isOn);
        if (allTabs[selectedTab].isOn)
        {
            switch (selectedTab)
            {
                case 0:
                    this.packsTableView.GetComponent<GridStoreBrand>().Refresh();
                    break;
                case 1:
                    this.boxesTableView.GetComponent<GridStoreBrand>().Refresh();

                    break;
                case 2:
                    this.coinsTableView.GetComponent<GridStoreCoins>().Refresh();

                    break;
                case 3:
                    this.vipTableView.GetComponent<GridStoreBrand>().Refresh();

                    break;
            }
            this.SceneHandler.OnSceneLoaded();
        }
    }

    /// <summary>
    /// Resets to the packs tab, hides the TapJoy panel and places the coins table at the origin
    /// with a fixed height of 1691. It then waits one second and spawns the onboarding view on the
    /// top canvas. Only when on_boarding_stage is 2 does the step count choose an action. Step 4
    /// does nothing, and any other stage just leaves the view spawned.
    /// </summary>
    private IEnumerator ShowOnboardingView(UserDetailsResponseModel userDetails)
    {
        currentTab = 0;
        tapJoyPanel.SetActive(false);
        coinsTableView.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
        coinsTableView.GetComponent<RectTransform>().sizeDelta = new Vector2(coinsTableView.GetComponent<RectTransform>().sizeDelta.x,1691f);
        UINavigationController.topPanel.go_TextScroll.SetActive(false);
        yield return new WaitForSeconds(1f);

        GameObject onBoardingObj = Instantiate(Resources.Load("Prefabs/Views/OnBoardingView"), this.SceneHandler.topCanvas.transform) as GameObject;
        OnBoardingView onBoardingViewObj = onBoardingObj.GetComponent<OnBoardingView>();

        onBoardingViewObj.SetxpPanel(xpPanel);
        onBoardingViewObj.go_StoreButton.SetActive(false);
        

        if (userDetails.on_boarding_stage.Equals(2))
        {
            int onBoardingCount = userDetails.on_boarding_step_count;
            switch (onBoardingCount )
            {
                case 0:
                    // The onboarding view was just instantiated, so FindObjectOfType can find it.
                    // In that case isOnboarding is false and the dummy pack object is shown.
                    bool isOnboarding = userDetails.on_boarding.Equals(0) && FindObjectOfType<OnBoardingView>() == null;
                    onboaringDummyPackObject.gameObject.SetActive(!isOnboarding);
                    this.packsTableView.gameObject.SetActive(true);
                    StartCoroutine(onBoardingViewObj.ShowOnboardingStorePanel());
                    break;
                case 1:
                    onBoardingViewObj.CoinsButtonAction(false);
                    break;
                case 2:
                    // Step 2 turns on the handler's toggle at index 3 and selects that index
                    // before showing the claim result.
                    this.tabBarAnimationHandler.tabs[3].isOn = true;
                    this.tabBarAnimationHandler.SelectTab(3);

                    StartCoroutine(onBoardingViewObj.ShowClaimCoinsSuccess(false));
                    break;
                case 3:
                    onBoardingViewObj.PacksButtonAction(false);
                    break;
                case 4:
                    break;
                case 5:
                    onBoardingViewObj.CardsAnimationCompletionAction(false);
                break;
                case 6:
                    StartCoroutine(onBoardingViewObj.LoadSideMenu(false));
                    break;
            }
        }
    }

    /// <summary>
    /// Unsubscribes the two handlers added in Awake and Start. The null checks cover teardown where
    /// the manager, its data handler or the tab bar handler is already gone.
    /// </summary>
    protected override void OnDestroy()
    {
        if (this.gameManager != null && this.gameManager.dataHandler != null){
            this.gameManager.dataHandler.OnScoreUpdate -= UpdateScore;
        }
        if(this.tabBarAnimationHandler != null){
        this.tabBarAnimationHandler.tabAction -= SelectTab;
        }
        base.OnDestroy();
    }

    /// <summary>
    /// The tab bar handler calls this with the tapped index. currentTab changes even when that
    /// toggle is off. Switching tables, titles, analytics, the marker slide and the refresh happen
    /// only for a toggle that is on. Tab 4 has no table to activate.
    /// </summary>
    public void SelectTab(int type)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();

        currentTab = type;
        if (allTabs[type].isOn)
        {
            switch (type)
            {
                case 0:
                    // The dummy pack reappears on the packs tab only during onboarding, and only
                    // while no onboarding view exists.
                    if (userDetails.on_boarding.Equals(0) && FindObjectOfType<OnBoardingView>() == null)
                    {
                        onboaringDummyPackObject.gameObject.SetActive(true);
                    }
                     
                    packsTableView.gameObject.SetActive(true);
                    if (topPanelText != null)
                    {
                        topPanelText.text = "PACKS";
                    }

                    AnalyticsManager.FirePage("PACKS");
                    AnalyticsManager.FireActivity("PACKS");
                    eventData.Add("ScreenName", "Packs");

                    AnalyticsManager.FireAnalyticsEvent("ScreenEvent", eventData);

                    break;
                case 1:
                    boxesTableView.gameObject.SetActive(true);
                    if (topPanelText != null)
                    {
                        topPanelText.text = "BOXES";
                    }

                    AnalyticsManager.FirePage("BOXES");
                    AnalyticsManager.FireActivity("BOXES");
                    eventData.Add("ScreenName", "Boxes");
                    AnalyticsManager.FireAnalyticsEvent("ScreenEvent", eventData);
                    break;
                case 2:
                    if (onboaringDummyPackObject != null)
                    {
                        onboaringDummyPackObject.gameObject.SetActive(false);
                    }
                    coinsTableView.gameObject.SetActive(true);
                    // A null list means the coins have not loaded yet, so the message is left as
                    // it is.
                    if (coinsBundleList != null)
                    {
                        if (coinsBundleList.Count == 0)
                        {
                            wipText.gameObject.SetActive(true);
                            wipText.text = "Coins\nare not available";
                        }
                        else
                        {
                            wipText.gameObject.SetActive(false);
                        }
                    }
                    if (topPanelText != null)
                    {
                        topPanelText.text = "COINS";
                    }

                    AnalyticsManager.FirePage("COINS");
                    AnalyticsManager.FireActivity("COINS");
                    eventData.Add("ScreenName", "Coins");
                    AnalyticsManager.FireAnalyticsEvent("ScreenEvent", eventData);
                    // If purchases are not ready, they are initialised behind a spinner on the
                    // coins table. During onboarding the call passes false for isAPIsLoaded.
                    // Whatever the result, the callback stops the spinner and refreshes the table.
                    if (!InAppPurchase.Instance.IsReady)
                    {
                        bool isAPIsLoaded = true;

						if (userDetails.on_boarding.Equals(0))
                        {
                            isAPIsLoaded = false;
                        }

                        gameManager.startLoadingSpinner(coinsTableView.transform);
                        gameManager.InitializeIAP (isAPIsLoaded, (bool isSuccess) => {
                            gameManager.stopLoadingSpinner();
                            Invoke ("RefreshTableView", Time.deltaTime);
                        });
                    }
                    break;
                case 3:
                    vipTableView.gameObject.SetActive(true);
                    if (topPanelText != null)
                    {
                        topPanelText.text = "VIP";
                    }

                    AnalyticsManager.FirePage("VIP");
                    AnalyticsManager.FireActivity("VIP");
                    eventData.Add("ScreenName", "VIP");
                    AnalyticsManager.FireAnalyticsEvent("ScreenEvent", eventData);
                    break;
                case 4:
                    if (topPanelText != null)
                    {
                        topPanelText.text = "POWER UPS";
                    }

                    AnalyticsManager.FirePage("POWER UPS");
                    AnalyticsManager.FireActivity("POWER UPS");
                    eventData.Add("ScreenName", "POWER UPS");
                    AnalyticsManager.FireAnalyticsEvent("ScreenEvent", eventData);
                    break;
            }

            // The marker slides to the selected toggle's x position over 0.2 seconds. DOTween.Init
            // is called first so the tween system is set up.
            float pos = allTabs[type].transform.localPosition.x;
            DOTween.Init();
            tabSelectionTrans.DOAnchorPosX(pos, 0.2f);
            // The selected tab's table shows its list.
            Invoke("RefreshTableView", Time.deltaTime);
        }

    }

    /// <summary>
    /// Handler for OnScoreUpdate. Only coin updates change the text, using the same rule as Start:
    /// 999,999 shows in full and 1,500,000 shows "1.5M".
    /// </summary>
    public void UpdateScore(ScoreType type, int value, bool canDestroyAfterAnimation)
    {
        if (type == ScoreType.Coins)
        {
            if (totalCoinsText != null)
            {
                if(value > 1000000)
                {
                totalCoinsText.text = string.Format("{0:0.0}M", (value / 1000000f));
                }
                else
                {
                    totalCoinsText.text= value.ToString();
                }
            }
        }
    }

    /// <summary>
    /// When a subview is pushed, this hides child 1 and the current tab's table. On the coins tab
    /// it hides the table's parent, matching FreeCoinButtonAction. The power-ups tab hides nothing
    /// extra.
    /// </summary>
    public override void OnAddSubView()
    {
		base.OnAddSubView();
		transform.GetChild (1).gameObject.SetActive (false);
        switch (currentTab)
        {
            case 0:
                this.packsTableView.gameObject.SetActive(false);
                break;
            case 1:
                this.boxesTableView.gameObject.SetActive(false);

                break;
            case 2:
                this.coinsTableView.transform.parent.gameObject.SetActive(false);

                break;
            case 3:
                this.vipTableView.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Reverses OnAddSubView once the last subview is removed. Both methods rely on currentTab
    /// being the same at push and at pop.
    /// </summary>
    public override void OnRemoveLastSubView()
    {
		base.OnRemoveLastSubView();
		transform.GetChild (1).gameObject.SetActive (true);
        switch (currentTab)
        {
            case 0:
                this.packsTableView.gameObject.SetActive(true);
                break;
            case 1:
                this.boxesTableView.gameObject.SetActive(true);

                break;
            case 2:
                this.coinsTableView.transform.parent.gameObject.SetActive(true);

                break;
            case 3:
                this.vipTableView.gameObject.SetActive(true);
                break;
        }
    }

}

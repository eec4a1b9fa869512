/*
 * Drives the top bar shared by the app's screens: a left button that toggles the side menu at a
 * screen's root or steps back inside it, a right button that usually opens the Store (or Inventory
 * from the Store), a title, badges and a search field. Both actions branch on UIManager's current
 * ScreenId and subview count, with Arena, Trade and Packwars adding alerts or state changes.
 * SetImage picks the normal or VIP image and sprite per side. Listeners on buttonPressed hear
 * false after a left action and true after a right one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Only Left and Right select a button image in SetImage; None selects none.
/// </summary>
public enum ButtonSide
{
    None, Left, Right
}

/// <summary>
/// Icons SetImage can place; Album and Settings change no sprite and only reapply the native size.
/// </summary>
public enum TopBarImages
{
    None, Album, Back, Home, Next, Settings, Store,Inventory,BackGlow
}
public class TopPanel : PaniniBase
{

    public RectTransform contest_Clock;
    public Text clockText;
   
    /// <summary>
    /// The _Vip sprites are used when VIPManager reports the user as VIP; Next, Store and BackGlow
    /// have one sprite for both modes.
    /// </summary>
    [SerializeField]
    public Sprite homeSprite, storeSprite, backSprite, nextSprite, inventorySprite, backGlow, backSprite_Vip, homeSprite_Vip, inventorySprite_Vip;
    /// <summary>
    /// inventoryBadgeCount is the right button's badge text set by SetImage;
    /// inventoryBadgeCountInLeft shows the pack count when the side menu opens.
    /// </summary>
    [SerializeField]
    public Text inventoryBadgeCount, inventoryBadgeCountInLeft;
    public Animator animator;
    public SideMenuPanel sideMenu;
    /// <summary>
    /// Each side has a normal and a VIP Image; SetImage writes to whichever matches the current VIP
    /// status.
    /// </summary>
    [SerializeField]
    public Image leftButtonImage, rightButtonImage, leftButtonImage_Vip, rightButtonImage_Vip;
    public Button leftButton, rightButton;
    public InputField searchInputField;
    public GameObject go_RighButtonGlow;
    public GameObject go_TextScroll;
    public GameObject go_BadgeCount;
    public GameObject arena_badge;
    public GameObject topLeftImage;
    public GameObject topRightImage;
    public RectTransform leftButtonTrans;
    /// <summary>
    /// Placeholder text, shown upper-cased by FixedUpdate while the field is empty and not focused.
    /// </summary>
    [HideInInspector] public string str_SearchString;
    /// <summary>
    /// Receives the whole field text on every change through OnTextValueChange.
    /// </summary>
    public Action<string> SearchTextEnter;

    public GameObject noMatchFound;
    public GameObject inventoryBadge;
    public GameObject cardHunterBadge;
    /// <summary>
    /// Copied from GameManager.inventoryPacksCount each time the side menu opens.
    /// </summary>
    int badgeCount;
    /// <summary>
    /// Re-read from VIPManager on every SetImage call, so a VIP change shows on the next call.
    /// </summary>
    bool isVIPEnabled;
    public Text titleText;
    /// <summary>
    /// Intended menu state toggled by HomeButtonAnimation; it turns false at once on hide while the
    /// GameObject stays active another 0.5 s.
    /// </summary>
    bool isSideMenuShowing;

    /// <summary>
    /// Invoked with false at the end of LeftButtonAction and true at the end of RightButtonAction;
    /// early returns in either skip it.
    /// </summary>
    public Action<bool> buttonPressed;

    /// <summary>
    /// Debounce flag for the right button, cleared by ChangeBool 0.5 s after an accepted tap.
    /// </summary>
    bool pressed = false;

    // Use this for initialization
    protected override void Start()
    {
        // Runs PaniniBase startup: resets its start delay, loads managerSceneName if set, and
        // subscribes to reachability changes so the current screen reloads when connectivity
        // returns once 3 s have passed.
        base.Start();
        // The Start animation trigger is skipped while no screen is current.
        if (UIManager.Instance.GetCurrentScreenID() != ScreenId.None)
            animator.SetTrigger("Start");
        
        go_RighButtonGlow.SetActive(false);
        titleText.text = string.Empty;
    }

    /// <summary>
    /// count matters only for the Inventory icon, where a positive value shows it on the badge.
    /// </summary>
    public void SetImage(ButtonSide side, TopBarImages imageType, int count = 0)
    {
        isVIPEnabled = GameManager.getInstance().vipManager.isUserVIPEnabled;
        Image currentButton = null;
        switch (side)
        {
            case ButtonSide.Left:
                if (!isVIPEnabled)
                    currentButton = leftButtonImage;
                else
                    currentButton = leftButtonImage_Vip;
                break;
            case ButtonSide.Right:
                if (!isVIPEnabled)
                    currentButton = rightButtonImage;
                else
                    currentButton = rightButtonImage_Vip;
                // The badge is hidden whenever the right side is set; e.g. SetImage(Right,
                // Inventory, 3) shows "3", and a later SetImage(Right, Store) hides it.
                go_BadgeCount.SetActive(false);
                break;
        }


        switch (imageType)
        {
            case TopBarImages.Album:
                break;

            case TopBarImages.Back:
                if (!isVIPEnabled)
                    currentButton.sprite = backSprite;
                else
                    currentButton.sprite = backSprite_Vip;
                currentButton.SetNativeSize();
                break;

            case TopBarImages.Home:
                if (!isVIPEnabled)
                    currentButton.sprite = homeSprite;
                else
                    currentButton.sprite = homeSprite_Vip;
                currentButton.SetNativeSize();
                break;

            case TopBarImages.Next:
                currentButton.sprite = nextSprite;
                break;

            case TopBarImages.Settings:
                break;

            case TopBarImages.Store:
                currentButton.sprite = storeSprite;
                break;
            case TopBarImages.Inventory:
                if (!isVIPEnabled)
                    currentButton.sprite = inventorySprite;
                else
                    currentButton.sprite = inventorySprite_Vip;
                // For the right side a count of zero or less leaves the badge hidden by the step
                // above.
                if (count > 0)
                {
                    go_BadgeCount.SetActive(true);
                    inventoryBadgeCount.text = count.ToString();
                }

                break;
            case TopBarImages.BackGlow:
                currentButton.sprite = backGlow;
                break;
        }
        // Resizes the Image to the sprite's native pixel size after every call, including Album
        // and Settings.
        currentButton.SetNativeSize();
    }

    /// <summary>
    /// Sends chat analytics only when the current screen is Social; elsewhere it does nothing.
    /// </summary>
    private void updateAnalytics()
    {
        GameManager gm = GameManager.getInstance();
        ScreenId currentScreen = UIManager.Instance.GetCurrentScreenID();
        if (currentScreen == ScreenId.Social)
        {
            gm.sendChatAnalytics();
        }
    }
    // Button func names swapped to reflect the place and not the function.
    public void LeftButtonAction()
    {
        GameManager gm = GameManager.getInstance();
        gm.soundManager.PlaySound(ESoundEffect.button_tap);
        // Casts the ScreenId to int, so the menu's tab index follows the enum's numeric values.
        sideMenu.selectedTab = (int)UIManager.Instance.GetCurrentScreenID();
        ScreenId currentScreen = UIManager.Instance.GetCurrentScreenID();
        // For most screens a subview count of zero means the user is at the screen's root, so the
        // button toggles the side menu; otherwise it steps back one screen.
        switch (currentScreen)
        {
            case ScreenId.Home:
                HomeButtonAnimation();
                break;
            case ScreenId.Album:
                if( UIManager.Instance.GetSubViewCount() == 0 ) { HomeButtonAnimation(); } else { UIManager.Instance.BackToPreviousScreen(); }
                break;

            case ScreenId.Store:
                if( UIManager.Instance.GetSubViewCount() == 0 ) { HomeButtonAnimation(); } else { UIManager.Instance.BackToPreviousScreen(); }
                break;

            case ScreenId.Inventory:
                // Inventory uses its own mainPanel state instead of the subview count; with no
                // InventoryView instance nothing is done.
                if (InventoryView.instance != null)
                {
                    if (InventoryView.instance.mainPanel.activeInHierarchy)
                    {
                        HomeButtonAnimation();
                    }
                    else
                    {
                            InventoryView.instance.BackToMainScreen();
                    }                    
                }
                break;

            case ScreenId.Trade:
                if (UIManager.Instance.GetSubViewCount() == 0)
                {
                    HomeButtonAnimation();
                }
                else if (UIManager.Instance.GetSubViewCount() > 0)
                {
                    TradeViewController tradeViewController = UIManager.Instance.CurrentView.GetComponent<TradeViewController>();
                    if (tradeViewController != null)
                    {
                        // On trade tab 2 leaving needs confirmation; Cancel keeps the user where
                        // they are.
                        if(tradeViewController.currentTab == 2 )
                        { 
                            UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("Confirm"), LocalizationManager.Instance.GetText("QuitTheTrade"), AlertType.OkCancel, new List<string>() { LocalizationManager.Instance.GetText("Cancel").ToUpper(), LocalizationManager.Instance.GetText("Ok").ToUpper() }, isOkButtonPressed =>
                            {
                                if (isOkButtonPressed)
                                {
                                    // Ok clears the whole subview stack before stepping back,
                                    // instead of popping a single subview.
                                    UIManager.Instance.DismissAllSubviews();
                                    UIManager.Instance.BackToPreviousScreen();
                                }
                            }
                            );
                        }
                        else
                        {
                            UIManager.Instance.BackToPreviousScreen();
                        }
                    }
                    else
                    {
                        UIManager.Instance.BackToPreviousScreen();
                    }
                }
                else
                {
                    UIManager.Instance.BackToPreviousScreen();
                }
                break;

            case ScreenId.Packwars:
                if (UIManager.Instance.GetSubViewCount() == 0)
                {
                    HomeButtonAnimation();
                }
                else
                {
                    if (UIManager.Instance.GetSubViewCount() == 0) titleText.text = LocalizationManager.Instance.GetText("PackBattle").ToUpper();
                    UIManager.Instance.BackToPreviousScreen();
                }
                break;

            case ScreenId.Profile:
                if( UIManager.Instance.GetSubViewCount() == 0 ) { HomeButtonAnimation(); } else { UIManager.Instance.BackToPreviousScreen(); }
                break;

            case ScreenId.Inbox:
                if( UIManager.Instance.GetSubViewCount() == 0 ) { HomeButtonAnimation(); } else { UIManager.Instance.BackToPreviousScreen(); }
                break;

            case ScreenId.Social:
                if( UIManager.Instance.GetSubViewCount() == 0 ) { HomeButtonAnimation(); }
                else
                {
                    // Chat analytics are sent before leaving a Social subview, while Social is
                    // still the current screen.
                    updateAnalytics();
                    UIManager.Instance.BackToPreviousScreen();
                }
                break;

            case ScreenId.Settings:
                if (UIManager.Instance.GetSubViewCount() == 0) { HomeButtonAnimation(); } else { UIManager.Instance.BackToPreviousScreen(); }
                break;

            case ScreenId.CaseBreaker:
                if (UIManager.Instance.GetSubViewCount() == 0) { HomeButtonAnimation(); } else { UIManager.Instance.BackToPreviousScreen(); }
                break;

            case ScreenId.Arena:
                {
                    // Arena keeps its own UI state machine, so the back target comes from its
                    // currentState rather than the subview count.
                    ArenaUimanger currentUimanger = Arena_Manger.instance.Uimanger;
                    // Default target: states not listed in the switch below fall back to
                    // LandingPage.
                    ArenaUiState _prevousstate = ArenaUiState.LandingPage;
                    // When ShowTutorial returns true the tap is dropped and buttonPressed is not
                    // called.
                    if(Arena_Manger.instance.arenatutorial.ShowTutorial())
                        return;
                    // During a battle, back asks for confirmation; Yes clears pack battle data,
                    // sets the previous state to LandingPage and quits, and the return skips
                    // buttonPressed.
                    if (currentUimanger.currentState == ArenaUiState.BattleView)
                    {
                        AlertModel alertModel = new AlertModel();
                        alertModel.alertType = AlertType.Confirmation;
                        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("No").ToUpper());
                        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Yes").ToUpper());
                        alertModel.buttonTapped = (isYesButtonPressed) =>
                        {
                            if (isYesButtonPressed)
                            {
                                Arena_Manger.instance.packbattle.ClearData();
                                Arena_Manger.instance.SetPrevousState(ArenaUiState.LandingPage);
                                Arena_Manger.instance.QuitBattle();
                            }
                        };
                        alertModel.description = LocalizationManager.Instance.GetText("Quitbattle");
                        alertModel.title = LocalizationManager.Instance.GetText("Warning").ToUpper();
                        alertModel.path = @"Prefabs/Alerts/AlertView";
                        UIManager.Instance.alertViewController.CreateAlert(alertModel);
                        return;
                    }

                    else
                    {
                        // At the landing page the button acts as at any root and toggles the side
                        // menu.
                        if (currentUimanger.currentState == ArenaUiState.LandingPage)
                        {
                            HomeButtonAnimation();
                           
                        }
                        else
                        {
                            switch (currentUimanger.currentState)
                            {
                                // These views sit directly under the landing page, so the left
                                // icon turns back into Home.
                                case ArenaUiState.Map:
                                case ArenaUiState.MyArenaList:
                                case ArenaUiState.WordLeaderboard:
                                    _prevousstate = ArenaUiState.LandingPage;
                                    SetImage(ButtonSide.Left, TopBarImages.Home);
                                    break;
                                // MyArenaView and PowerUpScreen return to whatever state the arena
                                // UI manager recorded before them.
                                case ArenaUiState.MyArenaView:
                                    _prevousstate = currentUimanger._previousstate;
                                    break;
                                // ZoneView clears the table view before returning to Map;
                                // CardSelect releases the arena before returning to ZoneView.
                                case ArenaUiState.ZoneView:
                                    Arena_Manger.instance.ClearDataTableView();
                                    _prevousstate = ArenaUiState.Map;
                                    break;
                                case ArenaUiState.CardSelect:
                                    _prevousstate = ArenaUiState.ZoneView;
                                    Arena_Manger.instance.ReleaseAreana();
                                    break;
                                case ArenaUiState.PowerUpScreen:
                                    _prevousstate = currentUimanger._previousstate;
                                    break;
                            }
                            // Applies the resolved parent state, e.g. a tap in ZoneView moves the
                            // arena to Map.
                            Arena_Manger.instance.SetPrevousState(_prevousstate);
                        }
                    }

                }
                break;
            case ScreenId.Contest:
                // Contest at its root switches to the Home scene instead of opening the side menu.
                if (UIManager.Instance.GetSubViewCount() == 0) { gm.sceneController.SwitchScene(SceneType.HomeScene); } else { UIManager.Instance.BackToPreviousScreen(); }
                break;
            case ScreenId.CardHunterUnity:
                // CardHunterUnity handles back through its own UI manager, ignoring the subview
                // count.
                CardHunterController.Instance.uimanger.BackEvent();
                break;
        }

        if (buttonPressed != null)
        {
            buttonPressed(false);
        }
    }

    private void moveToMainScreen()
    {
        sideMenu.selectedTab = 4;
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("VisitThrough", "ClickOnTopRight");
        AnalyticsManager.FireAnalyticsEvent("VisitStore", parameters);
        GameManager gm = GameManager.getInstance();
        gm.storeDriven = "ClickOnTopRight";
        gm.sceneController.SwitchScene(SceneType.StoreScene);
        if (!GameManager.getInstance().IsRegisteredUser())
        {
            updateAnalytics();
        }
    }

    /// <summary>
    /// Called by name through MonoBehaviour.Invoke, so renaming it would silently stop the debounce
    /// from resetting.
    /// </summary>
    private void ChangeBool()
    {
        pressed = false;
    }

    public void RightButtonAction()
    {
        // Taps within 0.5 s of the last accepted one are dropped.
        if (pressed)
        {
            return;
        }

        // During the pack battle tutorial the button works only with tab 0 or tab 2 active; this
        // return comes before pressed is set, so no debounce starts.
        if (CardsBattle.instance != null && CardsBattle.instance.tutorial.ShowTutorialPackBattle())
        {
            if (!CardsBattle.instance.tabs[0].activeInHierarchy && !CardsBattle.instance.tabs[2].activeInHierarchy)
                return;
        }
        
        pressed = true;
        // The string overload of MonoBehaviour.Invoke, not PaniniBase's Action overload; it calls
        // ChangeBool by name.
        Invoke("ChangeBool", 0.5f);

        // Packwars returns after this block, so it skips the sound, analytics and buttonPressed
        // below.
        if (UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Packwars))
        {
            // A started battle asks for confirmation through PackwarsViewController; otherwise the
            // bar resets and the Store opens.
            if (UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Packwars) && PackwarsViewController.instance.runningViewPanel.gameObject != null && CardsBattle.instance.isBattleStarted)
                PackwarsViewController.instance.CreateAlertForQuitFromRight();
            else
            {
                SetImage(ButtonSide.Left, TopBarImages.Home);
                UIManager.Instance.DismissAllSubviews();
                this.LoadStoreScene();
            }
            return;
        }

        // Trade is left out because its tab 2 can still be cancelled through the alert below, so
        // its subviews are only dismissed once leaving is decided.
        if (!UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Trade))
        {
            UIManager.Instance.DismissAllSubviews();
            SetImage(ButtonSide.Left, TopBarImages.Home);
        }
        GameManager gameManager = GameManager.getInstance();
        gameManager.soundManager.PlaySound(ESoundEffect.tab_tap);

        // From these screens the right button goes straight to the Store.
        if (UIManager.Instance.GetCurrentScreenID() == ScreenId.Home ||
            UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Album) ||
            UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Inventory) ||
            UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Profile) ||
            UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Inbox) ||
            UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Packwars) ||
            UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Social) ||
            UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.CaseBreaker) ||
            UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Settings))
        {
            SetImage(ButtonSide.Left, TopBarImages.Home);
            UIManager.Instance.DismissAllSubviews();
            this.LoadStoreScene();
        }
        else if (UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Arena))
        {
            if (Arena_Manger.instance.arenatutorial.ShowTutorial())
            { return; }
            if (Arena_Manger.instance.Uimanger.currentState == ArenaUiState.BattleView)
            {
                AlertModel alertModel = new AlertModel();
                alertModel.alertType = AlertType.Confirmation;
                alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("No").ToUpper());
                alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Yes").ToUpper());
                alertModel.buttonTapped = (isYesButtonPressed) =>
                {
                    if (isYesButtonPressed)
                    {
                        LoadStoreInCombo();
                    }

                };
                alertModel.description = LocalizationManager.Instance.GetText("Quitbattle");
                alertModel.title = LocalizationManager.Instance.GetText("Warning").ToUpper();
                alertModel.path = @"Prefabs/Alerts/AlertView";
                UIManager.Instance.alertViewController.CreateAlert(alertModel);
                // Returns while the alert is open, so analytics and buttonPressed are skipped; Yes
                // later calls LoadStoreInCombo.
                return;
            }

            else
            {
                LoadStoreInCombo();
            }
        }

        else if (UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.CardHunterUnity))
        {
             // CardHunterUnity uses the same Store entry as Arena, without a confirmation.
             LoadStoreInCombo();
        }
        else if (UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Trade))
        {
            // Same tab 2 confirmation as the left button; every other path dismisses subviews,
            // resets the left icon and opens the Store.
            if (UIManager.Instance.GetSubViewCount() > 0)
            {
                TradeViewController tradeViewController = UIManager.Instance.CurrentView.GetComponent<TradeViewController>();
                if (tradeViewController != null)
                {
                    if (tradeViewController.currentTab == 2)
                    {
                        UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("Confirm"), LocalizationManager.Instance.GetText("QuitTheTrade"), AlertType.OkCancel, new List<string>() { LocalizationManager.Instance.GetText("Cancel").ToUpper(), LocalizationManager.Instance.GetText("Ok").ToUpper() }, isOkButtonPressed =>
                        {
                            if (isOkButtonPressed)
                            {
                                SetImage(ButtonSide.Left, TopBarImages.Home);
                                UIManager.Instance.DismissAllSubviews();
                                this.LoadStoreScene();
                            }
                        }
                        );
                    }
                    else
                    {
                        SetImage(ButtonSide.Left, TopBarImages.Home);
                        UIManager.Instance.DismissAllSubviews();
                        this.LoadStoreScene();
                    }
                }
                else
                {
                    SetImage(ButtonSide.Left, TopBarImages.Home);
                    UIManager.Instance.DismissAllSubviews();
                    this.LoadStoreScene();
                }
            }
            else
            {
                SetImage(ButtonSide.Left, TopBarImages.Home);
                UIManager.Instance.DismissAllSubviews();
                this.LoadStoreScene();
            }
        }

        else if (UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Arena))
        {
            if (Arena_Manger.instance.arenatutorial.ShowTutorial())
            {
                return;
            }
            UIManager.Instance.DismissAllSubviews();
            SetImage(ButtonSide.Left, TopBarImages.Home);
           
                Others packsTab = new Others();
                packsTab.t = "store_packs";
                Hashtable ht = new Hashtable();
                ht.Add("loadTab", 4);
                ht.Add("Data", packsTab);
                GameManager.getInstance().sceneController.SwitchScene(SceneType.StoreScene, ht);
            if (Arena_Manger.instance != null)
                Arena_Manger.instance.ReleaseAreana();
        }
        else if (UIManager.Instance.GetCurrentScreenID().Equals(ScreenId.Store))
        {
            // From the Store the right button opens the Inventory scene instead, with side menu
            // tab 6.
            SetImage(ButtonSide.Left, TopBarImages.Home);
            UIManager.Instance.DismissAllSubviews();
            sideMenu.selectedTab = 6;
            gameManager.sceneController.SwitchScene(SceneType.InventoryScene);
        }

        // Unregistered users also get updateAnalytics, which acts only when the current screen is
        // Social.
        if (!GameManager.getInstance().IsRegisteredUser())
        {
            updateAnalytics();
        }

        if (buttonPressed != null)
        {
            buttonPressed(true);
        }
    }

    /// <summary>
    /// Opens the Store scene with a Hashtable whose loadTab is 4 and whose Data is an Others with t
    /// set to store_packs, then releases the arena when an Arena_Manger instance exists.
    /// </summary>
    public void LoadStoreInCombo()
    {
        {
            UIManager.Instance.DismissAllSubviews();
            SetImage(ButtonSide.Left, TopBarImages.Home);
            Others packsTab = new Others();
            packsTab.t = "store_packs";
            Hashtable ht = new Hashtable();
            ht.Add("loadTab", 4);
            ht.Add("Data", packsTab);
            GameManager.getInstance().sceneController.SwitchScene(SceneType.StoreScene, ht);
            if (Arena_Manger.instance != null)
                Arena_Manger.instance.ReleaseAreana();
        }
    }

    /// <summary>
    /// Opens the Store without parameters after selecting side menu tab 4, firing the VisitStore
    /// analytics event and recording ClickOnTopRight in storeDriven.
    /// </summary>
    public void LoadStoreScene()
    {
        sideMenu.selectedTab = 4;
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("VisitThrough", "ClickOnTopRight");
        AnalyticsManager.FireAnalyticsEvent("VisitStore", parameters);
        GameManager gm = GameManager.getInstance();
        gm.storeDriven = "ClickOnTopRight";
        gm.sceneController.SwitchScene(SceneType.StoreScene);
    }

    /// <summary>
    /// Checks activeSelf, so it stays true during the 0.5 s hide, unlike the isSideMenuShowing
    /// flag.
    /// </summary>
    public bool IsSideMenuShowing()
    {
        if (sideMenu.gameObject.activeSelf)
            return true;
                      
        return false;
    }

    /// <summary>
    /// Toggles the side menu: opening activates the GameObject before Show and refreshes the pack
    /// badge; closing calls Hide and deactivates the GameObject 0.5 s later through HideSideMenu,
    /// so it stays visible while hiding.
    /// </summary>
    public void HomeButtonAnimation()
    {

        if (!isSideMenuShowing)
        {
            GameManager gm = GameManager.getInstance();
            gm.soundManager.PlaySound(ESoundEffect.leftmenu_Popup);
            isSideMenuShowing = true;
            sideMenu.gameObject.SetActive(true);
            badgeCount = GameManager.getInstance().inventoryPacksCount;
            inventoryBadgeCountInLeft.text = badgeCount.ToString();
            // The badge is only switched on here, when the count is positive.
            if (badgeCount > 0)
                inventoryBadge.SetActive(true);
            sideMenu.Show();

        }
        else
        {
            isSideMenuShowing = false;
            sideMenu.Hide();
            // String-based Invoke; HideSideMenu is called by name.
            Invoke("HideSideMenu", .5f);
        }

    }

    void HideSideMenu()
    {
        sideMenu.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs each physics step: the placeholder is blanked while the field is focused and restored,
    /// upper-cased, once it is unfocused and empty.
    /// </summary>
    void FixedUpdate()
    {
        if (searchInputField.isFocused)
        {
            (searchInputField.placeholder.GetComponent<Text>()).text = string.Empty;
        }
        else
        {
            if (searchInputField.text.Equals(string.Empty))
                (searchInputField.placeholder.GetComponent<Text>()).text = str_SearchString.ToUpper();
        }
    }

    public void OnEditExit()
    {
    }

    public void OnTextValueChange()
    {
        // Forwards the full current text, not just the change, when a listener is set.
        if (SearchTextEnter != null)
            SearchTextEnter(searchInputField.text);
    }
}

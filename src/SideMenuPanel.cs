/*
 * Drives the slide-out side menu: it animates the menu in and out, highlights the current tab and
 * turns each tab tap into a scene switch with an analytics event. Show and Hide move the parent
 * panel first and stagger the child rows only after that slide finishes. TapAction relies on
 * selectedTab to know which row to un-highlight. Start sets the top panel's arena and card hunter
 * badges from saved preferences.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class SideMenuPanel : MonoBehaviour
{
    public RectTransform parent;
    public RectTransform[] childs;
    public TopPanel topPanel;
    /// <summary>
    /// Index into childs of the highlighted row. TapAction reads it before overwriting it, so it
    /// must stay within childs.
    /// </summary>
    public int selectedTab;

    private Color selectedColor=new Color(65.0f/255.0f,10.0f/255.0f,14.0f/255.0f, 1.0f);
    /// <summary>
    /// Zero alpha, so unselected rows show no tint at all.
    /// </summary>
    private Color unselectedColor=new Color(1.0f/255.0f,2.0f/255.0f,3.0f/255.0f, 0f);

    

    public void Show()
    {
        // The children start moving only in OnComplete, after the panel's 0.2 second slide ends.
        DOTween.Init();
        parent.DOAnchorPosX(0, 0.2f).OnComplete(() =>
        {
            for (int i = 0; i < childs.Length; i++)
            {
                // Each row's tween lasts longer than the one above it: row 0 takes 0.08 s and row
                // 2 takes 0.24 s, which gives a cascading entry. Colours are reset here too, so
                // the highlight matches selectedTab whenever the menu opens.
                childs[i].DOAnchorPosX(246, 0.08f * (i + 1));
                if (i == selectedTab)
                {
                    childs[i].GetComponent<Image>().color = selectedColor;
                }
                else
                {
                    childs[i].GetComponent<Image>().color = unselectedColor;
                }
            }
        });
    }

    public void Hide()
    {
        DOTween.Init();
        // Mirrors Show with negative x targets and the same staggered child timings, but leaves
        // the colours untouched.
        parent.DOAnchorPosX(-491, 0.2f).OnComplete(() =>
        {
            for (int i = 0; i < childs.Length; i++)
            {
                 childs[i].DOAnchorPosX(-246f, 0.08f * (i + 1));
            }
        });
    }

    void Start()
    {
        // GetString returns an empty string for a missing key, so each badge shows until its
        // preference has been saved with some non-empty value.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("newStadium")))
        {
            topPanel.arena_badge.SetActive(true);
        }
        else
        {
            topPanel.arena_badge.SetActive(false);
        }
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("CardHunterTutorial")))
        {
            topPanel.cardHunterBadge.SetActive(true);
        }
        else
        {
            topPanel.cardHunterBadge.SetActive(false);
        }
    }

    public void TapAction(int index)
    {
        // this if statement add to save color while second time clicking on header of same  cell . also the selected tab
        if (selectedTab != index)
        {

            // This uses the old selectedTab, so it must run before the assignment below.
            childs[selectedTab].GetComponent<Image>().color = unselectedColor;
            selectedTab = index;

            // One dictionary serves every case; each case that fires the SideMenu event adds a
            // single TapOn entry naming its target.
            Dictionary<string, object> fireEvent = new Dictionary<string, object>();
            switch (index)
            {
                case 0:
                    fireEvent.Add("TapOn", "Home");
                    AnalyticsManager.FireAnalyticsEvent("SideMenu", fireEvent);
                    GameManager.getInstance().sceneController.SwitchScene(SceneType.HomeScene, null);
                    break;

                case 1:
                    fireEvent.Add("TapOn", "MyStatus");
                    AnalyticsManager.FireAnalyticsEvent("SideMenu", fireEvent);
                    GameManager.getInstance().sceneController.SwitchScene(SceneType.ProfileScene, null);
                    break;

                case 2:
                    fireEvent.Add("TapOn", "MyCollection");
                    AnalyticsManager.FireAnalyticsEvent("SideMenu", fireEvent);
                    GameManager.getInstance().sceneController.SwitchScene(SceneType.AlbumScene, null);
                    break;

                case 3:
                    // Unregistered users get a localized warning instead of the switch, and no
                    // SideMenu event fires. The tab is still recorded and highlighted below.
                    if (!GameManager.getInstance().IsRegisteredUser())
                    {
                        string messege = LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!";
                        GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), messege, false);
                    }
                    else
                    {
                        fireEvent.Add("TapOn", "Social");
                        AnalyticsManager.FireAnalyticsEvent("SideMenu", fireEvent);
                        GameManager.getInstance().sceneController.SwitchScene(SceneType.SocialScene, null);
                    }
                    break;

                case 4:
                    // The store visit's origin is stored on the game manager. It is also reported
                    // as a separate VisitStore event before the usual SideMenu event.
                    GameManager.getInstance().storeDriven = "ClickOnStore";

                    Dictionary<string, object> fireVisitStoreEvent = new Dictionary<string, object>();
                    fireVisitStoreEvent.Add("VisitThrough", "ClickOnStore");
                    AnalyticsManager.FireAnalyticsEvent("VisitStore", fireVisitStoreEvent);

                    fireEvent.Add("TapOn", "Store");
                    AnalyticsManager.FireAnalyticsEvent("SideMenu", fireEvent);
                    GameManager.getInstance().sceneController.SwitchScene(SceneType.StoreScene, null);
                    break;

                case 5:
                    fireEvent.Add("TapOn", "Trade");
                    AnalyticsManager.FireAnalyticsEvent("SideMenu", fireEvent);
                    GameManager.getInstance().sceneController.SwitchScene(SceneType.TradeScene, null);
                    break;

                case 6:
                    fireEvent.Add("TapOn", "CaseBreaker");
                    AnalyticsManager.FireAnalyticsEvent("SideMenu", fireEvent);
                    GameManager.getInstance().sceneController.SwitchScene(SceneType.CaseBreakerScene, null);
                    break;

                case 7:
                    fireEvent.Add("TapOn", "PackBattle");
                    AnalyticsManager.FireAnalyticsEvent("SideMenu", fireEvent);
                    GameManager.getInstance().sceneController.SwitchScene(SceneType.PackwarScene, null);
                    break;

                case 8:
                    fireEvent.Add("TapOn", "Stadium");
                    AnalyticsManager.FireAnalyticsEvent("SideMenu", fireEvent);
                    GameManager.getInstance().sceneController.SwitchScene(SceneType.ArenaScene, null);
                    break;

                case 9:
                    fireEvent.Add("TapOn", "Inventory");
                    AnalyticsManager.FireAnalyticsEvent("SideMenu", fireEvent);
                    GameManager.getInstance().sceneController.SwitchScene(SceneType.InventoryScene, null);
                    break;

                case 10:
                    // Nothing happens when the social screen is already current. Otherwise case
                    // 3's registration check applies, and the social scene opens with loadTab 5 in
                    // its data.
                    if (UIManager.Instance.GetCurrentScreenID() != ScreenId.Social)
                    {
                        if (!GameManager.getInstance().IsRegisteredUser())
                        {
                            string messege = LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!";
                            GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), messege, false);
                        }
                        else
                        {
                            fireEvent.Add("TapOn", "FORUM");
                            AnalyticsManager.FireAnalyticsEvent("SideMenu", fireEvent);
                            Hashtable data = new Hashtable();
                            data.Add("loadTab", 5);
                            GameManager.getInstance().sceneController.SwitchScene(SceneType.SocialScene, data);
                        }
                    }
                    break;

                case 11:
                    fireEvent.Add("TapOn", "Inbox");
                    AnalyticsManager.FireAnalyticsEvent("SideMenu", fireEvent);
                    GameManager.getInstance().sceneController.SwitchScene(SceneType.InboxScene, null);
                    break;

                // Case order in a switch has no effect; 13 and 12 each map to their own scene.
                case 13:
                    fireEvent.Add("TapOn", "Settings");
                    AnalyticsManager.FireAnalyticsEvent("SideMenu", fireEvent);
                    GameManager.getInstance().sceneController.SwitchScene(SceneType.SettingsScene, null);
                    break;
                case 12:
                    fireEvent.Add("TapOn", "CardHunter");
                    AnalyticsManager.FireAnalyticsEvent("SideMenu", fireEvent);
                    GameManager.getInstance().sceneController.SwitchScene(SceneType.CardHunterUnity, null);
                    break;
            }
            // Reached for every new index, including ones with no case or a blocked switch, so any
            // such tap still moves the highlight.
            childs[index].GetComponent<Image>().color = selectedColor;
        }
        // Called on every tap, including a repeat tap on the current tab.
        topPanel.HomeButtonAnimation();
    }

    public void DismissButtonAction()
    {
        // Closing runs Hide plus the top panel's home button animation, the same animation
        // TapAction triggers.
        Hide();
        topPanel.HomeButtonAnimation();
    }

    void LoadView(ScreenId viewID, string prefabPath, string title, bool isAutoScrollTextNeeded = false, bool deleteFilterPanel = true)
    {
        topPanel.searchInputField.GetComponent<InputField>().text = string.Empty;
        topPanel.searchInputField.gameObject.SetActive(false);
        topPanel.go_TextScroll.SetActive(isAutoScrollTextNeeded);
        topPanel.SetImage(ButtonSide.Right, TopBarImages.Store, 0);
        topPanel.titleText.text = title;
        GameManager.getInstance().CreateView(viewID, prefabPath, null, null, null, null);
    }
}

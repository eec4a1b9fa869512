// The game's Social screen: the players, friends, followers and following lists and the chats, one
// tab each.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Social scene's main view. tabs[i] and tabViews[i] are paired by index in SocialTab order
/// (all users, friends, followers, following, private chat, community chat). Scene data may name
/// the tab to open under "loadTab". The user lists write their count into totalFriendsCount.
/// </summary>
public class SocialView : PaniniBase
{
    public List<Toggle> tabs;
    public ToggleGroup tabGroup;
    public List<GameObject> tabViews;
    public Text totalFriendsCount;
    public int currentTab;

    private GameObject shownTabView;

    /// <summary>The content of each tab view, in SocialTab order.</summary>
    private static readonly System.Type[] TabContent =
    {
        typeof(SocialUserTableView), typeof(SocialUserTableView), typeof(SocialUserTableView), typeof(SocialUserTableView),
        typeof(ChatListViewController), typeof(CommunityChat),
    };

    protected override void Start()
    {
        base.Start();

        SceneController.SceneData data = GameManager.getInstance().sceneController.Data;
        if (data != null && data.data != null && data.data.ContainsKey("loadTab"))
        {
            currentTab = (int)data.data["loadTab"];
        }

        for (int i = 0; i < tabs.Count; i++)
        {
            Toggle tab = tabs[i];
            // One tab is on at a time.
            tab.group = tabGroup;
            tab.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    ShowTab(tabs.IndexOf(tab));
                }
            });
        }
        for (int i = 0; i < tabViews.Count; i++)
        {
            tabViews[i].SetActive(false);
        }
        // Each tab view holds its content below it: a user list for each of the first four tabs, then
        // the chat list and the forum. A user list lists the players of its own tab.
        for (int i = 0; i < tabViews.Count && i < TabContent.Length; i++)
        {
            SocialUserTableView userList = tabViews[i].GetComponentInChildren(TabContent[i], true) as SocialUserTableView;
            if (userList != null)
            {
                userList.currentTab = (SocialTab)i;
            }
        }
        SelectTab(currentTab);

        SceneHandler.OnSceneLoaded();

        Dictionary<string, object> mapParameters = new Dictionary<string, object>();
        mapParameters.Add("ScreenName", "Social");
        AnalyticsManager.FireAnalyticsEvent("ScreenEvent", mapParameters);
    }

    /// <summary>
    /// Turns the tab's toggle on, which shows its view. A tab that is already on is shown directly.
    /// </summary>
    private void SelectTab(int index)
    {
        if (index < 0 || index >= tabs.Count)
        {
            return;
        }
        if (tabs[index].isOn)
        {
            ShowTab(index);
        }
        else
        {
            tabs[index].isOn = true;
        }
    }

    /// <summary>
    /// Shows the tab's view alone. The user lists put the search field in the top bar when they
    /// show; the chats show the screen's title instead.
    /// </summary>
    private void ShowTab(int index)
    {
        if (index < 0 || index >= tabViews.Count || tabViews[index] == shownTabView)
        {
            return;
        }
        currentTab = index;
        if (shownTabView != null)
        {
            shownTabView.SetActive(false);
        }
        shownTabView = tabViews[index];

        TopPanel topPanel = UINavigationController.topPanel;
        if (index >= (int)SocialTab.PrivateChat)
        {
            totalFriendsCount.text = string.Empty;
            topPanel.searchInputField.gameObject.SetActive(false);
            topPanel.titleText.gameObject.SetActive(true);
            topPanel.titleText.text = LocalizationManager.Instance.GetText("Social").ToUpper();
        }
        shownTabView.SetActive(true);
    }
}

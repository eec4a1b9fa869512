/*
 * Runs the arena landing screen: on start it registers itself and its news container with
 * Arena_Manger, sets the title and analytics, then fetches landing data whose dominant team fills
 * the logo and name before the manager is switched to the landing state and initialized. Button
 * handlers route to the map, the user's arena, the leaderboard and the power-up screen, and while
 * the tutorial sits on its landing step, every button except the map one is blocked.
 * ReviveCardCount separately fetches the cards whose energy was reduced and shows or hides a count
 * badge.
 */
using System;
using System.Collections.Generic;
using SendBird;
using Tapjoy;
using UnityEngine;
using UnityEngine.UI;

public class Arena_Views : PaniniBase
{
    bool isLandingPageLoaded = false;
    [Header("Hand Ref")] public Transform newsfeedParent;
    public GameObject newsObject;
    public Image dominateTeamLogo;
    public Text dominateTeamText;
    public Transform newscontent;
    public GameObject Badge;
    public Text badgeCount;
    public Canvas zonebutton;

    protected override void Start()
    {
        base.Start();
        // Registered before anything else so Arena_Manger code can reach this view and its news
        // container.
        Arena_Manger.instance.newsContent = newscontent;
        Arena_Manger.instance.arenaViews = this;
        dominateTeamText.text =  LocalizationManager.Instance.GetText("Loading").ToUpper();
        Arena_Manger.instance.Uimanger.setView(0, gameObject);

        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);

        UIManager.Instance.UINatigationController.topPanel.titleText.text = LocalizationManager.Instance.GetText("Stadium").ToUpper();
        UINavigationController.topPanel.titleText.gameObject.SetActive(true);

        SceneHandler.OnSceneLoaded();
        // The spinner started above stops here, and LoadLandingPagedata then starts its own on the
        // top panel.
        GameManager.getInstance().stopLoadingSpinner();
        
        LoadLandingPagedata();

        Dictionary<string, object> dic = new Dictionary<string, object>();

        AnalyticsManager.FirePage("Stadium");

        AnalyticsManager.FireActivity("Stadium");

        dic.Add("ScreenName", "Stadium");

        AnalyticsManager.FireAnalyticsEvent("ScreenEvent", dic);
        
    }

    public void ReviveCardCount()
    {
        GameManager.getInstance().apiHandler.Getslistofcardswhoseenergygotreduced(true,"0","500","false" ,(isSuccess, plData) =>
        {
            // Returns early only when both are null; otherwise the badge shows unless a response
            // carries a status other than 200, so 200 shows it and 500 hides it.
            if (Badge == null && plData == null)
            {
                return;
            }
            if (plData != null && plData.status != 200)
            {
                Badge.SetActive(false);
            }
            else
            {
                Badge.SetActive(true);
            }

            // The count text changes only on success with at least one card, so an empty list
            // keeps whatever number was shown before.
            if (isSuccess && plData.data.Count > 0)
            {
                badgeCount.text = plData.data.Count.ToString();
            }

            GameManager.getInstance().stopLoadingSpinner();
        });
    }

    void LoadLandingPagedata()
    {
        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.UINatigationController.topPanel.transform);
        isLandingPageLoaded = false;

        string url = Arena_confic.Instance.LANDING_PAGE;

        var headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
        string contentType = "application/json";
        GameManager.getInstance().apiHandler.nativeAPIHandler.Get(url, contentType, headers, true, response =>
        {
            // Parsing runs before the try, so only the steps below are covered by the catch.
            ArenaLandingPageData landingData = JsonUtility.FromJson<ArenaLandingPageData>(response);
            try
            {
                if (landingData.status.Equals(401))
                {
                    GameManager.getInstance().apiHandler.CreateAlert(LocalizationManager.Instance.GetText("Warning"), landingData.message, landingData.status, null);
                    return;
                }

                if (landingData != null)
                {
                    // The logo arrives asynchronously and is applied only when a sprite comes
                    // back, while the team name is set at once from the cached team list, or left
                    // empty when no team matches.
                    GameManager.getInstance().GetTeamLogo(landingData.data.w_d_team_id.ToString(), (Sprite sprite) =>
                    {
                        if (sprite != null)
                        {
                            dominateTeamLogo.sprite = sprite;
                        }
                    });
                    TeamDetailsModel teamDetailsModel =
                        GameManager.getInstance().allTeams.Find(x => x.id == landingData.data.w_d_team_id);
                    dominateTeamText.text = teamDetailsModel != null ? teamDetailsModel.FullTeamName : string.Empty;
                    isLandingPageLoaded = true;
                    // Makes the zone button the first highlighted item of the landing-page
                    // tutorial step, so that step's array needs at least one slot.
                    Arena_Manger.instance.arenatutorial.steps[0].highlightitems[0] = zonebutton;
                    Arena_Manger.instance.Uimanger.SetState(ArenaUiState.LandingPage);
                    GameManager.getInstance().stopLoadingSpinner();
                    // The manager is initialized only after the landing state is set and the
                    // spinner stopped.
                    Arena_Manger.instance.Init();
                }
            }
            catch (Exception e)
            {
                Debug.Log(response + "exception " + e );
                GameManager.getInstance().stopLoadingSpinner();
                // Set even when processing fails, so the flag records that the request finished
                // rather than that it succeeded.
                isLandingPageLoaded = true;
            }
        }, string.Empty);
    }

    public void OnclickArenas()
    {
        // Unlike the other buttons, this one is not blocked on the landing tutorial step; it
        // closes the overlay and moves on.
        Arena_Manger.instance.arenatutorial.DisableTutorial();

        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);

        Arena_Manger.instance.Uimanger.SetState(ArenaUiState.Map);
        // Scrolls the map back to its start each time it opens.
        Arena_Manger.instance.map.horizontalNormalizedPosition = 0.0f;
    }

    public void OnClickMyArena()
    {
        if (!GameManager.getInstance().IsRegisteredUser())
        {
            string onlyRetisteredText = LocalizationManager.Instance.GetText("OnlyRegisteredUsers").ToUpper();
            GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), onlyRetisteredText, false);
            return;
        }

        // While the tutorial is active on its landing step, this button does nothing, leaving the
        // arenas button as the only way forward.
        if (Arena_Manger.instance.arenatutorial.ShowTutorial() && Arena_Manger.instance.arenatutorial.currentstate == Arena_Tuorial.AreanaTutorialState.LandingPage)
        {
            return;
        }
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);

        Arena_Manger.instance.MyarenaDataView();
    }

    public void OnClickLeaderBoard()
    {
        if (Arena_Manger.instance.arenatutorial.ShowTutorial() && Arena_Manger.instance.arenatutorial.currentstate == Arena_Tuorial.AreanaTutorialState.LandingPage)
        {
            return;
        }
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);

        Arena_Manger.instance.LoadWorldLeaderBoard();
    }

    public void OnClickCombos()
    {
        if (!GameManager.getInstance().IsRegisteredUser())
        {
            string onlyRetisteredText = LocalizationManager.Instance.GetText("OnlyRegisteredUsers").ToUpper();
            GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), onlyRetisteredText, false);
            return;
        }

        if (Arena_Manger.instance.Uimanger.cardselectionTime != null)
        {
            // The card-selection timer is destroyed before the tutorial check, so it goes even
            // when the tap is then ignored.
            Arena_Manger.instance.Uimanger.cardselectionTime.DestroyTime();
        }
        if (Arena_Manger.instance.arenatutorial.ShowTutorial() && Arena_Manger.instance.arenatutorial.currentstate == Arena_Tuorial.AreanaTutorialState.LandingPage)
        {
            return;
        }
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);

        Arena_Manger.instance.Uimanger.SetState(ArenaUiState.PowerUpScreen);
    }
}

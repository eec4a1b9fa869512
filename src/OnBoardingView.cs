// The new player's guided tour: an overlay on the top canvas where a knight and a speech bubble
// lead through the first visit to the store (free coins, a free pack) and a first trade.
using System;
using System.Collections;
using System.Collections.Generic;
using API;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tour while the player's on_boarding is 0. The screens under it are not interactable then,
/// so the overlay carries the buttons the player taps (each over the control it stands for) and
/// does what that control would. Where the player is is kept in on_boarding_stage and
/// on_boarding_step_count, so a new run goes on from there:
/// stage 1 (Home): 0 welcome, 1 the store button;
/// stage 2 (Store): 0 the coins tab, 1 the free coin bundle, 2 coins claimed and the packs tab,
/// 3 the free pack, 4 pack bought, 5 cards seen, 6 the side menu's Home row;
/// stage 3 (Home, then Trade): 0 the bot trade and the trade centre, 1 the trade's details and
/// their trade button. Trading the bot's cards ends the tour (on_boarding 1).
/// The screens make the overlay and call the step they resume at; a method given true records
/// its step on the server (the player has just done it), false only shows it.
/// </summary>
public class OnBoardingView : MonoBehaviour
{
    public SkeletonAnimation spine_Kinght;
    public GameObject go_BubbleGuide;
    public Text bubbleTitleText;
    public Text bubbleText;

    /// <summary>
    /// The overlay's buttons, each shown over the control it stands for.
    /// </summary>
    public GameObject go_StoreButton;
    public GameObject go_CoinsButton;
    public GameObject go_CoinBundle;
    public GameObject go_PacksButton;
    public GameObject go_PackItem;
    public GameObject go_HomeButton;
    public GameObject go_TradeButton;
    public GameObject go_TradeDetailsButton;

    /// <summary>
    /// The bubble's title, text and place for each stage (key "1", "2", "3") and step (key "0",
    /// "1", ...).
    /// </summary>
    public OnBoardingModel popUpData;

    /// <summary>
    /// The store's coins and XP panel, shown over the overlay while the free coins come in.
    /// </summary>
    GameObject xpPanel;

    /// <summary>
    /// The trade the server makes for the tour. It is kept from the Home scene's overlay for the
    /// Trade scene's.
    /// </summary>
    static TradeResponse botTrade;

    const float WelcomeTime = 3f;
    const float IntroTime = 2f;
    const float TapTime = 0.5f;

    GameManager gameManager;
    int stage;
    int stepCount;
    bool isStepStarted;

    void Awake()
    {
        gameManager = GameManager.getInstance();
        UserDetailsResponseModel userDetails = gameManager.dataHandler.GetLatestUserDetails();
        if (userDetails != null)
        {
            stage = userDetails.on_boarding_stage;
            stepCount = userDetails.on_boarding_step_count;
        }
        HideButtons();
        go_BubbleGuide.SetActive(false);
    }

    void Start()
    {
        // The Home screen calls only stage 1 step 1 and stage 3 step 0; the overlay goes on
        // from the other places itself.
        if (!isStepStarted && UIManager.Instance.GetCurrentScreenID() == ScreenId.Home)
        {
            if (stage >= 3)
            {
                StartCoroutine(ShowBotTrade());
            }
            else if (stage == 2)
            {
                StartCoroutine(ShowStoreButton(false));
            }
            else if (stepCount == 0)
            {
                StartCoroutine(ShowWelcome());
            }
            else
            {
                StartCoroutine(ShowStoreButton(false));
            }
        }
    }

    public int GetStepCount()
    {
        return stepCount;
    }

    public void SetxpPanel(GameObject xpPanel)
    {
        this.xpPanel = xpPanel;
    }

    #region Home
    IEnumerator ShowWelcome()
    {
        isStepStarted = true;
        ShowGuide(1, 0);
        yield return new WaitForSeconds(WelcomeTime);
        yield return StartCoroutine(ShowStoreButton(true));
    }

    /// <summary>
    /// Stage 1 step 1: points at the store.
    /// </summary>
    public IEnumerator ShowStoreButton(bool isUpdate)
    {
        isStepStarted = true;
        if (isUpdate)
        {
            SaveStep(1, 1);
        }
        yield return new WaitForSeconds(TapTime);
        ShowGuide(1, 1);
        go_StoreButton.SetActive(true);
    }

    /// <summary>
    /// The store button over the Home screen's: the store part of the tour starts there.
    /// </summary>
    public void StoreButtonAction()
    {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        go_StoreButton.SetActive(false);
        if (stage < 2)
        {
            SaveStep(2, 0);
        }
        gameManager.sceneController.SwitchScene(SceneType.StoreScene);
    }
    #endregion

    #region Store
    /// <summary>
    /// Stage 2 step 0: the store's welcome, then the coins tab.
    /// </summary>
    public IEnumerator ShowOnboardingStorePanel()
    {
        isStepStarted = true;
        ShowGuide(2, 0);
        yield return new WaitForSeconds(IntroTime);
        go_CoinsButton.SetActive(true);
    }

    /// <summary>
    /// Stage 2 step 1: opens the store's coins tab and points at the free coin bundle.
    /// </summary>
    public void CoinsButtonAction(bool isUpdate)
    {
        isStepStarted = true;
        if (isUpdate)
        {
            gameManager.soundManager.PlaySound(ESoundEffect.tab_tap);
            SaveStep(2, 1);
        }
        go_CoinsButton.SetActive(false);
        SelectStoreTab(2);
        ShowGuide(2, 1);
        go_CoinBundle.SetActive(true);
    }

    /// <summary>
    /// The bundle button over the coins tab's: claims the store's free bundle, which plays
    /// CoinBundleClaimAction and then ShowClaimCoinsSuccess.
    /// </summary>
    public void CoinBundleButtonAction()
    {
        StoreCoinsItem coinsItem = FindObjectOfType<StoreCoinsItem>();
        if (coinsItem != null)
        {
            coinsItem.BuyButtonAction();
        }
    }

    /// <summary>
    /// The tap on the free bundle: the pointer and the bubble go and the coins panel shows, for
    /// the coins to fly to.
    /// </summary>
    public IEnumerator CoinBundleClaimAction()
    {
        go_CoinBundle.SetActive(false);
        go_BubbleGuide.SetActive(false);
        gameManager.soundManager.PlaySound(ESoundEffect.claim_Coins);
        if (xpPanel != null)
        {
            xpPanel.SetActive(true);
        }
        yield return new WaitForSeconds(TapTime);
    }

    /// <summary>
    /// Stage 2 step 2: the coins are the player's; then the packs tab.
    /// </summary>
    public IEnumerator ShowClaimCoinsSuccess(bool isUpdate)
    {
        isStepStarted = true;
        if (isUpdate)
        {
            SaveStep(2, 2);
        }
        ShowGuide(2, 2);
        yield return new WaitForSeconds(IntroTime);
        go_PacksButton.SetActive(true);
    }

    /// <summary>
    /// Stage 2 step 3: opens the store's packs tab and points at the free pack.
    /// </summary>
    public void PacksButtonAction(bool isUpdate)
    {
        isStepStarted = true;
        if (isUpdate)
        {
            gameManager.soundManager.PlaySound(ESoundEffect.tab_tap);
            SaveStep(2, 3);
        }
        go_PacksButton.SetActive(false);
        SelectStoreTab(0);
        ShowGuide(2, 3);
        go_PackItem.SetActive(true);
    }

    /// <summary>
    /// The pack button over the store's free pack: buys it, which plays PackItemAction, records
    /// step 4 and opens the pack.
    /// </summary>
    public void PackItemButtonAction()
    {
        StoreView storeView = FindObjectOfType<StoreView>();
        if (storeView != null && storeView.onboaringDummyPackObject != null)
        {
            storeView.onboaringDummyPackObject.BuyButtonAction();
        }
    }

    /// <summary>
    /// The tap on the free pack.
    /// </summary>
    public IEnumerator PackItemAction()
    {
        go_PackItem.SetActive(false);
        gameManager.soundManager.PlaySound(ESoundEffect.tap_Pack);
        yield return new WaitForSeconds(TapTime);
    }

    /// <summary>
    /// Stage 2 step 5: the pack's cards are seen. Once the list of the cards is closed, the side
    /// menu opens.
    /// </summary>
    public void CardsAnimationCompletionAction(bool isUpdate)
    {
        isStepStarted = true;
        if (isUpdate)
        {
            SaveStep(2, 5);
        }
        ShowGuide(2, 5);
        StartCoroutine(LoadSideMenuAfterCards());
    }

    IEnumerator LoadSideMenuAfterCards()
    {
        // The pack's handler makes the list of the cards right after calling the step.
        yield return null;
        yield return new WaitWhile(() => FindObjectOfType<ConsolidatedCardsView>() != null);
        yield return StartCoroutine(LoadSideMenu(true));
    }

    /// <summary>
    /// Stage 2 step 6: opens the side menu and points at its Home row.
    /// </summary>
    public IEnumerator LoadSideMenu(bool isUpdate)
    {
        isStepStarted = true;
        if (isUpdate)
        {
            SaveStep(2, 6);
        }
        yield return new WaitForSeconds(TapTime);
        TopPanel topPanel = UIManager.Instance.CurrentView.SceneHandler.topPanel;
        if (!topPanel.IsSideMenuShowing())
        {
            topPanel.HomeButtonAnimation();
        }
        ShowGuide(2, 6);
        go_HomeButton.SetActive(true);
    }

    /// <summary>
    /// The side menu's Home row: the trade part of the tour starts at Home.
    /// </summary>
    public void HomeButtonAction()
    {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        go_HomeButton.SetActive(false);
        SaveStep(3, 0);
        gameManager.sceneController.SwitchScene(SceneType.HomeScene);
    }
    #endregion

    #region Trade
    /// <summary>
    /// Stage 3 step 0: the server makes the tour's trade, and the overlay points at the trade
    /// centre.
    /// </summary>
    public IEnumerator ShowBotTrade()
    {
        isStepStarted = true;
        yield return new WaitForSeconds(TapTime);
        bool isDone = false;
        gameManager.apiHandler.CreateBotTrade(true, (bool isSuccess, TradeResponse trade) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (isSuccess)
                {
                    botTrade = trade;
                }
                isDone = true;
            });
        });
        yield return new WaitUntil(() => isDone);
        if (botTrade != null)
        {
            ShowGuide(3, 0);
            go_TradeButton.SetActive(true);
        }
    }

    /// <summary>
    /// The trade button over the Home screen's: opens the trade centre.
    /// </summary>
    public void TradeButtonAction()
    {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        go_TradeButton.SetActive(false);
        gameManager.sceneController.SwitchScene(SceneType.TradeScene);
    }

    /// <summary>
    /// Stage 3 step 1: opens the tour's trade and points at its trade button.
    /// </summary>
    public void ShowTradeDetailsScreen(bool isUpdate)
    {
        isStepStarted = true;
        OpenBotTrade(() =>
        {
            if (isUpdate)
            {
                SaveStep(3, 1);
            }
        });
    }

    /// <summary>
    /// The trade button on the tour's trade. With false the trade is opened and the button
    /// pointed at; with true (the player tapped it) the player's bid of the cards the trade asks
    /// for is made and accepted, which ends the tour.
    /// </summary>
    public void TradeButtonActionOnDetailsView(bool isTapped)
    {
        isStepStarted = true;
        if (!isTapped)
        {
            OpenBotTrade(null);
            return;
        }

        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        go_TradeDetailsButton.SetActive(false);
        go_BubbleGuide.SetActive(false);
        gameManager.startLoadingSpinner(transform.parent);
        GetBotTrade((TradeResponse trade) =>
        {
            List<Card> proposedCards = trade.preferred_cards != null ? trade.preferred_cards : new List<Card>();
            gameManager.apiHandler.CreateOnboardBid(trade._id, proposedCards, true, (bool isBidMade, string bidId) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (!isBidMade)
                    {
                        TradeFailed();
                        return;
                    }
                    gameManager.apiHandler.AcceptOnboardBid(trade._id, bidId, true, (bool isAccepted) =>
                    {
                        UnityMainThreadDispatcher.Instance().Enqueue(() =>
                        {
                            if (isAccepted)
                            {
                                CompleteOnboarding();
                            }
                            else
                            {
                                TradeFailed();
                            }
                        });
                    });
                });
            });
        });
    }

    void OpenBotTrade(Action opened)
    {
        gameManager.startLoadingSpinner(transform.parent);
        GetBotTrade((TradeResponse trade) =>
        {
            GameObject detailsObj = gameManager.CreateSubView("Prefabs/Views/TradeDetailsPanel", 0, null, true);
            // The details view stops the spinner once it has the trade's details.
            detailsObj.GetComponent<TradeDetailsViewController>().Initialize(trade, true);
            if (opened != null)
            {
                opened();
            }
            ShowGuide(3, 1);
            go_TradeDetailsButton.SetActive(true);
        });
    }

    /// <summary>
    /// Hands over the tour's trade, made by the server when this run has none yet. When it cannot
    /// be had the spinner stops and nothing more happens (the API handler shows why).
    /// </summary>
    void GetBotTrade(Action<TradeResponse> callback)
    {
        if (botTrade != null)
        {
            callback(botTrade);
            return;
        }
        gameManager.apiHandler.CreateBotTrade(true, (bool isSuccess, TradeResponse trade) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (this == null)
                {
                    return;
                }
                if (isSuccess && trade != null)
                {
                    botTrade = trade;
                    callback(trade);
                }
                else
                {
                    gameManager.stopLoadingSpinner();
                }
            });
        });
    }

    void TradeFailed()
    {
        gameManager.stopLoadingSpinner();
        if (this == null)
        {
            return;
        }
        ShowGuide(3, 1);
        go_TradeDetailsButton.SetActive(true);
    }

    /// <summary>
    /// The tour is over: on_boarding becomes 1, the Home screen offers a guest the sign-up once
    /// (ONBOARDPOPUP 0), and the game goes on at Home.
    /// </summary>
    void CompleteOnboarding()
    {
        gameManager.dataHandler.UpdateUserDetailsToServer(1, stage, stepCount, true, (bool isSuccess) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                gameManager.stopLoadingSpinner();
                if (!isSuccess)
                {
                    TradeFailed();
                    return;
                }
                UserDetailsResponseModel userDetails = gameManager.dataHandler.GetLatestUserDetails();
                if (userDetails != null)
                {
                    userDetails.on_boarding = 1;
                }
                botTrade = null;
                PlayerPrefs.SetInt(EldalixConstants.ONBOARDPOPUP, 0);
                gameManager.sceneController.SwitchScene(SceneType.HomeScene);
            });
        });
    }
    #endregion

    /// <summary>
    /// Records where the player is, in the local user details and on the server.
    /// </summary>
    void SaveStep(int stage, int step)
    {
        this.stage = stage;
        stepCount = step;
        UserDetailsResponseModel userDetails = gameManager.dataHandler.GetLatestUserDetails();
        if (userDetails != null)
        {
            userDetails.on_boarding_stage = stage;
            userDetails.on_boarding_step_count = step;
        }
        gameManager.dataHandler.UpdateUserDetailsToServer(0, stage, step, true, (bool isSuccess) => { });
    }

    /// <summary>
    /// The knight speaks: the bubble shows the step's title and text at the step's place.
    /// </summary>
    void ShowGuide(int stage, int step)
    {
        go_BubbleGuide.SetActive(true);
        spine_Kinght.state.SetAnimation(0, "01_ANIM", false);

        PopUpDataModel popUp = FindPopUp(stage, step);
        if (popUp != null)
        {
            bubbleTitleText.text = popUp.title;
            bubbleText.text = popUp.description;
            go_BubbleGuide.GetComponent<RectTransform>().anchoredPosition = popUp.popUpPostion;
        }
    }

    PopUpDataModel FindPopUp(int stage, int step)
    {
        if (popUpData == null || popUpData.data == null)
        {
            return null;
        }
        StageData stageData = popUpData.data.Find(obj => obj.key == stage.ToString());
        if (stageData == null || stageData.values == null)
        {
            return null;
        }
        StepData stepData = stageData.values.Find(obj => obj.key == step.ToString());
        return stepData != null ? stepData.dataModel : null;
    }

    void HideButtons()
    {
        go_StoreButton.SetActive(false);
        go_CoinsButton.SetActive(false);
        go_CoinBundle.SetActive(false);
        go_PacksButton.SetActive(false);
        go_PackItem.SetActive(false);
        go_HomeButton.SetActive(false);
        go_TradeButton.SetActive(false);
        go_TradeDetailsButton.SetActive(false);
    }

    /// <summary>
    /// Switches the store to a tab (0 packs, 2 coins) as its tab bar does.
    /// </summary>
    void SelectStoreTab(int index)
    {
        StoreView storeView = FindObjectOfType<StoreView>();
        if (storeView == null)
        {
            return;
        }
        storeView.allTabs[index].isOn = true;
        storeView.tabBarAnimationHandler.tabs[index].isOn = true;
        storeView.tabBarAnimationHandler.SelectTab(index);
    }
}

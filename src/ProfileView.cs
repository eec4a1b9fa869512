/*
 * Shows the local player's own profile: stats, level progress, team, avatar, collection cells and
 * one achievement cell, with actions to change the picture and the favourite team. Start starts a
 * loading spinner, then requests collections, fresh user details and the achievement list, and
 * subscribes to score updates and achievement taps. SetView fills the fields from the details and
 * stops the spinner. Live score changes arrive through OnScoreUpdate, and ReLoad redraws from the
 * cached details when a sub view on top is removed. OnDestroy undoes the score and achievement
 * subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProfileView : PaniniBase
{
    public GameObject profileMainPanel;
    public Image profilePic;
    public Image levelProgressBar;
    public Text playerNameText;
    public Text levelNumber;
    public Text coinsCountText;
    public Text cardsCountText;
    public Text xpCountText;
    public Text achievementCountText;
    public Text teamNameText;
    public Text tradeCountText;
    public Image teamLogo;
    /// <summary>
    /// The team last tapped in the team picker; OnTeamSaveAction reads it.
    /// </summary>
    public TeamDetailsModel team;
    public Text titleText;

    public GameObject achievementsScroll;
    public GameObject noAchievementsObject;
    public RectTransform achievementCellTrans;

    /// <summary>
    /// Hidden while a sub view is on top and shown again when the last one is removed.
    /// </summary>
    public GameObject userProfile;
    public GameObject _collectionCell;

    private TopPanel topPanel;
    private GameManager gameManager;
    /// <summary>
    /// The one achievement cell created by CreateAchievement; ReloadAchievement refreshes it.
    /// </summary>
    private AchievementCell singleAchievementCell;

    /// <summary>
    /// Collections from the server, sorted in place by SetSortingOrder.
    /// </summary>
    private List<Collection> collectionList;

    /// <summary>
    /// The score subscription is made only after fresh details are stored, so OnScoreUpdate reads
    /// current data through GetLatestUserDetails. The spinner started here is stopped either in
    /// SetView or in the failure branch below.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        AnalyticsManager.FirePage("MYSTATUS");
        GameManager.getInstance().sceneController.OnSceneTransitionFinished += this.OnSceneTransitionFinished;
        this.gameManager = GameManager.getInstance();
        this.gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        this.topPanel = this.SceneHandler.topPanel;

        LoadCollectionCells();

        this.gameManager.dataHandler.GetUpdatedUserDetails(true, (UserDetailsResponseModel userDetails) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (userDetails != null && this != null)
                {
                    // Stored before SetView, so later readers of GetLatestUserDetails, such as
                    // OnScoreUpdate, ReLoad and the team save, work on these details.
                    this.gameManager.dataHandler.SetLocalUserDetails(userDetails);
                    this.gameManager.dataHandler.OnScoreUpdate += OnScoreUpdate;
                    this.topPanel = this.SceneHandler.topPanel;
                    this.SetView(userDetails);
                }
                else
                {
                    GameManager.getInstance().stopLoadingSpinner();
                }
            });
        });


        this.CreateAchievement();
        this.gameManager.achievementController.cellTapAction += this.AchievementCellTapAction;

    }

    /// <summary>
    /// Unsubscribes itself, so the activity event fires once, on the first finished transition.
    /// </summary>
    private void OnSceneTransitionFinished()
    {
        this.gameManager.sceneController.OnSceneTransitionFinished -= this.OnSceneTransitionFinished;
        AnalyticsManager.FireActivity("myStatus");
    }

    /// <summary>
    /// On success with a list, builds the sorted collection cells. On failure or a null list,
    /// nothing is built.
    /// </summary>
    private void LoadCollectionCells()
    {
        GameManager.getInstance().apiHandler.GetAllCollectionForAlbumId(true, "all", string.Empty, "100", (isCollectionSuccess, collections) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (isCollectionSuccess && collections != null && this != null)
                {
                    this.collectionList = collections;
                    // The second enqueue runs the sort and cell creation in a later dispatcher
                    // pass rather than inside the current callback.
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        SetSortingOrder();
                    });
                }
            });
        });
    }
   
    /// <summary>
    /// Sorts by ord_of_listing, with nm breaking ties. For example, (1,"B"), (0,"C") and (1,"A")
    /// become C, A, B. Then it adds one collection cell per entry, in that order, under
    /// achievementsScroll.
    /// </summary>
    private void SetSortingOrder()
    {
        this.collectionList.Sort((x, y) =>
        {
            int status = x.ord_of_listing.CompareTo(y.ord_of_listing);
            return status == 0 ? x.nm.CompareTo(y.nm) : status;
        });

        for (int i = 0; i < this.collectionList.Count; i++)
        {
            GameObject _collection = Instantiate(_collectionCell, achievementsScroll.transform, false);
            _collection.GetComponent<CollectionDetails>().SetCollectionCellData(this.collectionList[i]);
        }
    }

    /// <summary>
    /// Cards and Level show the pushed score directly. Achievements ignores it and reads the count
    /// from the cached details. Box and unlisted types change nothing.
    /// </summary>
    private void OnScoreUpdate(ScoreType scoreType, int score, bool canDestroyAfterAnimation)
    {
        UserDetailsResponseModel userDetails = gameManager.dataHandler.GetLatestUserDetails();
        switch (scoreType)
        {
            case ScoreType.Box:
                break;
            case ScoreType.Cards:
                this.cardsCountText.text = score.ToString();
                break;
            case ScoreType.Coins:
                // Above one million, coins show in millions with one decimal: 2,300,000 shows as
                // "2.3M". Exactly 1,000,000 is not above, so it shows "1000000".
                if (score > 1000000)
                {
                    this.coinsCountText.text = string.Format("{0:0.0}M", (score / 1000000.0f));
                }
                else
                {
                    this.coinsCountText.text = score.ToString();
                }
                break;
            case ScoreType.Level:
                this.levelNumber.text = score.ToString();
                break;
            case ScoreType.Achievements:
                this.achievementCountText.text = userDetails.achievement.ToString();
                break;
            // Rereads the details, then fetches the level: the bar fill is xp_points / end_xp, so
            // 150 of 600 gives 0.25, and the color comes from the level's HTML color string. The
            // XP text updates at once, while the bar waits for the callback.
            case ScoreType.Xp:
                userDetails = gameManager.dataHandler.GetLatestUserDetails();
                gameManager.dataHandler.GetLevelDetails(userDetails.score.level, (LevelsDetail levelDetails) =>
                {
                    if (levelDetails != null && this.levelProgressBar != null && userDetails != null)
                    {
                        this.levelProgressBar.fillAmount = (float)userDetails.score.xp_points / levelDetails.end_xp;
                        Color color;
                        ColorUtility.TryParseHtmlString(levelDetails.clr, out color);
                        this.levelProgressBar.color = color;
                    }
                });

                this.xpCountText.text = userDetails.score.xp_points.ToString();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Hides the profile while a sub view covers it.
    /// </summary>
    public override void OnAddSubView()
    {
        base.OnAddSubView();
        userProfile.SetActive(false);
    }

    /// <summary>
    /// Shows the profile again and redraws it from the cached details, so changes made in the sub
    /// view appear.
    /// </summary>
    public override void OnRemoveLastSubView()
    {
        base.OnRemoveLastSubView();
        userProfile.SetActive(true);
        ReLoad();
    }

    /// <summary>
    /// Uses only cached details, without a server request. The logo changes only when a sprite
    /// comes back; otherwise the old one stays.
    /// </summary>
    private void ReLoad()
    {
        UserDetailsResponseModel userDetails = gameManager.dataHandler.GetLatestUserDetails();

        gameManager.GetTeamLogo(userDetails.team_id, (Sprite sprite) =>
        {
            if (sprite != null)
            {
                this.teamLogo.sprite = sprite;
                this.teamLogo.color = Color.white;
            }
        });

        this.teamNameText.text = string.IsNullOrEmpty(userDetails.fav_team) ? string.Empty : userDetails.fav_team.ToUpper();
        if (userDetails.profile_picture != null)
        {
            GameManager.getInstance().GetProfilePic(userDetails.profile_picture, true, (Sprite sprite) =>
            {
                if (this.profilePic != null)
                {
                    this.profilePic.sprite = sprite;
                }
            });
        }
        this.ReloadAchievement();
    }


    /// <summary>
    /// The level bar, team logo and picture are filled in asynchronous callbacks, while the text
    /// fields are set right away. Here, unlike in ReLoad, the logo takes whatever sprite is
    /// returned, including null.
    /// </summary>
    private void SetView(UserDetailsResponseModel userDetails)
    {
        gameManager.dataHandler.GetLevelDetails(userDetails.score.level, (LevelsDetail levelDetails) =>
        {
            if (levelDetails != null && userDetails != null && this.levelProgressBar != null)
            {
                this.levelProgressBar.fillAmount = (float)userDetails.score.xp_points / levelDetails.end_xp;
                Color color;
                ColorUtility.TryParseHtmlString(levelDetails.clr, out color);
                this.levelProgressBar.color = color;
            }
        });

        gameManager.GetTeamLogo(userDetails.team_id, (Sprite sprite) =>
        {
            if (this.teamLogo != null)
            {
                this.teamLogo.sprite = sprite;
                this.teamLogo.color = Color.white;
            }
        });

        if (userDetails != null)
        {
            // Coins use the same one-million threshold and "0.0M" format as OnScoreUpdate.
            this.cardsCountText.text = userDetails.score.cards.ToString();
            int coins = userDetails.score.coins;
            if (coins > 1000000)
            {
                this.coinsCountText.text = string.Format("{0:0.0}M", (coins / 1000000.0f));
            }
            else
            {
                this.coinsCountText.text = coins.ToString();
            }
            this.playerNameText.text = userDetails.nick_name.ToUpper();
            this.xpCountText.text = userDetails.score.xp_points.ToString();
            this.achievementCountText.text = userDetails.achievement.ToString();

            if (!string.IsNullOrEmpty(userDetails.fav_team))
            {
                this.teamNameText.text = userDetails.fav_team.ToUpper();
            }
            else
            {
                this.teamNameText.text = string.Empty;
            }
            this.levelNumber.text = userDetails.score.level.ToString();
            this.tradeCountText.text = userDetails.score.trades.ToString();
            if (this.profilePic != null && userDetails.profile_picture != null)
            {
                GameManager.getInstance().GetProfilePic(userDetails.profile_picture, true, (Sprite sprite) =>
                {
                    if (this.profilePic != null)
                    {
                        this.profilePic.sprite = sprite;
                    }
                });
            }
        }
        else
        {
            gameManager.dataHandler.GetUpdatedUserDetails(true, (UserDetailsResponseModel model) =>
            {
                if (this == null)
                {
                    return;
                }

                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (model != null)
                    {
                        this.cardsCountText.text = model.score.cards.ToString();
                        int coins = model.score.coins;
                        if (coins > 1000000)
                        {
                            this.coinsCountText.text = string.Format("{0:0.0}M", (coins / 1000000.0f));
                        }
                        else
                        {
                            this.coinsCountText.text = coins.ToString();
                        }
                        this.playerNameText.text = model.nick_name.ToUpper();
                        this.xpCountText.text = model.score.xp_points.ToString();

                        if (!string.IsNullOrEmpty(model.fav_team))
                        {
                            this.teamNameText.text = model.fav_team.ToUpper();
                        }
                        else
                        {
                            this.teamNameText.text = string.Empty;
                        }
                        this.levelNumber.text = model.score.level.ToString();
                        this.tradeCountText.text = model.score.trades.ToString();
                        GameManager.getInstance().GetProfilePic(userDetails.profile_picture, true, (Sprite sprite) =>
                        {
                            if (this.profilePic != null)
                            {
                                this.profilePic.sprite = sprite;
                            }
                        });
                    }
                });
            });
        }

        // Shows the title and hides the search field and scrolling text in the top panel. Then it
        // stops the spinner started in Start without waiting for the async callbacks above.
        this.topPanel.titleText.gameObject.SetActive(true);
        this.topPanel.searchInputField.gameObject.SetActive(false);

        this.topPanel.go_TextScroll.SetActive(false);

        gameManager.stopLoadingSpinner();
    }

    /// <summary>
    /// Scene data is read before the request. The list goes into the shared controller even when
    /// null. With entries, a single cell is created under achievementCellTrans; otherwise the
    /// no-achievements object shows. If the scene data carries data, the full achievements panel
    /// opens at once. The scene is then marked loaded.
    /// </summary>
    public void CreateAchievement()
    {
        SceneController.SceneData sceneData = GameManager.getInstance().sceneController.Data;
        GameManager.getInstance().apiHandler.GetAchievementsList(true, (List<AchievementCellData> achivements) =>
        {
            if (this != null)
            {
                GameManager.getInstance().achievementController.achievementsList = achivements;
                if (achivements != null && achivements.Count > 0)
                {
                    GameManager.getInstance().achievementController.SetSingleAchievementCell(achievementCellTrans.transform, (GameObject obj) =>
                    {
                        this.singleAchievementCell = obj.GetComponent<AchievementCell>();
                    });
                }
                else
                {
                    this.noAchievementsObject.SetActive(true);
                }
            }
            if (sceneData != null && sceneData.data != null)
            {
                OnSeeAllTapAction();
            }
            this.SceneHandler.OnSceneLoaded();
        });
    }

    private void ReloadAchievement()
    {

        List<AchievementCellData> tempAchievmentCellDataList = GameManager.getInstance().achievementController.achievementsList;
        if (tempAchievmentCellDataList != null && tempAchievmentCellDataList.Count > 0)
        {
            // Matches on the cell's current activity key, so the cell gets the newest version of
            // the same achievement from the shared list.
            AchievementCellData tempAchievmentCellData = tempAchievmentCellDataList.Find(obj => obj.activity_key == this.singleAchievementCell.dataModel.activity_key);
            singleAchievementCell.OnLoad(tempAchievmentCellData, null);
        }
        else
        {
            this.noAchievementsObject.SetActive(true);
        }
    }

    /// <summary>
    /// Marks a claimed rule in the shared list: can_claim goes off and achieved on, so later
    /// reloads show it as claimed without a new request. The activity must be in the list and
    /// ruleIndex in range.
    /// </summary>
    public void AchievementCellTapAction(string activity, int ruleIndex)
    {
        List<AchievementCellData> cellDataList = gameManager.achievementController.achievementsList;
        AchievementCellData cellData = cellDataList.Find(obj => obj.activity_key == activity);
        cellData.rules[ruleIndex].can_claim = false;
        cellData.rules[ruleIndex].achieved = true;
    }

    /// <summary>
    /// Removes the handlers added in Start and after the details load. The score unsubscribe runs
    /// only when the data handler exists.
    /// </summary>
    protected override void OnDestroy()
    {
        if (gameManager.dataHandler != null)
        {
            gameManager.dataHandler.OnScoreUpdate -= OnScoreUpdate;
        }
        if (gameManager.achievementController.cellTapAction != null)
        {
            gameManager.achievementController.cellTapAction -= this.AchievementCellTapAction;
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Passed to the picture picker as its callback; loads the newly chosen picture into the avatar
    /// if the image still exists.
    /// </summary>
    public void ChangeImage(string newImage)
    {
        if (this.profilePic != null)
        {
            GameManager.getInstance().GetProfilePic(newImage, true, (Sprite sprite) =>
            {
                if (this.profilePic != null)
                {
                    this.profilePic.sprite = sprite;
                }
            });
        }
    }


    /// <summary>
    /// Unregistered users get a warning alert; others hear the tap sound and get the picture
    /// picker.
    /// </summary>
    public void OnEditAction()
    {
        if (!gameManager.IsRegisteredUser())
        {
            string content = LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!";
            this.gameManager.CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), content, false);
            return;
        }

        this.gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        this.OnProfilePicAction();
    }

    /// <summary>
    /// Opens the team picker over the profile. A tap there chooses the team; Save sends it as the
    /// favourite team and closes the picker, and closing it reloads the team shown here.
    /// </summary>
    public void OnTeamEditAction()
    {
        this.gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        TeamEditPanelView teamEditPanel = UIManager.Instance.CreateSubScreen("Prefabs/User_Profile/TeamEditPanel", UIManager.ScreenType.HomeMenu).GetComponent<TeamEditPanelView>();
        // Each tap in the picker stores the tapped team's model for the save step.
        teamEditPanel.action = (TeamCell teamCell) => this.team = teamCell.teamModel;
        teamEditPanel.saveButton.interactable = false;
        // Save runs OnTeamSaveAction, which writes the stored team.
        teamEditPanel.saveButton.onClick.AddListener(this.OnTeamSaveAction);
    }

    /// <summary>
    /// Writes the team into the cached details first, so ReLoad, which reads them, shows the new
    /// team without waiting for the server. Then it sends fav_team and team_id as JSON in the
    /// attributes parameter and goes back.
    /// </summary>
    private void OnTeamSaveAction()
    {
        UserDetailsResponseModel userDetails = this.gameManager.dataHandler.GetLatestUserDetails();
        userDetails.fav_team = this.team.FullTeamName;
        userDetails.team_id = this.team.id.ToString();
        JSONObject attributes = new JSONObject();
        attributes.AddField(UserDetailsRequestKeys.fav_team, userDetails.fav_team);
        attributes.AddField(UserDetailsRequestKeys.team_id, userDetails.team_id);
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add(UserRequestKeys.attributes, attributes.ToString());
        // The result callback does nothing with the success flag.
        this.gameManager.apiHandler.UpdateUserDetails(param, null, string.Empty, string.Empty, true, (bool isSuccess) => { });
        UIManager.Instance.BackToPreviousScreen();
    }

    public void OnSeeAllTapAction()
    {
        this.gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        UIManager.Instance.CreateSubScreen("Prefabs/Views/AchievementsPanel", UIManager.ScreenType.HomeMenu);
    }

    /// <summary>
    /// Opens the picture picker under the top canvas, with the current picture URL as default and
    /// ChangeImage as the callback for a new choice.
    /// </summary>
    public void OnProfilePicAction()
    {
        GameObject syncView = Instantiate(Resources.Load("Prefabs/Login/ProfilePicView"), this.SceneHandler.topCanvas.transform, false) as GameObject;
        ProfilePicSelectionController profilePicC = syncView.GetComponent<ProfilePicSelectionController>();

        UserDetailsResponseModel userDetails = this.gameManager.dataHandler.GetLatestUserDetails();
        string url = userDetails.profile_picture;
        profilePicC.SetDefaultProfilePic(url, this.ChangeImage);
    }

}

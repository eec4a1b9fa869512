/*
 * Shows another player's profile: stats, team logo, avatar, a follow button and a table of that
 * player's cards or wishlist. A caller invokes one of the SetView overloads. It stores the user id
 * and callback, requests the user's details and starts the card fetch. Every API response is
 * queued onto the main thread through the dispatcher before it touches the UI. The server relation
 * sets _type, which picks the follow button label and whether a tap follows or asks to unfollow;
 * after a successful request CallBackStatus advances _type and the caller's callback gets true or
 * false. The two tab actions cache their lists and set ishaveCardsEnabled, and the table reads
 * whichever list that flag selects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OtherUserProfileView : MonoBehaviour, ISelectCell
{
    public Text playerNameText;
    public Text levelNumber;
    public Text cardsCountText;
    public Text teamNameText;
    public Text tradeCountText;
    public Text achievementCountText;
    public Image teamLogo;
    public Image profilePic;
    public Button followButton;
    public Text followButtonText;
    public List<Button> tabs;
    public Animator loadingAnimator;

    /// <summary>
    /// Applied to the player name only in the VIP branch of Start; otherwise the name keeps the
    /// color set on the component.
    /// </summary>
    private Color32 vip_nameTextColor = new Color32(114, 47, 6, 255);
    public Image normal_profileNameBG;
    public Image vip_profileNameBG;

    public Image cardsTableFrame;
    public Sprite normal_cardsTableFrame;
    public Sprite vip_cardsTableFrame;

    /// <summary>
    /// Found after the chat sub view is created and used only to hand it the current profile model.
    /// </summary>
    private OneToOneChat _onetooneChat;
    /// <summary>
    /// Cached per view: null means not fetched yet, an empty list means fetched with no cards. The
    /// tab actions send a request only while their list is null.
    /// </summary>
    private List<Card> allCards;
    private List<Card> wishlistCards;
    public TableView tableView;
    /// <summary>
    /// Set by SetView and used for the details, card, wishlist, follow and unfollow requests.
    /// </summary>
    private string user_id;
    /// <summary>
    /// Filled by SetView and replaced by each successful details response; the chat button and the
    /// follow alert read it.
    /// </summary>
    private UserDetailsResponseModel _model;
    /// <summary>
    /// Relation to the viewed user, set from the server relation and advanced by CallBackStatus
    /// after a follow or unfollow succeeds.
    /// </summary>
    private SocialFriendType _type;
    /// <summary>
    /// Caller's callback: receives true after a successful follow and false after a successful
    /// unfollow.
    /// </summary>
    private System.Action<bool> followButtonAction;
    /// <summary>
    /// Built in UpdateUserDetails, so it is null until the first details are applied;
    /// OnGetControllerData and the trade panel receive null before then.
    /// </summary>
    private BidUserDetails directTradeUserInfo;
    /// <summary>
    /// Selects the list the table reads: true for the cards list, false for the wishlist. It starts
    /// true, so the cards tab shows first.
    /// </summary>
    private bool ishaveCardsEnabled = true;

    public GameObject noDataObject;

    public void OnSelectCell(TableViewCell selectedCell, bool isCellSelected)
    {
    }
    public bool CanSelectCell(TableViewCell selectedCell)
    {
        return true;
    }

    /// <summary>
    /// Gives the table cells the viewed player's id, name and picture under the key
    /// "directTradeUserInfo".
    /// </summary>
    public System.Collections.Hashtable OnGetControllerData()
    {
        System.Collections.Hashtable hashTable = new System.Collections.Hashtable();
        hashTable["directTradeUserInfo"] = directTradeUserInfo;
        return hashTable;
    }

    /// <summary>
    /// The table gets its row count and cell content through these delegates. They are set here and
    /// cleared in OnDisable, so the table only calls into this view while it is enabled.
    /// </summary>
    void OnEnable()
    {
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;
    }

    /// <summary>
    /// Picks the VIP or normal look once, from the VIP manager's flag: it swaps the name background
    /// and the table frame sprite, and in the VIP branch also sets the name color.
    /// </summary>
    private void Start()
    {
        var vip_Check = GameManager.getInstance().vipManager.isUserVIPEnabled;
        if (vip_Check == true)
        {
            vip_profileNameBG.enabled = true;
            normal_profileNameBG.enabled = false;

            cardsTableFrame.sprite = vip_cardsTableFrame;
            playerNameText.color = vip_nameTextColor;
        }
        else
        {
            vip_profileNameBG.enabled = false;
            normal_profileNameBG.enabled = true;

            cardsTableFrame.sprite = normal_cardsTableFrame;
        }

    }

    void OnDisable()
    {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
    }

    /// <summary>
    /// For when only the id is known: the profile fields stay unchanged until the details response
    /// arrives, and the logo is hidden until a team sprite comes back. OnHaveCardsAction runs
    /// immediately because user_id is already stored, so the card request runs alongside the
    /// details request.
    /// </summary>
    public void SetView(string user_id, System.Action<bool> buttonAction)
    {
        teamLogo.gameObject.SetActive(false);
        AnalyticsManager.FirePage("OTHER_USERPROFILE");
        this.user_id = user_id;
        this.followButtonAction = buttonAction;

        GameManager.getInstance().apiHandler.GetUserForId(user_id, true, (UserDetailsResponseModel model) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                // this != null uses Unity's destroyed-object check, so a response that arrives
                // after the view is destroyed is dropped.
                if (model != null && this != null)
                {
                    this._model = model;
                    this.UpdateUserDetails(this._model);
                }
            });
        });

        this.OnHaveCardsAction();
    }

    /// <summary>
    /// For when the caller already holds the details: the fields are filled from them at once, then
    /// the same request refreshes them. A null response leaves the first values in place.
    /// </summary>
    public void SetView(UserDetailsResponseModel userDetails, System.Action<bool> buttonAction)
    {
        teamLogo.gameObject.SetActive(false);
        AnalyticsManager.FirePage("OTHER_USERPROFILE");
        this.user_id = userDetails.user_id;
        this._model = userDetails;
        this.UpdateUserDetails(userDetails);
        this.followButtonAction = buttonAction;

        GameManager.getInstance().apiHandler.GetUserForId(user_id, true, (UserDetailsResponseModel model) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (model != null && this != null)
                {
                    this._model = model;
                    this.UpdateUserDetails(model);
                }
            });
        });

        this.OnHaveCardsAction();
    }

    private void UpdateUserDetails(UserDetailsResponseModel model)
    {
        // The integer relation is cast straight to the enum; a value matching no member hits no
        // case in SetStatus and leaves the label unchanged.
        this._type = (SocialFriendType)model.relation;
        this.SetStatus(this._type);
        this.playerNameText.text = model.nick_name;
        this.levelNumber.text = model.score.level.ToString();
        this.cardsCountText.text = model.score.cards.ToString();
        this.teamNameText.text = model.fav_team;
        this.tradeCountText.text = model.score.trades.ToString();
        this.achievementCountText.text = model.achievement.ToString();

        // The logo stays hidden, as SetView left it, unless a sprite arrives while the image still
        // exists.
        GameManager.getInstance().GetTeamLogo(model.team_id, (Sprite sprite) =>
        {
            if (teamLogo != null && sprite != null)
            {
                teamLogo.sprite = sprite;
                teamLogo.gameObject.SetActive(true);
            }
        });

        this.DownloadImage(model.profile_picture);
        this.directTradeUserInfo = new BidUserDetails(model.user_id, model.nick_name, model.profile_picture);

        // Puts the viewed nick name into the top panel title when a TopPanel exists in the scene.
        TopPanel topPanel = FindObjectOfType<TopPanel>();
        if (topPanel != null)
        {
            topPanel.titleText.gameObject.SetActive(true);
            topPanel.titleText.text = model.nick_name;
        }
    }

    /// <summary>
    /// The sprite from the game manager is assigned as it comes, including null, as long as the
    /// image still exists.
    /// </summary>
    public void DownloadImage(string url)
    {
        GameManager.getInstance().GetProfilePic(url, false, (Sprite sprite) =>
        {
            if (this.profilePic != null)
            {
                this.profilePic.sprite = sprite;
            }
        });
    }

    /// <summary>
    /// Follower and None both show Follow because a tap in either state sends a follow request;
    /// Following and Friend show their own labels.
    /// </summary>
    private void SetStatus(SocialFriendType type)
    {
        switch (type)
        {
            case SocialFriendType.Follower:
                this.followButtonText.text = LocalizationManager.Instance.GetText("Follow").ToUpper();
                break;
            case SocialFriendType.None:
                this.followButtonText.text = LocalizationManager.Instance.GetText("Follow").ToUpper();
                break;
            case SocialFriendType.Following:
                this.followButtonText.text = LocalizationManager.Instance.GetText("Following").ToUpper();
                break;
            case SocialFriendType.Friend:
                this.followButtonText.text = LocalizationManager.Instance.GetText("Friend").ToUpper();
                break;
        }

        this._type = type;
    }

    /// <summary>
    /// Transition table: on a follow, Follower becomes Friend and None becomes Following; on an
    /// unfollow, Following becomes None and Friend becomes Follower. For example, following someone
    /// who already follows you turns Follower into Friend. Returns the new value.
    /// </summary>
    public SocialFriendType CallBackStatus()
    {
        switch (this._type)
        {
            case SocialFriendType.Follower:
                this.followButtonText.text = LocalizationManager.Instance.GetText("Friends").ToUpper();
                this._type = SocialFriendType.Friend;
                break;
            case SocialFriendType.None:
                this.followButtonText.text = LocalizationManager.Instance.GetText("Following").ToUpper();
                this._type = SocialFriendType.Following;
                break;
            case SocialFriendType.Following:
                this.followButtonText.text = LocalizationManager.Instance.GetText("Follow").ToUpper();
                this._type = SocialFriendType.None;
                break;
            case SocialFriendType.Friend:
                this.followButtonText.text = LocalizationManager.Instance.GetText("Follow").ToUpper();
                this._type = SocialFriendType.Follower;
                break;
        }

        return this._type;
    }

    /// <summary>
    /// Creates the chat sub view, then finds the OneToOneChat in the scene and hands it the current
    /// model; if none is found nothing more happens.
    /// </summary>
    public void chatButtonAction()
    {
        GameManager.getInstance().CreateSubView("Prefabs/Social/Chat", 0, null, true);
        this._onetooneChat = FindObjectOfType<OneToOneChat>();
        if (this._onetooneChat != null)
        {
            this._onetooneChat.SetFrndProfile(this._model);
        }
    }

    /// <summary>
    /// Friend and Following lead to a confirmed unfollow, Follower and None to a follow; any other
    /// value also falls into the unfollow branch.
    /// </summary>
    public void FollowButtonAction()
    {
        if (this._type == SocialFriendType.Friend)
        {
            this.UnFollowAction();
        }
        else if (this._type == SocialFriendType.Follower || this._type == SocialFriendType.None)
        {
            this.FollowAction();
        }
        else
        {
            this.UnFollowAction();
        }
    }

    private void FollowAction()
    {
        // Unregistered users get a warning alert instead, and no request is sent.
        if (!GameManager.getInstance().IsRegisteredUser())
        {
            string content = LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!";
            GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), content, false);
            return;
        }

        GameManager.getInstance().apiHandler.FollowUser(this.user_id, true, (bool status) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                // On a failed request the status, label and callback all stay untouched.
                if (status)
                {
                    this.CallBackStatus();
                    //Alert View
                    AlertModel model = new AlertModel();
                    model.alertType = AlertType.Information;
                    model.description = LocalizationManager.Instance.GetText("YouHaveSuccessfullyFollowed") + " " + this._model.nick_name;
                    model.title = LocalizationManager.Instance.GetText("Follow").ToUpper();
                    model.path = "Prefabs/Alerts/AlertView";
                    model.buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
                    UIManager.Instance.alertViewController.CreateAlert(model);
                    model.buttonTapped = (bool isOKButtonPressed) =>
                    {
                    };
                    //Alert View Ends

                    if (this.followButtonAction != null)
                    {
                        this.followButtonAction(true);
                    }
                }
            });
        });
    }

    /// <summary>
    /// Asks for confirmation first. Cancel is the first button and OK the second, and only OK sends
    /// the unfollow request. On success the status advances and the caller receives false.
    /// </summary>
    private void UnFollowAction()
    {
        //Alert View
        AlertModel model = new AlertModel();
        model.alertType = AlertType.Confirmation;
        model.buttonTitles.Add(LocalizationManager.Instance.GetText("keyCancel").ToUpper());
        model.buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
        model.buttonTapped = (bool isOKButtonPressed) =>
        {
            if (isOKButtonPressed)
            {
                GameManager.getInstance().apiHandler.UnfollowUser(this.user_id, true, (bool status) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (status)
                        {
                            this.CallBackStatus();
                            if (this.followButtonAction != null)
                            {
                                this.followButtonAction(false);
                            }
                        }
                    });
                });
            }
        };
        model.description = LocalizationManager.Instance.GetText("UnfollowUser");
        model.title = LocalizationManager.Instance.GetText("Unfollow").ToUpper();
        model.path = "Prefabs/Alerts/AlertView";
        UIManager.Instance.alertViewController.CreateAlert(model);
        //Alert View Ends
    }

    /// <summary>
    /// Checks the card count in the cached details of the local user, not the viewed player's. With
    /// zero cards only an information alert appears.
    /// </summary>
    public void OnTradeButtonAction()
    {
        if (GameManager.getInstance().dataHandler.GetLatestUserDetails().score.cards > 0)
        {
            GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
            GameObject inventoryGameObject = GameManager.getInstance().CreateSubView("Prefabs/Views/OpenTradePanel", 0, null, true);
            TradeCreateViewController tradeCreationController = inventoryGameObject.transform.GetComponentInChildren<TradeCreateViewController>();
            // Opens the trade panel as a direct trade aimed at the viewed player.
            tradeCreationController.Initialize(this.directTradeUserInfo, ETradeType.Direct);
            UIManager.Instance.UINatigationController.topPanel.searchInputField.gameObject.GetComponent<InputField>().enabled = true;
        }
        else
        {
            //Alert View
            UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("Information").ToUpper(), LocalizationManager.Instance.GetText("NocardstocreateTrade"), AlertType.Information, new List<string> { LocalizationManager.Instance.GetText("Ok").ToUpper() });
            //Alert View Ends
        }
    }

    /// <summary>
    /// Shows the cards tab. If the list is cached it only sets the flag and reloads; otherwise it
    /// shows the loading animator and fetches. In that case the flag changes only when the response
    /// arrives, so the table keeps showing the previous tab until then.
    /// </summary>
    public void OnHaveCardsAction()
    {
        if (this.allCards == null)
        {
            loadingAnimator.gameObject.SetActive(true);
            FilterBody filterModel = new FilterBody();
            filterModel.attributes.is_L_N = false;
            GameManager.getInstance().apiHandler.GetFriendAllCards(true, filterModel, this.user_id, "0", "300", (bool status, List<Card> allCards) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (this == null)
                    {
                        return;
                    }

                    // The status flag is not checked. A null list is stored as empty, so the tab
                    // shows the no-data object and counts as fetched from then on.
                    if (allCards == null)
                    {
                        allCards = new List<Card>();
                    }

                    this.allCards = allCards;
                    this.ishaveCardsEnabled = true;
                    this.tableView.Reload();
                    loadingAnimator.gameObject.SetActive(false);
                });
            });
        }
        else
        {
            this.ishaveCardsEnabled = true;
            this.tableView.Reload();
        }
    }

    /// <summary>
    /// Wishlist counterpart of OnHaveCardsAction, with the same caching and loading rules, but it
    /// sets the flag to false.
    /// </summary>
    public void OnWishlistCardsAction()
    {
        if (this.wishlistCards == null)
        {
            loadingAnimator.gameObject.SetActive(true);
            GameManager.getInstance().apiHandler.GetFriendAllWishlistCards(true, this.user_id, string.Empty, "300", (bool status, List<Card> wishlist) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (this == null)
                    {
                        return;
                    }

                    if (wishlist == null)
                    {
                        wishlist = new List<Card>();
                    }

                    this.wishlistCards = wishlist;
                    this.ishaveCardsEnabled = false;
                    this.tableView.Reload();
                    loadingAnimator.gameObject.SetActive(false);
                });
            });
        }
        else
        {
            this.ishaveCardsEnabled = false;
            this.tableView.Reload();
        }
    }

    /// <summary>
    /// Called by the table on each reload. It hides the no-data object, then SetNoDataView shows it
    /// again if needed, so it always matches the active tab. Returns the active list's count, or 0
    /// while that list is still null. For example, on the wishlist tab with an empty list, the
    /// no-data object shows and there are 0 rows.
    /// </summary>
    int CellCountForTableView(TableView sender)
    {
        noDataObject.SetActive(false);
        SetNoDataView();

        if (ishaveCardsEnabled)
        {
            if (this.allCards != null)
            {
                return this.allCards.Count;
            }

            return 0;
        }

        if (this.wishlistCards != null)
        {
            return this.wishlistCards.Count;
        }

        return 0;
    }

    /// <summary>
    /// The table asks only for indices below the count returned for the same flag, so indexing the
    /// active list stays in range while the flag and list stay unchanged between the two calls.
    /// </summary>
    void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        if (ishaveCardsEnabled)
        {
            cell.GetComponent<SmallCardCell>().Load(allCards[index], index, true, true, tableView, this);
        }
        else
        {
            cell.GetComponent<SmallCardCell>().Load(wishlistCards[index], index, true, true, tableView, this);
        }
    }

    /// <summary>
    /// Shows the no-data object only for a fetched, empty list on the active tab; a null list means
    /// the fetch is still running, so the object stays hidden while the loading animator plays.
    /// </summary>
    void SetNoDataView()
    {
        if (ishaveCardsEnabled)
        {
            if (allCards != null && allCards.Count == 0)
            {
                noDataObject.SetActive(true);
            }
        }
        else if (wishlistCards != null && wishlistCards.Count == 0)
        {
            noDataObject.SetActive(true);
        }
    }

}

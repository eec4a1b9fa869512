/*
 * Drives the card-hunting screen's UI. Setstate switches between the map, the AR view and the card
 * collection: it destroys the views spawned for the previous state, then reconfigures the top bar,
 * reward panel and plus button for the new one. A claim countdown is fetched from the server,
 * drawn by Update every frame, and swaps the timer for the claim button when it runs out;
 * OnCollectReward claims covers and restarts that countdown. The isStoreOpen flag is shared by the
 * store popup, venue panel and menu code, and ShowVenueView ignores taps while it is set. Update
 * also fades the map music by state and spins the skybox.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CardHunterUiManager : MonoBehaviour
{
    public Text CountDownTimerText;
    /// <summary>
    /// Views created for the current state. Setstate destroys and clears them on every switch, so
    /// anything added here lives only until the next state change.
    /// </summary>
    public List<GameObject> stateviews = new List<GameObject>();
	public int coversCount;
    public float timeLeft = 300f;
    public CardHunterState currentstate;
    public Transform canvas;
    public Transform cardHunterCanvas;
    public GameObject mapCanvas;
    public GameObject ArPrefab;
    public Transform arPanelParent;
    public GameObject TopPanel;

    public GameObject bgpanel;
    public TouchOrbit touchcontroller;
    public GameObject StoreButtons;

    [Space, Header("Menu Elements")]
    public RectTransform backGround;
    public RectTransform[] menuElements;
    public RectTransform plusButton;
    public RectTransform firstLine, secondLine, thirdLine;

    public Image insertCoverBG;
    public Image baseCoverBG;

    [Space, Header("Venue Elements")]
    public RectTransform centreView;
    public RectTransform topView;
    public RectTransform bottomView;
    public Text venueTitleText;
    public Text venueDetailsText;
    [Space]
    public GameObject rewardpanel;
    public GameObject claimObject;
    public GameObject timerObject;

    /// <summary>
    /// Map canvas instance, created on the first switch to Map and afterwards only toggled active
    /// rather than instantiated again.
    /// </summary>
    private GameObject mapObject;
    /// <summary>
    /// Read by SetMenuView: true makes the next call open the menu, false makes it close it, and
    /// each call flips the value.
    /// </summary>
    private bool canShowMenu = true;

    /// <summary>
    /// Local positions the first and third lines move to when the menu opens; the reset pair below
    /// puts them back when it closes.
    /// </summary>
    private Vector2 _firstLineclosePosition = new Vector2(-31.7f, 33.4f);
    private Vector2 _thirdLineclosePosition = new Vector2(-38.3f, -14.5f);

    private Vector2 _firstLineResetPosition = new Vector2(-40f, 40f);
    private Vector2 _thirdLineResetPosition = new Vector2(-40f, -13.7f);

    private float _rotationDuration = 0.5f;
    private float _positionduration = 0.2f;

    public Text baseCoversText;
    public Text insertCoversText;

    public Image landMarkIcon;
    public Sprite Defaultsprite;

    public GameObject venuePanelObject;

    // Map background Music
    public AudioSource source;
    public AudioClip mapBgClipLoop;
    /// <summary>
    /// Lets CloseToastMessage consider the "explore venues" hint only once per instance of this
    /// component.
    /// </summary>
    private bool showEmptyVenueMessage = true;

    public Material skybox;
    /// <summary>
    /// True while the store popup or venue panel is up; ShowVenueView returns early while it is
    /// set.
    /// </summary>
    public bool isStoreOpen;
    bool focus = false;
    public RectTransform toastMessageTrans;
    public RectTransform mask;
    /// <summary>
    /// Counts last read from the server by GetCovers; OnCollectReward updates the controller's
    /// counts, not these.
    /// </summary>
    public int baseCovers;
    public int insertCovers;
    public CoverType coverType;


    void Start()
    {
        // Starts the claim countdown request and the map music, and collapses the venue panel so
        // the screen opens without it.
        GetRemainingTimeForReward();
        ATSoundManager.Instance.PlayMusic(source, mapBgClipLoop);
        HideVenueView();
        GameManager.getInstance().sceneHandler.topPanel.titleText.gameObject.SetActive(true);
        Dictionary<string, System.Object> analyticsData = new Dictionary<string, System.Object>();
        AnalyticsManager.FirePage("cardHunter");
        AnalyticsManager.FireActivity("cardHunter");
        analyticsData.Add("ScreenName", "CardHunter");
        AnalyticsManager.FireAnalyticsEvent("ScreenEvent", analyticsData);
    }

    public void Setstate(CardHunterState state)
    {
        // Destroy takes effect at the end of the frame, so the list is cleared further down only
        // after every old view has been queued for removal.
        for (int i = 0; i < stateviews.Count; i++)
        {
            Destroy(stateviews[i]);
        }
        UIManager.Instance.CurrentView.SceneHandler.topPanel.titleText.color = Color.white;
        rewardpanel.SetActive(false);
        GameManager.getInstance().stopLoadingSpinner();

        currentstate = state;
        stateviews.Clear();

        // Defaults shared by every state: background panel on, orbit control off, map hidden, plus
        // button shown, title cleared. Each case below overrides only what it needs.
        bgpanel.SetActive(true);
        touchcontroller.enabled = false;

        if (mapObject != null)
        {
            mapObject.SetActive(false);
        }

        plusButton.gameObject.SetActive(true);
        GameManager.getInstance().sceneHandler.topPanel.titleText.text = string.Empty;

        switch (currentstate)
        {
            case CardHunterState.Map:
                {
                    rewardpanel.SetActive(true);
                    // The map is instantiated once and its "Player" child becomes the orbit camera
                    // target; later switches to Map just reactivate it.
                    if (mapObject == null)
                    {
                        GameObject obj = Instantiate(mapCanvas) as GameObject;
                        mapObject = obj;
                        touchcontroller.target = obj.transform.Find("Player");
                    }
                    if (mapObject != null)
                    {
                        mapObject.SetActive(true);
                    }
                        touchcontroller.enabled = true;
                        TopPanel.SetActive(true);
                        bgpanel.SetActive(false);
                        GameManager.getInstance().sceneHandler.topPanel.SetImage(ButtonSide.Left, TopBarImages.Home, 0);
                    GameManager.getInstance().sceneHandler.topPanel.titleText.text = LocalizationManager.Instance.GetText("Map").ToUpper();
                    rewardpanel.SetActive(true);
                }
                break;
            case CardHunterState.ArView:
                {
                    // The AR prefab goes into stateviews so that leaving AR destroys it.
                    GameObject arView = Instantiate(ArPrefab);
                    stateviews.Add(arView);
                    HideVenueView();
                    plusButton.gameObject.SetActive(false);
                    GameManager.getInstance().sceneHandler.topPanel.SetImage(ButtonSide.Left, TopBarImages.Back, 0);
                    // forceClose hides the toast at once, skipping the three-second minimum
                    // display time.
                    CloseToastMessage(true);
                }
                break;
            case CardHunterState.CardCollection:
                {
                    TopPanel.SetActive(true);
                    GameManager.getInstance().sceneHandler.topPanel.SetImage(ButtonSide.Left, TopBarImages.Back, 0);
                    plusButton.gameObject.SetActive(false);
                    rewardpanel.SetActive(false);
                    HidemenuView();
                    // Creates the collection panel and registers it in stateviews, so leaving this
                    // state destroys it too.
                    OnAllCardsAPICall();
                    CloseToastMessage(true);
                }
                break;
        }
    }

    /// <summary>
    /// Builds a confirmation alert for missing covers. OK opens the store for the given cover type
    /// through StoreActions, and Cancel does nothing. The description starts as the hard-cover text
    /// and is replaced by the sleeves text only for baseCove.
    /// </summary>
    public void CreateCoversPopupalert(UnityAction callback, CoverType c)
    {
        AlertModel alertModel = new AlertModel();
        alertModel.alertType = AlertType.Confirmation;
        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Cancel").ToUpper());
        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
        alertModel.buttonTapped = (bool isYesButtonPressed) =>
        {
            if (isYesButtonPressed)
            {
                StoreActions(c);
            }
             };
        alertModel.description = LocalizationManager.Instance.GetText("NoHardCoversAvailable");
        if (c == CoverType.baseCove)
            alertModel.description = LocalizationManager.Instance.GetText("NoSleevesAvailable");
        alertModel.title = LocalizationManager.Instance.GetText("Notenoughcovers");
        alertModel.path = "Prefabs/Alerts/AlertView";
        UIManager.Instance.alertViewController.CreateAlert(alertModel);
    }

    public void GetCovers(CoverType Type)
    {
        // Fetches fresh cover counts from the server before deciding. If the requested type has
        // more than zero covers, the screen enters the AR view; otherwise an alert offers the card
        // hunter packs popup with no cover type preselected. On a failed request nothing happens.
        // Example: Type baseCove with b_cvrs 0 and i_cvrs 5 still shows the alert.
        GameManager.getInstance().apiHandler.GetUserDetails(false, delegate (bool success, Combo responseData)
        {
            if (success)
            {
                baseCovers = responseData.b_cvrs;
                insertCovers = responseData.i_cvrs;

                // Every type other than baseCove, including none, is checked against insert
                // covers.
                if (Type == CoverType.baseCove)
                {
                    if (baseCovers > 0)
                    {
                        Setstate(CardHunterState.ArView);
                    }
                    else
                    {
                        AlertModel alertModel = new AlertModel();
                        alertModel.alertType = AlertType.Confirmation;
                        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Cancel").ToUpper());
                        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
                        alertModel.buttonTapped = (bool isYesButtonPressed) =>
                            {
                                if (isYesButtonPressed)
                                {
                                    GameManager.getInstance().ShowPopUp(string.Empty, false, EPackType.CardHunterPacks, null, null, CoverType.none);
                                }
                            };
                        alertModel.description = LocalizationManager.Instance.GetText("NoSleevesAvailable");
                        alertModel.title = LocalizationManager.Instance.GetText("Notenoughcovers");
                        alertModel.path = "Prefabs/Alerts/AlertView";
                        UIManager.Instance.alertViewController.CreateAlert(alertModel);
                    }
                }
                else
                {
                    if (insertCovers > 0)
                    {
                        Setstate(CardHunterState.ArView);
                    }
                    else
                    {
                        AlertModel alertModel2 = new AlertModel();
                        alertModel2.alertType = AlertType.Confirmation;
                        alertModel2.buttonTitles.Add(LocalizationManager.Instance.GetText("Cancel").ToUpper());
                        alertModel2.buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
                        alertModel2.buttonTapped = (bool isYesButtonPressed) =>
                            {
                                if (isYesButtonPressed)
                                {
                                    GameManager.getInstance().ShowPopUp(string.Empty, false, EPackType.CardHunterPacks, null, null, CoverType.none);
                                }
                            };
                        alertModel2.description = LocalizationManager.Instance.GetText("NoHardCoversAvailable");
                        alertModel2.title = LocalizationManager.Instance.GetText("Notenoughcovers");
                        alertModel2.path = "Prefabs/Alerts/AlertView";
                        UIManager.Instance.alertViewController.CreateAlert(alertModel2);
                    }
                }
            }
        });
    }

    public void OnCollectReward()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        GameManager.getInstance().startLoadingSpinner(TopPanel.transform);
        // The claim button is hidden as soon as the request is sent, because the statement after
        // this call runs before the response arrives. The result is handled through the
        // main-thread dispatcher since it touches Unity objects. On failure the claim button comes
        // back and the timer is hidden, so the player can retry.
        GameManager.getInstance().apiHandler.ClaimCovers(true, (IsSucessed, Response) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                GameManager.getInstance().stopLoadingSpinner();

                if (IsSucessed)
                {
                    Transform parentObject = UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform;

                    // The popup is parented to the top canvas with worldPositionStays false, so it
                    // keeps its prefab layout inside that canvas.
                    var panel = (GameObject)Instantiate(Resources.Load("Prefabs/CardHunter/ClaimCoversPopUp"), parentObject, false);
                    panel.GetComponent<DailyBonusData>().SetCoversInfo(Response.b_cvrs, Response.i_cvrs);
                    // Adds the claimed amounts to the local counts and shows them, then restarts the
                    // countdown for the next claim.
                    CardHunterController.Instance.baseCovers += Response.b_cvrs;
                    CardHunterController.Instance.insertCovers += Response.i_cvrs;
                    CardHunterController.Instance.ShowCovers();
                    CardHunterController.Instance.canBlockTouches = true;
                    // Asks the server for the next claim time so the countdown restarts after a
                    // successful claim.
                    GetRemainingTimeForReward();

                    Dictionary<string, System.Object> analyticsData = new Dictionary<string, object>();
                    AnalyticsManager.FireAnalyticsEvent("ClaimSleeves", analyticsData);
                }
                else
                {
                    timerObject.SetActive(false);
                    claimObject.SetActive(true);
                }

            });
        }); claimObject.SetActive(false);
    }

    private void GetRemainingTimeForReward()
    {
        // Reads the cover store data only for ExpAt, which is treated as milliseconds until the
        // next claim. Example: ExpAt 90000 becomes a 90-second countdown, while 0 or less shows
        // the claim button at once. A failed request leaves the current timer untouched.
        GameManager.getInstance().apiHandler.GetStoreForCovers(true, "0", string.Empty, "100", "false", delegate (bool isSuccess, int TimeStamp, int ExpAt, List<PackDetail> coversData)
        {
            if (isSuccess)
            {
                System.TimeSpan timeSpan = System.TimeSpan.FromMilliseconds(ExpAt);
                CardCaptureTimer((int)timeSpan.TotalSeconds);
            }
        });

    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // On resume the countdown is synced again from the server, because the local timer may be
        // stale after time in the background.
        if (pauseStatus == false)
        {
            GetRemainingTimeForReward();
        }
    }

    private void OnApplicationFocus(bool _focus)
    {
        focus = _focus;
    }

    Timer cardCaptureCountDownTimer;
    void Update()
    {
        if (cardCaptureCountDownTimer != null)
        {
            // The timer label is rewritten every frame from the running countdown; it keeps its
            // last text once the timer is replaced or removed.
            CountDownTimerText.text = cardCaptureCountDownTimer.GetFormatedText();
        }

        // Volume changes by one unit per second of frame time, so the music fades in on the map
        // and out in every other state over about one second.
        if (source != null)
        {
            if (currentstate == CardHunterState.Map)
            {
                source.volume += Time.deltaTime;
            }
            else
            {
                source.volume -= Time.deltaTime;
            }
        }

        // The skybox turns at one degree per second and wraps back to 0 at 360. The value is
        // written to the shared material's _Rotation property.
        skyboxrotation += Time.deltaTime;
        skybox.SetFloat("_Rotation", skyboxrotation);
        if (skyboxrotation >= 360)
        {
            skyboxrotation = 0;
        }

        // Any click or tap tries to close the toast; CloseToastMessage closes it only if it has
        // been shown for more than three seconds.
        if (Input.GetMouseButtonDown(0))
        {
            CloseToastMessage();
        }
    }

    public float skyboxrotation;
    private void CardCaptureTimer(int time)
    {
        // Replaces any running countdown. A positive time starts a new one that calls
        // CardTimerCompleted when it ends and shows the timer; zero or less goes straight to the
        // claim button.
        if (cardCaptureCountDownTimer != null)
        {
            cardCaptureCountDownTimer.DestroyTime();
        }
        if (time > 0)
        {
            cardCaptureCountDownTimer = Timer.Createtimer(time, CardTimerCompleted, "CardhunterRewardTime", false);
            timerObject.SetActive(true);
            claimObject.SetActive(false);
        }
        else
        {
            timerObject.SetActive(false);
            claimObject.SetActive(true);
        }
    }

    private void CardTimerCompleted()
    {
        timerObject.SetActive(false);
        claimObject.SetActive(true);
    }

    private void OnAllCardsAPICall()
    {
        // The panel is created and registered at once, then filled when the card list arrives. The
        // filter limits results to the card_hunter source type.
        string collectionName = "allCards";
        Transform parentObject = UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform;
        var cardsViewPanel = (GameObject)Instantiate(Resources.Load("Prefabs/Album/CardsViewPanel"), parentObject, false);
        stateviews.Add(cardsViewPanel);
        FilterBody filter = new FilterBody();
        filter.attributes.is_L_N = false;
        filter.attributes.src_typ = "card_hunter";

        GameManager.getInstance().startLoadingSpinner(parentObject);
        GameManager.getInstance().apiHandler.GetAllUserCards(filter, true, "0", "150", (isSuccess, userCardsList) =>
         {
             UnityMainThreadDispatcher.Instance().Enqueue(() =>
               {
                   // The reply can arrive after a state switch has destroyed the panel, or after
                   // this object is gone. Unity's null check on destroyed objects keeps SetData
                   // from running in those cases. A null list becomes an empty one, and the
                   // spinner stops whether or not the call succeeded.
                   if (isSuccess && this != null && cardsViewPanel != null)
                   {
                       if (userCardsList == null)
                       {
                           userCardsList = new List<Card>();
                       }
                       cardsViewPanel.GetComponent<CardViewPanel>().SetData(null, userCardsList, true, GameManager.getInstance().sceneHandler, string.Empty, string.Empty, string.Empty, collectionName);
                   }
                   GameManager.getInstance().stopLoadingSpinner();
               });
         });
    }

    public void BackEvent()
    {
        // On the map, back runs the top panel's home animation; in any other state it returns to
        // the map.
        if (currentstate == CardHunterState.Map)
        {
            GameManager.getInstance().sceneHandler.topPanel.HomeButtonAnimation();
        }
        else
        {
            Setstate(CardHunterState.Map);
        }
    }

    public void StoreActions(CoverType _covertype = CoverType.none)
    {
        rewardpanel.SetActive(false);
        // Opens the packs popup for the given cover type and passes StoreClosed along as a
        // callback. It also hides the menu and reward panel and marks the store as open.
        GameManager.getInstance().ShowPopUp(string.Empty, false, EPackType.CardHunterPacks, null, StoreClosed, _covertype);
        this.HidemenuView();
        isStoreOpen = true;
    }
    public void HardCoverButtonAction()
    {
        StoreActions(CoverType.insertCover);
    }
    public void SleevesCoverButtonAction()
    {
        StoreActions(CoverType.baseCove);
    }

    private void StoreClosed()
    {
        // Refreshes the controller's cover counts. The plus button comes back unless the AR view
        // is active, and the reward panel comes back only on the map.
        CardHunterController.Instance.UpdateCovers();
        if (currentstate != CardHunterState.ArView)
            plusButton.gameObject.SetActive(true);

        // isStoreOpen is cleared now and again one second later by StoreClose, so something that
        // set it true in between is reset as well.
        Invoke(nameof(StoreClose), 1f);
        if (currentstate == CardHunterState.Map)
        {
            rewardpanel.SetActive(true);
        }

        isStoreOpen = false;
        // The AR controller exists only while an AR view is alive; when it does, its buttons and
        // cover counts are refreshed.
        if (ARViewController.Instance != null)
        {
            ARViewController.Instance.UpdateButtonStatus();
            ARViewController.Instance.UpdateCoversCountText();
        }
    }
    void StoreClose()
    {
        isStoreOpen = false;
    }

    public void CardCollection()
    {
        // Blocks the switch while a map exists that hasn't finished loading; with no map at all,
        // the switch goes ahead.
        if (CardHunterController.Instance.map != null && CardHunterController.Instance.map.maploaded == false)
        {
            return;
        }
        Setstate(CardHunterState.CardCollection);
    }


    public void SetMenuView()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        // Opening rotates the first and third lines to -30 and 38 degrees, moves them to the close
        // positions and hides the second line. Closing reverses all of this and scales the
        // elements and background back to zero together.
        if (canShowMenu)
        {
            rewardpanel.SetActive(false);
            firstLine.DOLocalRotate(new Vector3(0, 0, -30), _rotationDuration, RotateMode.Fast);
            thirdLine.DOLocalRotate(new Vector3(0, 0, 38), _rotationDuration, RotateMode.Fast);

            firstLine.DOLocalMove(_firstLineclosePosition, _positionduration);
            thirdLine.DOLocalMove(_thirdLineclosePosition, _positionduration);

            secondLine.gameObject.SetActive(false);
            canShowMenu = false;
            // The menu elements start growing only after the background has finished scaling to
            // full size.
            backGround.DOScale(1f, .4f).OnComplete(() =>
            {
                int count = menuElements.Length;
                for (int i = 0; i < count; i++)
                {
                    menuElements[i].DOScale(1f, .4f);
                }
            });
        }
        else
        {
            rewardpanel.SetActive(true);
            firstLine.DOLocalRotate(Vector3.zero, _rotationDuration, RotateMode.Fast);
            thirdLine.DOLocalRotate(Vector3.zero, _rotationDuration, RotateMode.Fast);

            firstLine.DOLocalMove(_firstLineResetPosition, _positionduration);
            thirdLine.DOLocalMove(_thirdLineResetPosition, _positionduration);

            secondLine.gameObject.SetActive(true);
            int count = menuElements.Length;
            canShowMenu = true;
            for (int i = 0; i < count; i++)
            {
                menuElements[i].DOScale(0f, .4f);
            }
            backGround.DOScale(0f, .4f);
        }
    }

    /// <summary>
    /// Shows the info toast at most once in 3 days, and stamps the time it was shown under "infotoast".
    /// </summary>
    public void MoveToastMessage()
    {
        string key = "infotoast";
        bool showmessage = true;
        // Stops the toast unless the stored time is at least three whole days away. Days
        // truncates, so a stamp 71 hours old gives 2 and the toast is skipped. Abs also accepts a
        // stamp three or more days in the future.
        if (PlayerPrefs.HasKey("infotoast"))
        {
            showmessage = false;
            System.DateTime dt = System.DateTime.Parse(PlayerPrefs.GetString("infotoast"));
            if (Mathf.Abs((dt - System.DateTime.Now).Days) >= 3)
            {
                showmessage = true;
            }
            else
            {
                showmessage = false;
            }
        }
        if (!showmessage)
        {
            return;
        }
        // The stamp is written before showing, so the three-day wait is measured from this
        // display.
        PlayerPrefs.SetString(key, System.DateTime.Now.ToString());
        ShowToastMessage(LocalizationManager.Instance.GetText("ToastMessage"));
    }

    System.DateTime msgTime;
    void ShowToastMessage(string text = "")
    {
        // Slides the toast to local Y 450. Non-empty text replaces the body, hides Text_2 and
        // resizes the panel on the next frame; empty text keeps the current content.
        toastMessageTrans.DOLocalMoveY(450, .3f);
        if (text != string.Empty)
        {
            toastMessageTrans.Find("Text").GetComponent<Text>().text = text;
            StartCoroutine(SetToastSize());
            toastMessageTrans.Find("Text_2").gameObject.SetActive(false);
        }
        // Records when the toast was shown, for the three-second rule in CloseToastMessage.
        msgTime = System.DateTime.Now;
    }

    private IEnumerator SetToastSize()
    {
        // Waits one frame so the Text's preferredHeight reflects the text that was just set.
        yield return null;
        var height = toastMessageTrans.Find("Text").GetComponent<Text>().preferredHeight;
        // Example: a preferred height of 200 becomes 370, and one of 2000 becomes 1500.
        height = Mathf.Clamp(height, 370, 1500);
        toastMessageTrans.sizeDelta = new Vector2(toastMessageTrans.sizeDelta.x, height);
    }


    public void CloseToastMessage(bool forceClose = false)
    {
        // If no toast has been shown yet, msgTime is still DateTime's default value, so the gap is
        // huge and the first non-forced close passes the three-second check.
        System.TimeSpan timeSpan = msgTime - System.DateTime.Now;
        if (forceClose)
        {
            toastMessageTrans.DOLocalMoveY(1550, .3f);
        }
        else if (System.Math.Abs(timeSpan.TotalSeconds) > 3)
        {
            toastMessageTrans.DOLocalMoveY(1550, .3f);
            // The flag is cleared on the first close that passes the timing check, even when no
            // map exists or venues are present, so the hint is weighed only once. The delayed
            // callback shows it only if the map state is still active.
            if (showEmptyVenueMessage)
            {
                showEmptyVenueMessage = false;
                if (CardHunterController.Instance.map != null && CardHunterController.Instance.map.venuePoints.Count <= 0)
                {
                    StartCoroutine(HelperMethods.CallAfter(15, () =>
                    {
                        if (currentstate == CardHunterState.Map)
                        {
                            ShowToastMessage(LocalizationManager.Instance.GetText("ExploreVenues"));
                        }
                    }));
                }
            }
        }
    }

    public void ShowVenueView(string url, string titleText, string detailsText)
    {
        if (isStoreOpen)
        {
            return;
        }
        // Compares the distance in metres from the current position to the selected point with the
        // point's radius, raised to at least 100. Example: a radius of 40 becomes 100, so a
        // distance of 80 goes to AR through MoveTOAr. A distance of 150 opens the venue panel
        // instead.
        float distance = Utils.getDistanceFromLatLonInMetres(
            CardHunterController.Instance.map.currentlat,
            CardHunterController.Instance.map.currentlan,
            CardHunterController.Instance.currentSelctedPoint.geometry.location().x,
            CardHunterController.Instance.currentSelctedPoint.geometry.location().y);

        float landMarkRadius = CardHunterController.Instance.currentSelctedPoint.radius;
        landMarkRadius = Mathf.Max(100, landMarkRadius);

        if (distance <= landMarkRadius)
        {
            MoveTOAr();
        }
        else
        {
            landMarkIcon.sprite = Defaultsprite;
            rewardpanel.SetActive(false);
            string fileName = System.IO.Path.GetFileName(url);
            // The icon shows the default sprite until the download delivers a sprite, which is
            // applied only if this object still exists.
            GameManager.getInstance().DownloadFile(url, Application.temporaryCachePath + "/Cards", fileName, QueuePriority.Medium, null, (Sprite sprite) =>
            {
                if (sprite != null && this != null)
                {
                    landMarkIcon.sprite = sprite;
                }
            });

            HidemenuView();

            venueTitleText.text = titleText;
            venueDetailsText.text = detailsText;
            venuePanelObject.SetActive(true);
            plusButton.gameObject.SetActive(false);
            // Once the centre view has scaled in, the top and bottom views slide into place and
            // the controller's venueLoading flag is cleared.
            centreView.DOScale(1f, .2f).OnComplete(() =>
            {
                CantreAnimation();
                CardHunterController.Instance.venueLoading = false;
            });
        }
    }

    void CantreAnimation()
    {
        topView.DOLocalMoveY(455, .4f);
        bottomView.DOLocalMoveY(-555, .4f);
        // Marks the panel as open so further venue taps are ignored until HideVenueView finishes.
        isStoreOpen = true;
    }

    public void HideVenueView()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        // Slides the parts off screen. isStoreOpen is cleared only when the 0.2-second centre
        // scale-out completes, so a tap during the animation is still ignored.
        topView.DOLocalMoveY(1458, .2f);
        bottomView.DOLocalMoveY(-1458, .2f);
        centreView.DOScale(0, .2f).OnComplete(() =>
        {
            isStoreOpen = false;
        });
        plusButton.gameObject.SetActive(true);
        if (currentstate == CardHunterState.Map)
            rewardpanel.SetActive(true);
    }

    public void HidemenuView()
    {
        // Forces SetMenuView into its closing branch, which sets canShowMenu back to true, so the
        // next menu tap opens it. The reward panel that branch turned on is then hidden again.
        canShowMenu = false;
        SetMenuView();
        rewardpanel.SetActive(false);
    }
    public void ShowmenuView()
    {
        // Forces the opening branch, which leaves canShowMenu false.
        canShowMenu = true;
        SetMenuView();
    }

    public void MoveTOAr()
    {
        // Does nothing unless the controller allows AR. Otherwise it locks the selected point's
        // card on the map and closes the venue panel.
        if (!CardHunterController.Instance.CanProcedToAR())
        {
            return;
        }
        {
            CardHunterController.Instance.map.LockCard(CardHunterController.Instance.currentSelctedPoint.id);
            HideVenueView();
        }
    }

    public void CreateCamerapermissionAlert()
    {
        // Stops any loading spinner before showing an information alert with a single OK button
        // whose tap does nothing.
        GameManager.getInstance().stopLoadingSpinner();
        AlertModel alertModel = new AlertModel();
        alertModel.description = LocalizationManager.Instance.GetText("EnableCameraPermissions");
        alertModel.alertType = AlertType.Information;
        alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
        alertModel.title = LocalizationManager.Instance.GetText("PermissionRequired");
        alertModel.path = "Prefabs/Alerts/StoreAlertView";
        alertModel.buttonTapped = (bool obj) =>
        {

        };
        UIManager.Instance.alertViewController.CreateAlert(alertModel);
    }
}

/*
 * Runs the AR card-capture screen. On Start it reads the selected card and cover type from
 * CardHunterController, fills the card image and attribute panel, starts a countdown Timer and
 * colours the UI for base or insert covers. Each frame, Update copies the timer into the top-panel
 * title and turns a circle to the capture colour when the card's y rotation is near zero.
 * FailedToCaptureCard and CaptureComplete handle the two capture outcomes: they fire animator
 * triggers, tween panels and change cover counts. ShowCardDetails then chains tweens and delayed
 * callbacks that end in BackEvent. Most methods read shared state from
 * CardHunterController.Instance; Instance is set in Start and cleared in OnDestroy, so it is null
 * before Start runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SendBird;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Serializable so that each card style's four sprites can be set in the Inspector;
/// baseCardContainer and insertCardContainer each hold one set, and this class reads only
/// GlowEffect from them.
/// </summary>
[Serializable]
public class CardImageContainer
{
    public Sprite Rect;
    public Sprite Base;
    public Sprite GlowEffect;
    public Sprite RectCanCapture;
}

public class ARViewController : MonoBehaviour
{
    /// <summary>
    /// Static handle that this class's own callbacks use to reach the live controller; it is set in
    /// Start and reset to null in OnDestroy.
    /// </summary>
    public static ARViewController Instance = null;
    public Text CountDownTimerText;
    public Text baseCoversCount;
    public Text insertCoversCount;
    public int coversCount = 0;
    public Animator CardHunterRectangle;
    public Animator CardAnimations;
    public Animator ShowCaptureCardsButton;
    public Animator CoverAnimations;
    public Animator captureButtonAnim;
    public Animator cardanim;
    public RuntimeAnimatorController baseCoverAnimation;
    public RuntimeAnimatorController InsertCoverAnimation;
    public Button BaseCard;
    public Button SpecialCard;

    public GameObject SlideButton;

    public GameObject captureCardButton;
    public GameObject arBuyNow;
    [Space(10)]
    [Header("Audio Clips")]
    public AudioClip cardCollect;
    public AudioClip cardFall;
    public AudioClip cardLevitate;
    public AudioClip cardToSlot;
    public AudioClip cardCaptureError;
    public AudioClip insertCardClip;
    public AudioClip timerClick;
    [Space(10)]
    public AudioSource AudioSource;

    public CardImageContainer baseCardContainer;
    public CardImageContainer insertCardContainer;

    public Image rectImage;

    public Text CaptureButtonText;
    public ScrollRect storePanelRect;
    public Image CardImage;
    public Image glowEffect;
    public Image baseCoverCountImage;
    public Image insertCoverCountImage;
    public Image rectCanCapture;
    public Image coverTintImage;
    public Color baseCoverColor;
    public Color insertCovercolor;
    public Color failedToCapture;
    public Button[] actionsbuttons;
    public Text info;
    public GameObject infoBG;
    public GyroRotate gyroRotate;
    public Button capture;
    public Canvas maincanvas;
    GameObject uicanvas;
    /// <summary>
    /// Shared duration in seconds for the attribute panel and team logo tweens in ShowCardDetails,
    /// and for each row slide in AttributesMove.
    /// </summary>
    private float tweenDuration = 0.2f;
    public Sprite[] coversSprite;
    public Image coversImages;
    public GameObject attirbutesInfo;
    public RectTransform attributesPanel;
    public RectTransform[] coversCountText;
    public RectTransform congratulation;
    public float speed = 0.1f;
    public Image circle;
    /// <summary>
    /// Threshold for capturetime in Update. With the default 0.5, the circle shows captureColor
    /// while the card's y rotation is within 15 degrees of zero, since 0.5 × 30 = 15.
    /// </summary>
    public float greenTime = 0.5f;
    public Color noncaptureColor;
    public Color captureColor;
    /// <summary>
    /// Update overwrites this every frame, so the Inspector value only matters before the first
    /// Update.
    /// </summary>
    public float capturetime = 0.5f;
    public Image buttonCover;
    public Sprite baseCover;
    public Sprite insertCover;
    public CaptureController captureController;
    public float colorLearpSpeed = 1f;
    /// <summary>
    /// Seconds handed to Timer.Createtimer; Start replaces it with 60 when running in the editor.
    /// </summary>
    public float countDownTime = 120f;
    public AudioSource timeClickAudioSource;
    public MoveGameObjectInArc arc;
    /// <summary>
    /// Created once by CardCaptureTimer; while it is non-null, Update shows its formatted text in
    /// the top-panel title.
    /// </summary>
    public Timer cardCaptureCountDownTimer;
    public Text notEnoughCoversText;

    /// <summary>
    /// Picks the card animator controller and cover tint for the current cover type; any type other
    /// than insertCover, including none, gets the base set.
    /// </summary>
    void UpdateANimatiopn()
    {
        if (CardHunterController.Instance.coverType == CoverType.insertCover)
        {
            CardAnimations.runtimeAnimatorController = InsertCoverAnimation;
            coverTintImage.color = insertCovercolor;
        }
        else
        {
            CardAnimations.runtimeAnimatorController = baseCoverAnimation;
            coverTintImage.color = baseCoverColor;
        }
    }
    /// <summary>
    /// Fills the two stacked count labels. Index 0 shows the active type's current count and index
    /// 1 shows one less, ready to slide into view in DecreaseCoverCount; for example, insertCovers
    /// 3 gives "3" and "2".
    /// </summary>
    public void UpdateCoversCountText()
    {
        if (CardHunterController.Instance.coverType == CoverType.insertCover)
        {
            coversCountText[0].GetComponent<Text>().text = CardHunterController.Instance.insertCovers.ToString();
            coversCountText[1].GetComponent<Text>().text = (CardHunterController.Instance.insertCovers - 1).ToString();
        }
        else
        {
            coversCountText[0].GetComponent<Text>().text = CardHunterController.Instance.baseCovers.ToString();
            coversCountText[1].GetComponent<Text>().text = (CardHunterController.Instance.baseCovers - 1).ToString();
        }
    }
    private void Start()
    {

        // Instance is assigned before anything else, so callbacks started from here can reach this
        // object through it.
        Instance = this;

        DOTween.Init();
        BaseCard.interactable = false;
        SpecialCard.interactable = false;
        // Uses the counts CardHunterController already holds. UpdateCoverCount later stores fresh
        // server values but does not redraw these labels.
        UpdateCoversText(CardHunterController.Instance.baseCovers, CardHunterController.Instance.insertCovers);
        ShowCardImage();
        SetCardAttributes();
        if (Application.isEditor)
        {
            // Editor runs use a 60 second countdown instead of the configured value.
            countDownTime = 60;
        }
        CardCaptureTimer();
        SetCardTypeOf();
        UpdateANimatiopn();
        // The server response comes back through a callback, so UpdateCoversCountText on the next
        // line may still use the earlier counts.
        UpdateCoverCount();
        UpdateCoversCountText();

        UIManager.Instance.CurrentView.SceneHandler.topPanel.titleText.gameObject.SetActive(true);
        // The title starts in the insert cover colour whatever the cover type; Update turns it red
        // once 30 seconds or less remain.
        UIManager.Instance.CurrentView.SceneHandler.topPanel.titleText.color = insertCovercolor;
        // The ticking clip is requested as a looping sound and its source is then disabled. Update
        // enables it at 30 seconds left, and CardTimerCompleted mutes it.
        timeClickAudioSource = ATSoundManager.Instance.PlaySound(timeClickAudioSource, timerClick, true);
        timeClickAudioSource.enabled = false;

        // Eight yoyo loops of 0.5 s pulse the capture button for about 4 seconds; after that its
        // Animator is enabled and takes over.
        captureCardButton.GetComponent<RectTransform>().DOScale(0.8f, 0.5f).SetLoops(8, LoopType.Yoyo).OnComplete(() =>
        {
            captureCardButton.GetComponent<Animator>().enabled = true;
        });
    }

    /// <summary>
    /// Each attribute is written as text. Five of them also drive a bar fill of value / 1000, so a
    /// skill of 750 fills three quarters of the bar; PowerRank and Multiplier get text only.
    /// Children are located by path, so a renamed object makes Find return null and the following
    /// GetComponent call throws.
    /// </summary>
    void SetCardAttributes()
    {
        Card card = CardHunterController.Instance.currentSelected.data;

        attirbutesInfo.transform.Find("Skill/SkillText").GetComponent<Text>().text = card.skl.ToString();
        attirbutesInfo.transform.Find("Shooting/HandsText").GetComponent<Text>().text = card.hnds.ToString();
        attirbutesInfo.transform.Find("Defense/PowerText").GetComponent<Text>().text = card.pow.ToString();
        attirbutesInfo.transform.Find("Strength/StrengthText").GetComponent<Text>().text = card.strn.ToString();
        attirbutesInfo.transform.Find("Speed/SpeedText").GetComponent<Text>().text = card.speed.ToString();
        attirbutesInfo.transform.Find("PowerRank/PowerRankText").GetComponent<Text>().text = card.powRank.ToString();
        attirbutesInfo.transform.Find("Multiplier/MultiplierText").GetComponent<Text>().text = card.mulplr.ToString();

        attirbutesInfo.transform.Find("Skill/SkillImage1").GetComponent<Image>().fillAmount = card.skl / 1000f;
        attirbutesInfo.transform.Find("Shooting/HandsImage1").GetComponent<Image>().fillAmount = card.hnds / 1000f;
        attirbutesInfo.transform.Find("Defense/PowerImage1").GetComponent<Image>().fillAmount = card.pow / 1000f;
        attirbutesInfo.transform.Find("Strength/StrengthImage1").GetComponent<Image>().fillAmount = card.strn / 1000f;
        attirbutesInfo.transform.Find("Speed/SpeedImage1").GetComponent<Image>().fillAmount = card.speed / 1000f;


        attirbutesInfo.transform.parent.Find("PlayerNameText").GetComponent<Text>().text = card.nm.ToUpper();
        // The group name is written only when present, so an empty name leaves the label's earlier
        // text in place.
        if (!string.IsNullOrEmpty(card.grpNm))
        {
            attirbutesInfo.transform.parent.Find("GroupNameText").GetComponent<Text>().text = card.grpNm.ToUpper();
        }

        // The logo arrives through a callback; a null sprite keeps the existing logo.
        GameManager.getInstance().GetTeamLogo(card.tmId.ToString(), (Sprite sprite) =>
          {
              if (sprite != null)
              {
                  attirbutesInfo.transform.parent.Find("TeamLogo/logo").GetComponent<Image>().sprite = sprite;
              }
          });
    }
    void ShowCardImage()
    {
        CardImage.sprite = CardHunterController.Instance.currentselectedCard;
    }
    public void ShowCapturedCardsPanel()
    {
        CardHunterController.Instance.uimanger.Setstate(CardHunterState.CardCollection);
    }
    /// <summary>
    /// Yields on the Resources request until it finishes, then passes the asset cast to GameObject.
    /// The cast gives null when the asset is missing or is not a GameObject.
    /// </summary>
    IEnumerator LoadAsyncPrefab(string fullPath, Action<GameObject> callback)
    {
        ResourceRequest request = Resources.LoadAsync(fullPath);
        yield return request;
        callback(request.asset as GameObject);
    }
    public void UpdateCoverCount()
    {
        GetCoversCount();
    }
    public void GetCoversCount()
    {
        GameManager.getInstance().apiHandler.GetUserDetails(true, (success, responseData) =>
        {
            // Unity's overloaded equality reports a destroyed component as null, so the this !=
            // null check skips storing counts if the controller is gone before the response
            // arrives.
            if (success && this != null)
            {
                CardHunterController.Instance.baseCovers = responseData.b_cvrs;
                CardHunterController.Instance.insertCovers = responseData.i_cvrs;
            }
        });
    }
    /// <summary>
    /// Shows only the icon and label for the active cover type, but writes both texts whatever the
    /// type.
    /// </summary>
    public void UpdateCoversText(int basecovers, int insertCovers)
    {
        if (CardHunterController.Instance.coverType == CoverType.baseCove)
        {
            baseCoverCountImage.gameObject.SetActive(true);
            baseCoversCount.gameObject.SetActive(true);
            insertCoverCountImage.gameObject.SetActive(false);
            insertCoversCount.gameObject.SetActive(false);
        }
        else
        {
            baseCoverCountImage.gameObject.SetActive(false);
            baseCoversCount.gameObject.SetActive(false);
            insertCoverCountImage.gameObject.SetActive(true);
            insertCoversCount.gameObject.SetActive(true);
        }
        baseCoversCount.text = basecovers.ToString();
        insertCoversCount.text = insertCovers.ToString();
    }

    void Update()
    {
        if (cardCaptureCountDownTimer != null)
        {
            // CountDownTimerText is cleared every frame because the countdown is shown in the
            // top-panel title instead.
            CountDownTimerText.text = string.Empty;
            UIManager.Instance.CurrentView.SceneHandler.topPanel.titleText.text = cardCaptureCountDownTimer.GetFormatedText();
            // From 30 seconds left, the tick audio is enabled and the title turns red; this is
            // reapplied every frame, not just once.
            if (cardCaptureCountDownTimer.currenttime <= 30)
            {
                timeClickAudioSource.enabled = true;
                UIManager.Instance.CurrentView.SceneHandler.topPanel.titleText.color = Color.red;
            }

        }
        else
        {
            UIManager.Instance.CurrentView.SceneHandler.topPanel.titleText.text = string.Empty;
        }

        // DeltaAngle gives the shortest signed difference from the card's local y angle to zero,
        // and dividing by 30 scales it. For example, 350 degrees is 10 degrees away, giving 0.33,
        // which is below the default greenTime of 0.5, so the circle shows captureColor; 20
        // degrees gives 0.67 and noncaptureColor.
        capturetime = (Mathf.Abs(Mathf.DeltaAngle(captureController.rotateCard.transform.localEulerAngles.y, 0) / 30));
        if (capturetime < greenTime)
        {
            circle.color = captureColor;
        }
        else
        {
            circle.color = noncaptureColor;
        }
    }
    public void ShowCover()
    {
        CardHunterRectangle.SetTrigger("SetCover");
        if (CardAnimations)
        {
            CardAnimations.SetTrigger("Idle");
        }
    }
    /// <summary>
    /// Spends a cover through ReduceCover and switches the colours to failedToCapture at once
    /// through SetImageColors(true). SetCardTypeOf, queued through HelperMethods.CallAfter with 1
    /// second, then puts the tint and rect back to the cover-type colours.
    /// </summary>
    public void FailedToCaptureCard(CoverType Type)
    {
        CardHunterController.Instance.ReduceCover(Type);
        CardHunterRectangle.SetTrigger("FailedToCaptureCard");
        rectImage.color = failedToCapture;
        StartCoroutine(HelperMethods.CallAfter(1f, () =>
        {
            SetCardTypeOf();
        }));
        SetImageColors(true);
        DecreaseCoverCount();

        ARViewController.Instance.captureButtonAnim.SetTrigger("fail");
        ARViewController.Instance.cardanim.SetTrigger("fail");
    }
    /// <summary>
    /// Both labels slide over 0.5 s: label 0 moves down to y −125 while label 1 moves into view at
    /// y 0. On completion, SwapAndUpdateCoverstext parks the old label back on top.
    /// </summary>
    public void DecreaseCoverCount()
    {
        coversCountText[0].DOAnchorPosY(-125, 0.5f, false).OnComplete(() =>
        {
            SwapAndUpdateCoverstext(CardHunterController.Instance.coverType);
        });
        coversCountText[1].DOAnchorPosY(0, 0.5f, false);
    }
    /// <summary>
    /// Moves the label that just slid out to y 121, above the visible spot, and writes the held
    /// count minus one into it; a held count of 4 gives "3". The two array slots are then swapped,
    /// so the visible label is index 0 again for the next decrease.
    /// </summary>
    void SwapAndUpdateCoverstext(CoverType type)
    {
        float x;

        x = coversCountText[0].anchoredPosition.x;
        coversCountText[0].anchoredPosition = new Vector2(x, 121);

        if (type == CoverType.insertCover)
        {
            coversCountText[0].GetComponent<Text>().text = (CardHunterController.Instance.insertCovers - 1).ToString();
        }
        else
        {
            coversCountText[0].GetComponent<Text>().text = (CardHunterController.Instance.baseCovers - 1).ToString();
        }

        RectTransform textsupper = coversCountText[0];
        coversCountText[0] = coversCountText[1];
        coversCountText[1] = textsupper;
    }
    public void OnCardsCollected()
    {
        CardHunterController.Instance.uimanger.CardCollection();
    }
    /// <summary>
    /// Centres the card through gyroRotate, lowers the capture button to y −133 and slides the
    /// congratulation panel to y −180. It also fires the capture animations and sends a CardHunt
    /// analytics event with the card id.
    /// </summary>
    public void CaptureComplete()
    {
        gyroRotate.MovetoCenter = true;
        Instance.captureCardButton.GetComponent<RectTransform>().DOAnchorPosY(-133, 1f, true);

        // to increase issued card count after capture sucessull
        API.CardHunterPoints point = CardHunterController.Instance.currentSelctedPoint;
        // The issued count on point is compared with limit_per_user below.
        point.issued_cards_count++;

        if (CardAnimations)
        {
            CardAnimations.SetTrigger("CardCaptured");
        }
        if (CardHunterRectangle)
        {
            CardHunterRectangle.SetTrigger("PlayCapturedCardAnimation");
        }

        if (timeClickAudioSource != null)
        {
            // Destroys only the AudioSource component, which stops the ticking for the rest of the
            // capture.
            Destroy(timeClickAudioSource);
        }

        // With limit_per_user 1, the first capture brings the issued count to 1, so the point's
        // obj is deactivated.
        if (point.limit_per_user <= point.issued_cards_count)
            point.obj.SetActive(false);
        congratulation.DOAnchorPosY(-180, 1f, true);

        Dictionary<string, System.Object> dic = new Dictionary<string, System.Object>();
        dic.Add("CardId", CardHunterController.Instance.currentSelected.data.id);
        AnalyticsManager.FireAnalyticsEvent("CardHunt", dic);
    }
    /// <summary>
    /// Hides the capture button's mask, image and children, moves it up to y 66 and shows its Store
    /// child. Then it chains tweens: the attribute panel, the team logo, and the rows one by one.
    /// Four seconds later it triggers MoveDown and hides the panel, and 1.2 s after that it returns
    /// to the map through BackEvent.
    /// </summary>
    public void ShowCardDetails()
    {
        captureCardButton.GetComponent<Mask>().enabled = false;
        captureCardButton.GetComponent<Image>().enabled = false;
        foreach (Transform child in captureCardButton.transform)
        {
            child.gameObject.SetActive(false);
        }
        Instance.captureCardButton.GetComponent<RectTransform>().DOAnchorPosY(66f, 1f, true);
        // Store is reactivated after the loop above has hidden every child, so these two steps
        // must stay in this order.
        captureCardButton.transform.Find("Store").gameObject.SetActive(true);
        CardHunterController.Instance.uimanger.plusButton.gameObject.SetActive(false);
        CountDownTimerText.gameObject.SetActive(false);

        attributesPanel.DOAnchorPosY(0, tweenDuration).OnComplete(() =>
        {
            attirbutesInfo.transform.parent.Find("TeamLogo").DOScale(Vector3.one, tweenDuration).OnComplete(() =>
            {
                AttributesMove(attirbutesInfo.transform.GetChild(0), 0, 0);
                // SetLoops(-1) makes the pulse repeat with no end.
                actionsbuttons[1].transform.DOScale(Vector3.one * 0.7f, 0.2f).SetLoops(-1, LoopType.Yoyo);
                StartCoroutine(HelperMethods.CallAfter(4, () =>
                {
                    CardAnimations.SetTrigger("MoveDown");
                    attributesPanel.gameObject.SetActive(false);
                    StartCoroutine(HelperMethods.CallAfter(1.2f, () =>
                    {
                        Instance.BackEvent();
                    }));
                }));
            });
        });

    }
    /// <summary>
    /// Slides one attribute row to xPosition, and when that tween completes, calls itself with the
    /// next child index, so the rows animate one after another. It stops once index reaches
    /// childCount; for example, 7 rows at 0.2 s each take about 1.4 s.
    /// </summary>
    void AttributesMove(Transform child, float xPosition, int index)
    {
        // The same as index < childCount.
        if (attirbutesInfo.transform.childCount >= index + 1)
        {
            child.GetComponent<RectTransform>().DOAnchorPosX(xPosition, tweenDuration).OnComplete(() =>
            {
                index++;

                if (index < attirbutesInfo.transform.childCount)
                {
                    AttributesMove(attirbutesInfo.transform.GetChild(index), xPosition, index);
                }
            });
        }
    }
    /// <summary>
    /// Colours the tint and rect by cover type. With the failure flag set, failedToCapture
    /// overrides both and also colours the can-capture rect.
    /// </summary>
    public void SetImageColors(bool FailedTocaptureCard = false)
    {
        if (CardHunterController.Instance.coverType == CoverType.insertCover)
        {
            coverTintImage.color = insertCovercolor;
            rectImage.color = insertCovercolor;
        }
        else
        {

            coverTintImage.color = baseCoverColor;
            rectImage.color = baseCoverColor;
        }
        if (FailedTocaptureCard)
        {
            coverTintImage.color = failedToCapture;
            rectCanCapture.color = failedToCapture;
            rectImage.color = failedToCapture;
        }
    }
    void CardCaptureTimer()
    {
        // Only creates a timer when none exists, so repeated calls keep the running one;
        // CardTimerCompleted is passed along with the duration.
        if (cardCaptureCountDownTimer == null)
        {
            cardCaptureCountDownTimer = Timer.Createtimer(countDownTime, CardTimerCompleted);
        }
    }

    /// <summary>
    /// Mutes the ticking source at once, if it is still present, and requests the map state after a
    /// 2 second delay.
    /// </summary>
    void CardTimerCompleted()
    {
        StartCoroutine(HelperMethods.CallAfter(2f, () =>
        {
            CardHunterController.Instance.uimanger.Setstate(CardHunterState.Map);
        }));

        if (timeClickAudioSource != null)
        {
            timeClickAudioSource.mute = true;
        }
    }

    public void OnStoreOpen()
    {
        CardHunterController.Instance.uimanger.StoreActions(CoverType.none);
    }
    /// <summary>
    /// Shows the can-capture rect only when Status is true, and sets it to green, replacing any
    /// failure colour left by SetImageColors.
    /// </summary>
    public void CanCapture(bool Status)
    {
        rectCanCapture.gameObject.SetActive(Status);
        if (Status)
        {
            Instance.rectCanCapture.color = Color.green;
        }
    }
    /// <summary>
    /// Any type other than baseCove, including none, shows the hardcover message. The buy-now
    /// object replaces the capture button.
    /// </summary>
    public void NotEnoughCovers(CoverType Type)
    {
        if (Type == CoverType.baseCove)
        {
            notEnoughCoversText.text = LocalizationManager.Instance.GetText("NoSleevesAvailable");
        }
        else
        {
            notEnoughCoversText.text = LocalizationManager.Instance.GetText("NoHardCoversAvailable");
        }
        arBuyNow.SetActive(true);
        captureCardButton.SetActive(false);
    }
    /// <summary>
    /// Besides the colours, sets the glow sprite and the capture button's cover sprite for the
    /// type; any type other than insertCover gets the base assets.
    /// </summary>
    public void SetCardTypeOf()
    {

        SetImageColors();
        if (CardHunterController.Instance.coverType == CoverType.insertCover)
        {

            rectImage.color = insertCovercolor;
            glowEffect.sprite = insertCardContainer.GlowEffect;
            buttonCover.sprite = insertCover;
        }
        else
        {
            rectImage.color = baseCoverColor;
            glowEffect.sprite = baseCardContainer.GlowEffect;
            buttonCover.sprite = baseCover;
        }
    }
    public void ShowStartCaptureText()
    {
        CaptureButtonText.text = "GET COVER";
    }
    public void BackEvent()
    {
        CardHunterController.Instance.uimanger.Setstate(CardHunterState.Map);
    }
    /// <summary>
    /// After this runs, code that goes through ARViewController.Instance sees null. The ticking
    /// source's whole GameObject is destroyed here if it still exists.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
        if (timeClickAudioSource != null)
        {
            Destroy(timeClickAudioSource.gameObject);
        }
    }

    public void UpdateactionButtons(bool value)
    {
        for (int i = 0; i < actionsbuttons.Length; i++)
        {
            actionsbuttons[i].interactable = value;
        }
    }
    /// <summary>
    /// On a device, pausing the app sends the hunt back to the map state; in the editor this is
    /// skipped.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (Application.isEditor)
        {
            return;
        }
        if (pauseStatus)
        {
            CardHunterController.Instance.uimanger.Setstate(CardHunterState.Map);
        }
    }

    /// <summary>
    /// For the active cover type, a count of zero or less turns the capture label into a localized
    /// buy prompt for that cover kind; otherwise it reads CAPTURE. Type none leaves the label
    /// unchanged.
    /// </summary>
    public void UpdateButtonStatus()
    {
        if (CardHunterController.Instance.coverType == CoverType.baseCove)
        {
            if (CardHunterController.Instance.baseCovers <= 0)
            {
                ARViewController.Instance.capture.transform.Find("Text").GetComponent<Text>().text =  LocalizationManager.Instance.GetText("BUY").ToUpper() + " " + LocalizationManager.Instance.GetText("Sleeves").ToUpper();
            }
            else
            {
                ARViewController.Instance.capture.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("CAPTURE").ToUpper();
            }
        }
        if (CardHunterController.Instance.coverType == CoverType.insertCover)
        {
            if (CardHunterController.Instance.insertCovers <= 0)
            {
                ARViewController.Instance.capture.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("BUY").ToUpper() + " " + LocalizationManager.Instance.GetText("Hardcovers").ToUpper();
            }
            else
            {
                ARViewController.Instance.capture.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("CAPTURE").ToUpper();
            }
        }
    }
    /// <summary>
    /// True only when the active type's count is above zero. Type none returns false, and so does
    /// baseCove with baseCovers at 0.
    /// </summary>
    public bool CoversAvilable()
    {
        bool sta = false;
        if (CardHunterController.Instance.coverType == CoverType.baseCove)
        {
            if (CardHunterController.Instance.baseCovers <= 0)
            {
                sta = false;
            }
            else
            {
                sta = true;
            }
        }
        if (CardHunterController.Instance.coverType == CoverType.insertCover)
        {
            if (CardHunterController.Instance.insertCovers <= 0)
            {
                sta = false;
            }
            else
            {
                sta = true;
            }
        }
        return sta;
    }


    /// <summary>
    /// Does nothing when captureController.distance is above 400. Otherwise it asks NativeShare for
    /// a screenshot share and hides the main canvas, the top panel and any active object named
    /// UICanvas; Enablecanvas brings them back a second later.
    /// </summary>
    public void CaptureScreen()
    {

        //start capture
        if (captureController.distance > 400)
        {
            return;
        }

        NativeShare.Instance.ShareScreenshotWithText("Look what I found on the TORMETRO Card Hunter");
        Instance.maincanvas.enabled = false;
        UIManager.Instance.CurrentView.SceneHandler.topPanel.gameObject.SetActive(false);
        // GameObject.Find only returns active objects, so the canvas is looked up before it is
        // hidden. It is kept in a field so Enablecanvas can reactivate it.
        uicanvas = GameObject.Find("UICanvas");

        if (uicanvas != null)
        {
            uicanvas.SetActive(false);

        }
        // Invoke finds the method by its name string, so renaming Enablecanvas stops the restore
        // without any compile error.
        Invoke("Enablecanvas", 1f);

        Dictionary<string, System.Object> dic = new Dictionary<string, System.Object>();
        dic.Add(string.Empty, string.Empty);
        AnalyticsManager.FireAnalyticsEvent("CardScreenshot", dic);

        //End capture
    }
    /// <summary>
    /// Undoes the hiding done in CaptureScreen: it re-enables the main canvas, reactivates the
    /// stored UICanvas if one was found, and shows the top panel.
    /// </summary>
    void Enablecanvas()
    {
        Instance.maincanvas.enabled = true;

        if (uicanvas != null)
        {
            uicanvas.SetActive(true);

        }
        UIManager.Instance.CurrentView.SceneHandler.topPanel.gameObject.SetActive(true);


    }
}

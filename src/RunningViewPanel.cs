/*
 * Drives the battle screen's visible state: it fills player and opponent profiles and card faces,
 * downloads card thumbnails asynchronously, and shows whose turn it is by moving the headers and
 * timer, dimming the waiting side's bars and pulsing a glow. UpdateTimerPosition stores the turn
 * flag that Update reads every frame to toggle and fade the glows. Round scores are written by
 * UpdateCardValue and returned to their zero state by ResetTextValue. Card and score steps also
 * reach into CardsBattle.instance and PackwarsViewController.instance.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Description : handle all UI changes (body/panels)
/// </summary>
/// 
public class RunningViewPanel : PaniniBase
{
    public GameObject battleScreen;
    public GameObject userCard;
    public GameObject oppoenentCard;
    public GameObject cardDetails;
    public GameObject LoadingTimer;
    public GameObject playerCardShine, opponentCardShine;
    public Image playerProfileImage, opponentProfileImage, userPlaceHolderCardImage, opponentPlaceHolderCardImage, playerProfileBG, opponentProfileBG;
    public Image opponentGlow, playerGlow;
    private Color imagecolor;
    public List<Image> opponentBars, userBars;
    public RectTransform playerHeader, opponentHeader, oppoentContent;
    public Text userText, opponentText;
    public Text skill_1PowerValue, skill_2PowerValue, skill_1Text, skill_2Text, userRoundWin, opponentRoundWin, playerWonCardText, playerLostCardText, playerTotalCards, opponentWonCardText, opponentLostCardText, opponentTotalCards, userName, opponentName;
    private VIPManager vipManager;
    public GameObject gameWonMessage;
    public Transform selectedSkill_1, selectedSkill_2;
    private RectTransform tmp_opponentHeader;   // Hold the reference of opponent's RectTransform of containg card details.
    private bool myTurn;

    private Vector2 positionForPlayer,
                    positionForOpponent;

    /// <summary>
    /// Private and never assigned in this class, so both stay 0: the active side's header tweens to
    /// anchored y 0 while the other returns to resetPos.
    /// </summary>
    private float changePosPlayer,
                  chnagePosOpponent;
    private float tweenTime = 1f;

    private Color resetColor = new Color(1f, 1f, 1f, 1f);
    /// <summary>
    /// Grey at 100/255 per channel with full alpha, used to dim the bars of the side that is not
    /// playing; resetColor restores full white.
    /// </summary>
    private Color newColor = new Color(100f / 255f, 100f / 255f, 100f / 255f, 255f / 255f);

    private float resetPos = 80f;

    protected override void Start()
    {
        base.Start();
    }

    private void OnEnable()
    {
        vipManager = GameManager.getInstance().vipManager;
        // Assignment replaces whatever handler vipManager held; OnDisable clears it again so the
        // manager stops calling this panel once it is disabled.
        vipManager.buttonVIPUpdate = buttonVIPUpdate;

        // Both glows start hidden; Update shows the correct one from the next frame.
        playerGlow.gameObject.SetActive(false);
        opponentGlow.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        if (vipManager != null)
        {
            vipManager.buttonVIPUpdate = null;
        }
    }

    void buttonVIPUpdate()
    {
        ConvertToVIP(vipManager.isUserVIPEnabled, true);
    }

    public void SetuserDetails()  // FOR USER PROFILE PIC
    {
        UserDetailsResponseModel _details = GameManager.getInstance().dataHandler.GetLatestUserDetails();
        playerGlow.gameObject.SetActive(false);
        // The sprite arrives through a callback, so the Image is checked again in case the panel
        // was destroyed meanwhile; a null sprite leaves the old picture in place.
        GameManager.getInstance().GetProfilePic(_details.profile_picture, true, (sprite) =>
        {
            if (sprite != null && playerProfileImage != null)
            {
                playerProfileImage.sprite = sprite;
            }
        });

        userName.text = _details.nick_name.ToUpper();

        CardsBattle.instance.leftCard_totalScore.SetActive(false);
    }

    public void SetOpponentName(string name)   // FOR OPPONENT CARD DETAILS
    {
        opponentName.text = name.ToUpper();
        CardsBattle.instance.opponentNickName = name.ToUpper();
    }

    public void SetOpponentPic(string profileUrl)   // FOR OPPONENT CARD DETAILS
    {
        GameManager.getInstance().GetProfilePic(profileUrl, true, (sprite) =>
        {
            if (sprite != null && opponentProfileImage != null)
            {
                opponentProfileImage.sprite = sprite;
            }
        });
    }


    public void ResetScoreView()
    {
        // localPosition is a Vector3 value, so it is copied, changed and written back; both skill
        // markers end at local y 125.
        var localPosition = selectedSkill_1.localPosition;
        localPosition.y = 125;
        selectedSkill_1.localPosition = localPosition;

        localPosition = selectedSkill_2.localPosition;
        localPosition.y = 125;

        selectedSkill_2.localPosition = localPosition;

    }

    public void ApplyLeftCard(Card c, string _playerText, string _opponentText, bool showScore = true)
    {
        string newFilename = System.IO.Path.GetFileName(c.thmb_img);
        // Each CardParameter except None needs a child of cardDetails at "<name>/ValueBG/value";
        // its Text gets the card's value from CardsBattle.Getvalue.
        foreach (CardParameter item in System.Enum.GetValues(typeof(CardParameter)))
        {
            if (item != CardParameter.None)
            {
                string path_skill = item.ToString() + "/ValueBG/value";
                cardDetails.transform.Find(path_skill).GetComponent<Text>().text = CardsBattle.instance.Getvalue(item, c).ToString();
            }
        }

        CardsBattle.instance.playerCardNameText.text = c.Card_Full_Name.ToUpper();

        // Thumbnails are cached under the temporary cache path in a Cards folder, named by the
        // file name taken from the URL.
        GameManager.getInstance().DownloadFile(c.thmb_img, Application.temporaryCachePath + "/Cards", newFilename, QueuePriority.Medium, null, (sprite) =>
        {
            if (sprite != null && userPlaceHolderCardImage != null)
            {
                userPlaceHolderCardImage.sprite = sprite;
            }
            // These run even when the sprite is null, so the placeholder turns white with its
            // inner overlay hidden either way; the score animation or the detail slide-out starts
            // only after the download returns.
            userPlaceHolderCardImage.color = Color.white;
            userPlaceHolderCardImage.transform.Find("Image").gameObject.SetActive(false);
            userPlaceHolderCardImage.GetComponent<Image>().enabled = true;
            if (showScore)
            {
                StartCoroutine(PackwarsViewController.instance.ScoreAnimaiton());
            }
            else
            {
                HidecardDetails();
            }
        });
        // These run right away, before the thumbnail arrives.
        CardsBattle.instance.CardConfimed.SetActive(false);
        PackwarsViewController.instance.TweenLeftCard(false, false);
    }


    public void HidecardDetails()
    {
        foreach (RectTransform child in cardDetails.transform)
        {
            // Each direct child slides to anchored x -100 over the controller's duration, snapping
            // to whole pixels.
            child.DOAnchorPosX(-100f, PackwarsViewController.instance.duration, true);
        }
    }

    public void ApplyRightCard(Card c, bool showCardImage, string _playerText, string _opponentText)
    {
        string newFilename = System.IO.Path.GetFileName(c.thmb_img);
        // When false no download happens; the placeholder gets CardsBattle's default image and the
        // card name is cleared.
        if (showCardImage)
        {
            GameManager.getInstance().DownloadFile(c.thmb_img, Application.temporaryCachePath + "/Cards", newFilename, QueuePriority.Medium, null, (sprite) =>
            {
                if (sprite != null && opponentPlaceHolderCardImage != null)
                {
                    opponentPlaceHolderCardImage.sprite = sprite;
                }
                opponentPlaceHolderCardImage.color = Color.white;
                opponentPlaceHolderCardImage.transform.Find("Image").gameObject.SetActive(false);
                                opponentPlaceHolderCardImage.GetComponent<Image>().enabled = true;
            });
            CardsBattle.instance.OpponentCardNameText.text = c.Card_Full_Name.ToUpper();
        }
        else
        {
            opponentPlaceHolderCardImage.sprite = CardsBattle.instance.defaultImage;
            CardsBattle.instance.OpponentCardNameText.text = string.Empty;
        }
    }

    ///<summary>
    /// WHEN YOU SELECTED YOUR CARD SHOW LEFT CARD (LOCAL CARD)
    ///</summary>
    public void ShowLeftCard(bool isplayer, float duration, string _playerText, string _opponent)
    {
        // Moves the opponent card to anchored x -12; its label gets _playerText when isplayer is
        // false and _opponent when it is true.
        oppoenentCard.gameObject.GetComponent<RectTransform>().DOAnchorPosX(-12f, duration);
        if (!isplayer)
        {
            oppoenentCard.transform.Find("Frame/Text").GetComponent<Text>().text = _playerText;
        }
        else
        {
            oppoenentCard.transform.Find("Frame/Text").GetComponent<Text>().text = _opponent;
        }
    }
    ///<summary>
    ///
    /// SET POSITION BASED ON TURN
    /// 
    ///</summary>
    public void SetPositionForHeader(bool myTurn)
    {
        // The side whose turn it is moves to its change position while the other returns to y 80,
        // both over tweenTime of 1 second.
        if (myTurn)
        {
            playerHeader.DOAnchorPosY(changePosPlayer, tweenTime);
            opponentHeader.DOAnchorPosY(resetPos, tweenTime);
        }
        else
        {
            opponentHeader.DOAnchorPosY(chnagePosOpponent, tweenTime);
            playerHeader.DOAnchorPosY(resetPos, tweenTime);
        }
    }

    public void ResetPositionForHeader()
    {
        // Uses a quick 0.2 second tween instead of tweenTime.
        playerHeader.DOAnchorPosY(resetPos, 0.2f);
        opponentHeader.DOAnchorPosY(resetPos, 0.2f);
    }

    public void SetBarsColor(bool myTurn)
    {
        // The playing side's bars go full white and the waiting side's go grey; for example, on
        // the opponent's turn every user bar gets newColor.
        if (myTurn)
        {
            for (int i = 0; i < opponentBars.Count; i++)
            {
                opponentBars[i].color = newColor;
            }

            for (int i = 0; i < userBars.Count; i++)
            {
                userBars[i].color = resetColor;
            }
        }
        else
        {
            for (int i = 0; i < userBars.Count; i++)
            {
                userBars[i].color = newColor;
            }

            for (int i = 0; i < opponentBars.Count; i++)
            {
                opponentBars[i].color = resetColor;
            }
        }
    }

    public void UpdateCardValue(BattleStatus status, WarDetails wardetail)
    {
        float punchTimer = 0.5f;
        // Every status other than Won animates the opponent's texts; the counts below are written
        // the same way in both cases.
        if (status == BattleStatus.Won)
        {
            //indicates the change occuring on right positions
            playerWonCardText.rectTransform.DOPunchScale(Vector3.one * 0.5f, punchTimer, 1, 1);
            opponentLostCardText.rectTransform.DOPunchScale(Vector3.one * 0.5f, punchTimer, 1, 1);
            userRoundWin.rectTransform.DOPunchScale(Vector3.one * 0.5f, punchTimer, 1, 1);
        }
        else
        {
            opponentWonCardText.rectTransform.DOPunchScale(Vector3.one * 0.5f, punchTimer, 1, 1);
            playerLostCardText.rectTransform.DOPunchScale(Vector3.one * 0.5f, punchTimer, 1, 1);
            opponentRoundWin.rectTransform.DOPunchScale(Vector3.one * 0.5f, punchTimer, 1, 1);
        }

        //this is common to both
        playerWonCardText.text = wardetail.winRounds.ToString();
        // Rounds the player won are the opponent's losses, so each count is shown on both sides.
        opponentLostCardText.text = wardetail.winRounds.ToString();
        opponentWonCardText.text = wardetail.lostRounds.ToString();
        playerLostCardText.text = wardetail.lostRounds.ToString();

        // Zero shows as "-/" rather than "0/"; for example, winRounds 3 gives "3/".
        if (wardetail.winRounds == 0)
        {
            userRoundWin.text = "-/";
        }
        else
        {
            userRoundWin.text = wardetail.winRounds.ToString() + "/";
        }

        if (wardetail.lostRounds == 0)
        {
            opponentRoundWin.text = "-/";
        }
        else
        {
            opponentRoundWin.text = wardetail.lostRounds.ToString() + "/";
        }
    }

    public void ResetTextValue()
    {
        // Matches what UpdateCardValue shows when both counts are 0.
        playerWonCardText.text = "0";
        playerLostCardText.text = "0";
        opponentLostCardText.text = "0";
        opponentWonCardText.text = "0";
        userRoundWin.text = "-/";
        opponentRoundWin.text = "-/";
    }

    private void Update()
    {
        // Runs every frame: the glow of the side whose turn it is shows and fades while the other
        // is hidden; myTurn comes from UpdateTimerPosition.
        if (myTurn)
        {
            opponentGlow.gameObject.SetActive(false);
            playerGlow.gameObject.SetActive(true);
            imagecolor = playerGlow.color;
            // PingPong on Time.time ramps alpha from 0 to 1 and back every 2 seconds; at 1.3 s it
            // is 0.7, at 2.0 s it is 0.
            imagecolor.a = Mathf.PingPong(Time.time, 1f);
            playerGlow.color = imagecolor;
        }
        else
        {
            playerGlow.gameObject.SetActive(false);
            opponentGlow.gameObject.SetActive(true);
            imagecolor = opponentGlow.color;
            imagecolor.a = Mathf.PingPong(Time.time, 1f);
            opponentGlow.color = imagecolor;
        }
    }
    public void UpdateTimerPosition(bool _myturn)
    {
        // Stores the turn flag that Update reads to pick which glow pulses.
        myTurn = _myturn;
        if (_myturn)
        {
            // The timer moves to y -275 with its pointer at 0 degrees on the player's turn, or to
            // y 150 with the pointer turned -180 degrees on the opponent's.
            LoadingTimer.GetComponent<RectTransform>().DOAnchorPosY(-275f, 1f);   //You
            LoadingTimer.transform.Find("TimerPoint").GetComponent<RectTransform>().DORotate(new Vector3(0, 0, 0f), 1f);
        }
        else
        {
            LoadingTimer.GetComponent<RectTransform>().DOAnchorPosY(150f, 1f);   //Opponent
            LoadingTimer.transform.Find("TimerPoint").GetComponent<RectTransform>().DORotate(new Vector3(0, 0, -180f), 1f);
        }
    }
}

/*
 * Plays back a case-breaking event as an animation. It fetches the event's users, base-card owners
 * and insert-card owners, shows the users as a sliding row of cells, opens a box, lays out up to
 * six cards and then hands them out. Start loads the data and two event images, then GetData
 * computes the card totals and GenerateUsers builds the row. GetData starts GenerateGoldBox, which
 * schedules GenerateCards, which starts StartCardsAnimation; that coroutine runs one phase and
 * calls GenerateCards again, so the two alternate through a base-card pass, one pass per insert
 * card and a completion screen. _index, currentIndex, currentIndexCards, cardsGenerated and the
 * two totals carry the progress between those calls, and Replay resets them before rerunning the
 * same chain on the data already loaded.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class LiveEventController : PaniniBase
{
    [SerializeField]
    private RectTransform usersContent;
    [SerializeField]
    private RectTransform baseCardsContent;
    [SerializeField]
    private GameObject noUserData;
    [SerializeField]
    private GameObject noCardsData;
    [SerializeField]
    private GameObject completedText;
    [SerializeField]
    private Text playerNameText;
    [SerializeField]
    private Text feedText;
    [SerializeField]
    private GameObject insertCardsText;

    #region
    /// <summary>
    /// Card-pack objects used by CardsDistribution and Replay; indices 0 and 1 are both read, so at
    /// least two entries are needed.
    /// </summary>
    public List<GameObject> cardPacks;
    public GameObject replayButton;
    public Text powerText, skillText, handsText, strengthText, speedText, powerRankText, multiplierText;
    public Image skillPercentageImage, speedPercentageImage, handsPercentageImage, strengthPercentageImage, powerPercentageImage;
    public Image teamLogo;
    #endregion

    /// <summary>
    /// Filled from the live-view response in Start; insertCarduser is then sorted by
    /// Card_Full_Name, and GetData removes users with no base cards from userBaseCard.
    /// </summary>
    private List<LiveUser> liveUser = new List<LiveUser>();
    private List<UserLiveInsertCard> insertCarduser = new List<UserLiveInsertCard>();
    private List<UserLiveBaseCard> userBaseCard = new List<UserLiveBaseCard>();
    private List<GameObject> scrollCards = new List<GameObject>();
    private List<GameObject> userCards = new List<GameObject>();
    private LiveEventResponse model;
    public string event_id;
    public string eventImage1;
    public string eventImage2;
    public Color eventBoxColor;
    public bool isLiveEvent;
    /// <summary>
    /// Set by GenerateUsers when the signed-in user's id matches one of the event users; together
    /// with isLiveEvent it picks the completion message.
    /// </summary>
    public bool isLiveUser;

    private string baseCardUrl;
    private GameObject goldBox;

    /// <summary>
    /// Target x of usersContent after the intro slide; only changed for an even number of cells,
    /// otherwise it keeps its previous value, initially 0.
    /// </summary>
    private float position;

    /// <summary>
    /// Most cards laid out in the row at once, and the size of a full card pack in
    /// CardsDistribution.
    /// </summary>
    private int maxcards = 6;
    /// <summary>
    /// Base cards still to lay out, capped at 99 by GetData; GenerateCards and CardsDistribution
    /// count it down to 0.
    /// </summary>
    private int totalBaseCards;
    /// <summary>
    /// Snapshot of the capped total taken in GetData; it survives the countdown of totalBaseCards
    /// and tells later steps whether the run had base cards.
    /// </summary>
    private int baseCards;
    private int totalInsertCards;
    /// <summary>
    /// Cards laid out since the row was last reset; used as the loop start in GenerateCards and for
    /// each card's slot distance.
    /// </summary>
    public int cardsGenerated;
    /// <summary>
    /// Index into userBaseCard during the base-card pass and into insertCarduser during the insert
    /// pass.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// Position within the current user's base cards; in the insert pass it keeps counting, and its
    /// parity picks the side a card moves to.
    /// </summary>
    private int currentIndexCards;
    private int cards;
    /// <summary>
    /// Lets the reveal sound play only on the first GenerateCards call of a run; Replay clears it.
    /// </summary>
    private bool iscardsRevealed;
    /// <summary>
    /// Phase progress: below userBaseCard.Count the base pass is pending, after that it counts
    /// insert cards shown, offset by userBaseCard.Count.
    /// </summary>
    private int _index;
    private float cardWidth;

    /// <summary>
    /// Removes the box instance and shows the top panel title again, which the insert-card phase
    /// hides.
    /// </summary>
    private void OnDisable()
    {
        if (goldBox != null)
        {
            Destroy(goldBox.gameObject);
            goldBox = null;
        }
        GameManager.getInstance().sceneHandler.topPanel.titleText.gameObject.SetActive(true);
    }

    protected override void Start()
    {
        base.Start();

        DOTween.Init();

        AnalyticsManager.FireActivity("CaseBreakerCardDistribution");
        AnalyticsManager.FirePage("CaseBreakerCardDistribution");

        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);

        GameManager.getInstance().apiHandler.GetLiveView(true, event_id, (success, _model) =>
        {
            // The response is handled through UnityMainThreadDispatcher so the Unity objects below
            // are touched on the main thread.
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                // Unity's overloaded null check: nothing runs if this component was destroyed
                // before the response arrived.
                if (this != null)
                {
                    if (success)
                    {
                        model = _model;
                        liveUser = model.data.users;
                        insertCarduser = model.data.insert_card_users;
                        // Sorting by full card name sets the order in which insert cards are shown
                        // and reported in the feed.
                        insertCarduser.Sort((x, y) => x.card.Card_Full_Name.CompareTo(y.card.Card_Full_Name));
                        userBaseCard = model.data.user_base_cards;

                        // The two event images are downloaded one after the other into the
                        // temporary cache under their file names; the scene is only built in the
                        // innermost callback, once both downloads have called back, whatever they
                        // returned.
                        GameManager.getInstance().DownloadFile(eventImage1, Application.temporaryCachePath, Path.GetFileName(eventImage1), QueuePriority.High, null, s1 =>
                        {
                            GameManager.getInstance().DownloadFile(eventImage2, Application.temporaryCachePath, Path.GetFileName(eventImage2), QueuePriority.High, null, s2 =>
                            {
                                GameManager.getInstance().stopLoadingSpinner();
                                // With no users nothing is built, but the spinner is still
                                // stopped.
                                if (liveUser.Count > 0)
                                {
                                    GetData();
                                    GenerateUsers();
                                }
                            });
                        });
                    }
                    else
                    {
                        GameManager.getInstance().stopLoadingSpinner();
                    }
                }
            });
        });
    }

    /// <summary>
    /// Computes the card totals, prunes users without base cards, picks the image shown on the box
    /// and toggles the empty-state objects, then starts the box if there is any card.
    /// totalBaseCards is added to and not reset here, so it must be 0 on entry; CardsDistribution
    /// leaves it at 0 before Replay calls this again.
    /// </summary>
    private void GetData()
    {
        if (userBaseCard.Count > 0)
        {
            List<UserLiveBaseCard> tempUserBaseCard = new List<UserLiveBaseCard>();
            for (int i = 0; i < userBaseCard.Count; i++)
            {
                // Example: users owning 3, 0 and 5 base cards give a total of 8 and mark the
                // second user for removal.
                totalBaseCards += userBaseCard[i].base_cards.Count;
                if (userBaseCard[i].base_cards.Count == 0)
                {
                    tempUserBaseCard.Add(userBaseCard[i]);
                }
            }
            // A sum of 150 base cards becomes 99 here.
            if (totalBaseCards >= 99)
            {
                totalBaseCards = 99;
            }
            if (totalBaseCards > 500)
            {
                totalBaseCards = 198;
            }
            baseCards = totalBaseCards;

            // Removal runs after the counting loop, so the list is not changed while being
            // indexed; afterwards every userBaseCard entry has at least one card, which the [0][0]
            // read below relies on.
            if (tempUserBaseCard.Count > 0)
            {
                foreach (var card in tempUserBaseCard)
                {
                    userBaseCard.Remove(card);
                }
            }
        }

        totalInsertCards = insertCarduser.Count;

        // The box shows the first base card's image, or else the first insert card's; with
        // neither, baseCardUrl keeps its earlier value.
        if (userBaseCard.Count > 0)
        {
            baseCardUrl = userBaseCard[0].base_cards[0].img;
        }
        else if (insertCarduser.Count > 0)
        {
            baseCardUrl = insertCarduser[0].card.img;
        }

        if (noUserData != null)
        {
            if (liveUser.Count <= 0)
            {
                noUserData.SetActive(true);
            }
            else
            {
                noUserData.SetActive(false);
            }
        }

        if (noCardsData != null)
        {
            if ((totalBaseCards + totalInsertCards) > 0)
            {
                noCardsData.SetActive(false);
            }
            else
            {
                noCardsData.SetActive(true);
            }
        }

        // With no cards at all, the box, the card row and StartCardsAnimation never start, so the
        // completion screen is not shown.
        if ((totalBaseCards + totalInsertCards) > 0)
        {
            StartCoroutine("GenerateGoldBox");
        }
    }

    IEnumerator GenerateGoldBox()
    {
        // Waiting zero seconds defers the rest of the coroutine to a later frame.
        yield return new WaitForSeconds(0f);
        if (goldBox == null)
        {
            goldBox = Instantiate(Resources.Load("Prefabs/CaseBreaker/Box_CaseBreaker")) as GameObject;
            goldBox.transform.SetParent(transform, false);
            goldBox.GetComponent<CaseBreakerBox>().SetData(eventImage1, eventImage2, baseCardUrl, eventBoxColor);
        }
        else
        {
            // On replay the box already exists but was hidden by GenerateCards; its Animator is
            // switched off before it is reactivated and given its data again.
            goldBox.GetComponent<Animator>().enabled = false;
            goldBox.gameObject.SetActive(true);
            goldBox.GetComponent<CaseBreakerBox>().SetData(eventImage1, eventImage2, baseCardUrl, eventBoxColor);
        }
        // GenerateCards runs after a fixed 7.5 seconds, called by name through Invoke.
        Invoke("GenerateCards", 7.5f);
    }

    /// <summary>
    /// Builds one UserCell per live user, slides the row in from the right and records whether the
    /// signed-in user takes part.
    /// </summary>
    private void GenerateUsers()
    {
        isLiveUser = false;
        for (int i = 0; i < liveUser.Count; i++)
        {
            GameObject user = Instantiate(Resources.Load("Prefabs/CaseBreaker/UserCell")) as GameObject;
            user.transform.SetParent(usersContent.transform, false);
            user.GetComponent<UserCell>().Load(i, liveUser[i], liveUser.Count);
            userCards.Add(user);
            if (GameManager.getInstance().dataHandler.GetLatestUserDetails().user_id.Equals(liveUser[i].user_id))
            {
                isLiveUser = true;
            }
        }
        // Starts the row half its width plus 600 units to the right, so the tween below slides it
        // in.
        usersContent.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(usersContent.rect.width / 2 + 600, 0f);

        // Moves the last cell to the front of both the list and the hierarchy; from here userCards
        // order no longer matches liveUser order, so cells are found by user id through
        // GetCurrentUserIndex rather than by list index.
        var item = userCards[liveUser.Count - 1];
        userCards.RemoveAt(liveUser.Count - 1);
        userCards.Insert(0, item);
        userCards[0].transform.SetAsFirstSibling();

        // Example: a preferred width of 300 and a spacing of 20 give a target x of -160.
        if (userCards.Count % 2 == 0)
        {
            //need to move half of the width
            position = -(userCards[0].GetComponent<LayoutElement>().preferredWidth + usersContent.GetComponent<HorizontalLayoutGroup>().spacing) / 2;
        }

        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.card_movement);
        usersContent.DOAnchorPosX(position, 1f);
    }

    /// <summary>
    /// Lays out one batch of cards in the row, then starts StartCardsAnimation. While base cards
    /// remain the batch is base cards, otherwise insert cards. Cards are created for slots from
    /// cardsGenerated up to cards, so cards already in the row are kept and counted.
    /// </summary>
    private void GenerateCards()
    {
        if (totalBaseCards > 0)
        {
            // Base pass: at most maxcards, so 8 base cards give a row of 6.
            cards = totalBaseCards;
            if (cards > maxcards)
            {
                cards = maxcards;
            }
        }
        else if (totalInsertCards > 0)
        {
            // Insert pass: the row end is the cards already present plus the insert cards left,
            // capped at maxcards; 3 left with 2 present gives 5.
            cards = totalInsertCards;
            if ((cards + cardsGenerated) >= maxcards)
            {
                cards = maxcards;
            }
            else
            {
                cards += cardsGenerated;
            }
        }

        if (!iscardsRevealed)
        {
            if (cards > 0)
            {
                GameManager.getInstance().soundManager.PlaySound(ESoundEffect.cards_reveal);
            }
            iscardsRevealed = true;
        }

        for (int i = cardsGenerated; i < cards; i++)
        {
            GameObject card = null;
            if (totalBaseCards > 0)
            {
                if (card == null)
                {
                    card = Instantiate(Resources.Load("Prefabs/CaseBreaker/LiveCardCell")) as GameObject;
                    card.transform.SetParent(baseCardsContent.transform, false);
                    scrollCards.Add(card);
                }
                // Loads card currentIndexCards of user currentIndex; GetData's pruning guarantees
                // each listed user has at least one card.
                card.GetComponent<ScrollCardCell>().Load(currentIndexCards, null, userBaseCard[currentIndex]);
                int num2 = 0;
                // Slot distance is cardsGenerated halved and rounded up, capped at 3, and negated
                // when currentIndexCards is odd; one user's first six cards get 0, -1, 1, -2, 2,
                // -3, i.e. offsets 0, -320, 320, -640, 640, -960.
                num2 = (cardsGenerated / 2) + (cardsGenerated % 2);
                if (num2 > 3)
                {
                    num2 = 3;
                }
                if (currentIndexCards % 2 == 1)
                {
                    num2 = -num2;
                }
                card.GetComponent<ScrollCardCell>().MoveBaseCard(320 * num2, 0.5f);
                cardsGenerated++;
                currentIndexCards++;
                // When all of the current user's cards are placed, their count comes off
                // totalBaseCards and the next user begins; reaching 0 resets currentIndex for the
                // insert pass.
                if (userBaseCard[currentIndex].base_cards.Count == currentIndexCards)
                {
                    totalBaseCards -= userBaseCard[currentIndex].base_cards.Count;
                    currentIndexCards = 0;
                    currentIndex++;
                    if (totalBaseCards == 0)
                    {
                        currentIndex = 0;
                    }
                }
            }
            else if (totalInsertCards > 0)
            {
                if (card == null)
                {
                    card = Instantiate(Resources.Load("Prefabs/CaseBreaker/LiveCardCell")) as GameObject;
                    card.transform.SetParent(baseCardsContent.transform, false);
                    scrollCards.Add(card);
                }
                card.GetComponent<ScrollCardCell>().Load(currentIndexCards, insertCarduser[currentIndex], null);
                int num3 = 0;
                // Same distance rule as for base cards without the cap; cardsGenerated stays below
                // maxcards inside this loop, so it cannot exceed 3 anyway.
                num3 = (cardsGenerated / 2) + (cardsGenerated % 2);

                if (currentIndexCards % 2 == 1)
                {
                    num3 = -num3;
                }
                // When the run had base cards, each insert card is first placed 960 units out on
                // the side of its target and slides in from there; otherwise it moves from where
                // the prefab puts it.
                if (baseCards > 0)
                {
                    if (num3 >= 0)
                    {
                        card.GetComponent<RectTransform>().anchoredPosition = new Vector2(960f, 0f);
                    }
                    else
                    {
                        card.GetComponent<RectTransform>().anchoredPosition = new Vector2(-960f, 0f);
                    }
                    card.GetComponent<ScrollCardCell>().MoveBaseCard(320 * num3, 0.5f);
                }
                else
                {
                    card.GetComponent<ScrollCardCell>().MoveBaseCard(320 * num3, 0.5f);
                }
                cardsGenerated++;
                currentIndex++;
                currentIndexCards++;
                totalInsertCards--;
                if (totalInsertCards == 0)
                {
                    currentIndex = 0;
                }
            }
        }
        // Hides the box, and the grandparent of its card image, once the row is laid out.
        if (goldBox != null)
        {
            goldBox.GetComponent<CaseBreakerBox>().cardImage.transform.parent.parent.gameObject.SetActive(false);
            goldBox.SetActive(false);
        }

        // Only one batch of base cards is laid out; the remaining count is dropped here, and
        // CardsDistribution shows all base cards as card packs instead.
        if (totalBaseCards > 0)
        {
            totalBaseCards = 0;
            currentIndex = 0;
        }
        StartCoroutine("StartCardsAnimation");
    }

    /// <summary>
    /// Runs one phase chosen by _index: the base-card pass, one insert card, or the completion
    /// screen. The first two end by calling GenerateCards, which starts this coroutine again, so
    /// the chain continues until _index reaches the number of base-card users plus insert cards.
    /// The screen is kept awake from each phase until completion restores the system setting.
    /// </summary>
    IEnumerator StartCardsAnimation()
    {   
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        yield return new WaitForSeconds(1f);
        int cardCount = 0;
        int index = 0;
        if (_index < userBaseCard.Count)
        {
            insertCardsText.SetActive(true);
            insertCardsText.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("BaseCards").ToUpper();
            playerNameText.text = string.Empty;
            feedText.text = string.Empty;
            for (int i = 0; i < userBaseCard.Count; i++)
            {
                int num = GetCurrentUserIndex(userBaseCard[i].user_id);
                // Each base-card user's cell is updated with that user's base card count.
                StartCoroutine(userCards[num].GetComponent<UserCell>().SetData(userBaseCard[i].base_cards.Count, true));
                cardCount = userBaseCard[i].base_cards.Count;
            }
            // The user row pans while the base cards are handed out and is stopped by name once
            // CardsDistribution finishes.
            StartCoroutine("MoveUserContent");
            yield return StartCoroutine(CardsDistribution());
            scrollCards.Clear();
            // Marks the base pass as done; with cardsGenerated back at 0, the next GenerateCards
            // starts a fresh row of insert cards.
            _index = userBaseCard.Count;
            cardsGenerated = 0;
            StopCoroutine("MoveUserContent");
            GenerateCards();
        }
        else if (_index < (userBaseCard.Count + insertCarduser.Count))
        {
            insertCardsText.SetActive(true);
            insertCardsText.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("InsertCards").ToUpper();
            playerNameText.text = string.Empty;
            // Position in the sorted insert list; with 2 base-card users and _index 4, the third
            // insert card is shown.
            index = _index - userBaseCard.Count;
            // scrollCards[0] is the card given away in this step.
            StartCoroutine(scrollCards[0].GetComponent<ScrollCardCell>().WaitForCardGlow());
            yield return new WaitForSeconds(0.5f);

            int num2 = GetCurrentUserIndex(insertCarduser[index].user_id);

            GameManager.getInstance().soundManager.PlaySound(ESoundEffect.user_scroll);

            string feed = insertCarduser[index].card.Card_Full_Name.ToUpper() + " " + LocalizationManager.Instance.GetText("from") +
            insertCarduser[index].card.tmNm + " " + LocalizationManager.Instance.GetText("goesto") +
                userCards[num2].GetComponent<UserCell>().liveUser.name.ToUpper();
            GameManager.getInstance().sceneHandler.topPanel.titleText.gameObject.SetActive(false);
            feedText.text = feed;
            yield return StartCoroutine(userCards[num2].GetComponent<UserCell>().WaitForSecond());
            playerNameText.text = insertCarduser[index].card.Card_Full_Name.ToUpper();
            StartCoroutine(scrollCards[0].GetComponent<ScrollCardCell>().WaitForDisappear(userCards[num2].transform));

            //Animation show
            skillText.transform.parent.parent.GetComponent<Animator>().Play("InsertCardEnable");
            SetInsertCardDetails(insertCarduser[index]);
            yield return new WaitForSeconds(1.5f);
            // The given card leaves the list, and the rest are moved back around the centre.
            scrollCards.RemoveAt(0);

            // The new first card goes to 0; any other card moves to 320 times half its list
            // position rounded down, left if it and the first card both have an odd ScrollCardCell
            // index, right if both are even, and stays put when the parities differ. Positions 1,
            // 2 and 4 give 0, ±320 and ±640.
            for (int i = 0; i < scrollCards.Count; i++)
            {
                int multi = i / 2;
                float distance = 0f;
                if (i == 0)
                {
                    distance = 0f;
                    scrollCards[i].GetComponent<ScrollCardCell>().MoveBaseCard(distance * multi, 0.5f);
                }
                else
                {
                    if ((scrollCards[0].GetComponent<ScrollCardCell>().index % 2 == 1) && (scrollCards[i].GetComponent<ScrollCardCell>().index % 2 == 1))
                    {
                        distance = -320f;
                        scrollCards[i].GetComponent<ScrollCardCell>().MoveBaseCard(distance * multi, 0.5f);
                    }
                    else if ((scrollCards[0].GetComponent<ScrollCardCell>().index % 2 == 0) && (scrollCards[i].GetComponent<ScrollCardCell>().index % 2 == 0))
                    {
                        distance = 320f;
                        scrollCards[i].GetComponent<ScrollCardCell>().MoveBaseCard(distance * multi, 0.5f);
                    }
                }
            }
            yield return new WaitForSeconds(2.5f);
            // The receiving user's cell is updated with one card.
            StartCoroutine(userCards[num2].GetComponent<UserCell>().SetData(1, false));
            yield return new WaitForSeconds(1.3f);
            // Advances to the next insert card before GenerateCards starts the next phase.
            _index++;
            GenerateCards();
        }
        else
        {
            GameManager.getInstance().sceneHandler.topPanel.titleText.gameObject.SetActive(true);
            insertCardsText.SetActive(false);
            playerNameText.text = string.Empty;
            feedText.text = string.Empty;
            completedText.SetActive(true);
            replayButton.SetActive(true);

            GameManager.getInstance().soundManager.PlaySound(ESoundEffect.caseBreaker_completed);

            // A separate message is used when this is a live event and the signed-in user is one
            // of its users.
            if (isLiveEvent && isLiveUser)
            {
                completedText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("CasebreakingIsCompleted").ToUpper();
            }
            else
            {
                completedText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("CasebreakingCompleted").ToUpper();
            }

            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    /// <summary>
    /// Returns the position in userCards of the cell for userId, skipping cells without a LiveUser;
    /// an unknown id gives 0, the first cell.
    /// </summary>
    private int GetCurrentUserIndex(string userId)
    {
        int count = userCards.Count;
        for (int i = 0; i < count; i++)
        {
            if ((userCards[i].GetComponent<UserCell>().liveUser != null) && userCards[i].GetComponent<UserCell>().liveUser.user_id.Equals(userId))
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// While more than three users are shown, pans the row left and right in a loop. Target x is
    /// 500 minus half the row width, clamped at -1200, and each unit takes a millisecond: width
    /// 2000 gives -500 over 0.5 s, then +500 over 1 s; width 4000 clamps to -1200 over 1.2 s.
    /// </summary>
    private IEnumerator MoveUserContent()
    {
        yield return new WaitForEndOfFrame();
        if (userCards.Count > 3)
        {
            float position = -(usersContent.rect.width / 2) + 500f;
            if (position < -1200f)
            {
                position = -1200f;
            }
            float time = -position * 0.001f;
            usersContent.DOAnchorPosX(position, time);
            yield return new WaitForSeconds(time + 0.5f);
            usersContent.DOAnchorPosX(-position, time * 2.0f);
            yield return new WaitForSeconds(time * 2.0f + 0.5f);
            // Restarting by name after each round trip lets StartCardsAnimation end the loop with
            // StopCoroutine by the same name.
            StartCoroutine("MoveUserContent");
        }
    }

    /// <summary>
    /// Fills the stat panel for one insert card; each bar fills in proportion to the stat out of
    /// 1000, so a skill of 750 gives a fill of 0.75.
    /// </summary>
    private void SetInsertCardDetails(UserLiveInsertCard insertCard)
    {
        if (insertCard == null)
        {
            return;
        }

        powerText.text = insertCard.card.pow.ToString();
        skillText.text = insertCard.card.skl.ToString();
        handsText.text = insertCard.card.hnds.ToString();
        strengthText.text = insertCard.card.strn.ToString();
        speedText.text = insertCard.card.speed.ToString();
        powerRankText.text = insertCard.card.powRank.ToString();
        multiplierText.text = insertCard.card.mulplr.ToString();

        skillPercentageImage.fillAmount = insertCard.card.skl / 1000f;
        speedPercentageImage.fillAmount = insertCard.card.speed / 1000f;
        handsPercentageImage.fillAmount = insertCard.card.hnds / 1000f;
        strengthPercentageImage.fillAmount = insertCard.card.strn / 1000f;
        powerPercentageImage.fillAmount = insertCard.card.pow / 1000f;

        // The team logo arrives through a callback; a null sprite hides the logo image.
        GameManager.getInstance().GetTeamLogo(insertCard.card.tmId.ToString(), sprite =>
        {
            if (sprite != null)
            {
                teamLogo.sprite = sprite;
            }
            else
            {
                teamLogo.gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Destroys the user cells and any cards left, resets the phase counters and reruns GetData and
    /// GenerateUsers on the data Start loaded, without a new request.
    /// </summary>
    public void Replay()
    {
        if (userCards.Count > 0)
        {
            foreach (var item in userCards)
            {
                Destroy(item);
            }
        }
        userCards = new List<GameObject>();

        if (scrollCards.Count > 0)
        {
            foreach (var item in scrollCards)
            {
                Destroy(item);
            }
        }
        scrollCards = new List<GameObject>();

        completedText.gameObject.SetActive(false);
        replayButton.SetActive(false);
        currentIndex = 0;
        currentIndexCards = 0;
        iscardsRevealed = false;
        _index = 0;

        Dictionary<string, object> analytics = new Dictionary<string, object>();
        if (isLiveEvent)
            analytics.Add("From", "Watch");
        else
            analytics.Add("From", "MyBreaks");

        AnalyticsManager.FireAnalyticsEvent("ReplayCaseBreaker", analytics);

        // CardsDistribution may have limited a pack to fewer cards with EnableCards, so both packs
        // are set back to maxcards.
        cardPacks[0].GetComponent<CardsAnimator>().EnableCards(maxcards);
        cardPacks[1].GetComponent<CardsAnimator>().EnableCards(maxcards);
        if (liveUser.Count > 0)
        {
            GetData();
            GenerateUsers();
        }
    }

    /// <summary>
    /// Fans out the laid-out base cards, then sends card packs standing for all base cards,
    /// alternating between cardPacks[0] and cardPacks[1].
    /// </summary>
    private IEnumerator CardsDistribution()
    {
        yield return new WaitForEndOfFrame();
        if (scrollCards.Count > 0)
        {
            for (int i = 0; i < scrollCards.Count; i++)
            {
                float num2 = 0f;
                // Spread values alternate sides: positions 0 to 5 give 0, -5, 5, -10, 10, -15.
                if (i % 2 == 1)
                {
                    num2 = -5f * (i / 2 + 1);
                }
                else
                {
                    num2 = 5f * (i / 2);
                }
                // Only the first baseCards entries of the row are base cards, so only those are
                // distributed.
                if (i < baseCards)
                {
                    StartCoroutine(scrollCards[i].GetComponent<ScrollCardCell>().DistributeBaseCard(num2));
                }
            }

            yield return new WaitForSeconds(1.5f);

            // Restarts the countdown from the capped total; each full pack takes maxcards and the
            // last pack shows only the remainder. A total of 15 gives pack 0 full, pack 1 full,
            // then pack 0 with 3 cards, leaving totalBaseCards at 0.
            totalBaseCards = baseCards;
            int n = 0;
            while (totalBaseCards > 0)
            {
                if (totalBaseCards > maxcards)
                {
                    totalBaseCards -= maxcards;
                    cardPacks[n].SetActive(true);
                    GameManager.getInstance().soundManager.PlaySound(ESoundEffect.cards_travel);
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    cardPacks[n].GetComponent<CardsAnimator>().EnableCards(totalBaseCards);
                    totalBaseCards = 0;
                    cardPacks[n].SetActive(true);
                    // The row's card objects are destroyed with the final pack;
                    // StartCardsAnimation clears the list afterwards.
                    foreach (var item in scrollCards)
                    {
                        Destroy(item);
                    }
                    GameManager.getInstance().soundManager.PlaySound(ESoundEffect.cards_travel);
                    yield return new WaitForSeconds(0.5f);
                }
                n++;
                if (n > 1)
                {
                    n = 0;
                }
            }
        }
    }
}

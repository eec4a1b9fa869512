using DG.Tweening;
using frame8.ScrollRectItemsAdapter.GridExample;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
#if NEW_INPUT_SYSTEM
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
#else
using UnityEngine.EventSystems;
#endif
using static ContestManager;

public class MyTeamController : PaniniBase
{
    #region Public Attributes

    public string user_id;
    public string team_id;

    public GameObject running_back1;
    public GameObject running_back2;
    public GameObject wide_receiver2;
    public GameObject wide_receiver1;
    public GameObject quarter_back;
    public GameObject tight_end;
    public GameObject kicker;
    public GameObject flex;
    public GameObject defense;


    public List<GameObject> allPositionObjects;
    public List<GameObject> toUpdatePositions;
    public List<Card> items;
    public List<Dictionary<string, string>> playerPositions = new List<Dictionary<string, string>>();
    public List<Card> selectedPosCards = new List<Card>();
    public GameObject contesCardsObject;
    public GameObject flexObject;
    public GameObject getMorePacks;
    public Animator udpateButton;
    public Text postionDrag;
    public Text timerText;
    public ContestCardsTable contestCardsScroll;
    private List<string> allIds;
    public GameObject topOnPostion;
    public List<Card> allEligibleCards;
    public string tagName;
    public string tagName_sub;
    public GameObject NoContests;
    #endregion
    private FilterBody filterBody = new FilterBody();
    private string keyword = string.Empty;
    private CommonFilterAndSort handler;
    private TopPanel topPanel;

    //removed cards ids
    public List<int> removedCards = new List<int>();
    public List<int> teamIds = new List<int>();
    public List<int> playedteamIds = new List<int>();
    private string preTab = string.Empty;
    private bool isCalling = false;
    private bool getOnce = false;

    #region Private Attributes
    private GameObject preposObject;
    #endregion

    #region Helper Attributes
    public List<string> eligiblePos = new List<string>();
    private string contest_id = string.Empty;
    private string season_id = string.Empty;
    private JSONObject teamDetailsObject = new JSONObject();
    #endregion


    #region Attributes
    public GameObject noContest;
    public GameObject noCardsText;
    #endregion

    #region Time Remaining
    TimeSpan ts;
    int hours;
    int minutes;
    int seconds;

    #endregion


    #region LifeCycle methods

    override protected void Start()
    {
        base.Start();
        contestCardsScroll = contesCardsObject.GetComponent<ContestCardsTable>();

        var topFilters = (GameObject)Instantiate(UnityEngine.Resources.Load("Prefabs/Filters/CommonFiltersPanel"), transform, false);
        topFilters.transform.localPosition = new Vector3(0, -1768, 0);
        handler = topFilters.GetComponent<CommonFilterAndSort>();
        handler.filterApply += OnApplyFilter;
        handler.SetType(FilterType.Contest, -1768, false);
    }

    protected override void OnDestroy()
    {
        if (handler != null)
        {
            handler.filterApply -= OnApplyFilter;
        }
        base.OnDestroy();
    }

    public void showFlexOptionsAlert(Toggle tScr)
    {
        flexObject.SetActive(tScr.isOn);
    }

    #endregion


    #region Search methods

    public void OnApplyFilter(FilterBody body)
    {
        filterBody = body;
        DelayedSearch();
    }

    public void OnSearchWithFilterEnter(string value)
    {
        if (allEligibleCards == null) return;
        keyword = value.TrimStart();
        filterBody.attributes.keyword = keyword;
        if (handler.canShow == true)
        {
            var key = keyword.Length;
            if (key == 3 || key == 0)
            {
                DelayedSearch();
            }
            else if (key > 3)
            {
                CancelInvoke("DelayedSearch");
                Invoke("DelayedSearch", 0.75f);
            }
        }
    }

    void DelayedSearch()
    {
        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        isCalling = true;
        GameManager.getInstance().apiHandler.getAllEligibleCardsNew(filterBody, true, tagName_sub, "0", contest_id, (bool isSuccess, List<Card> data) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (this != null)
                {
                    if (isSuccess)
                    {
                        preTab = tagName_sub;
                        allEligibleCards = data;
                        filterCards();
                        isCalling = false;
                        if (data.Count <= 0)
                        {
                            Invoke("removeAlertAfterDelay", 1.0f);
                        }
                    }
                    else
                    {
                        Invoke("removeAlertAfterDelay", 1.0f);
                        isCalling = false;
                    }
                }
            });

        });
    }

    void getAllEligibleCards()
    {
        if (contest_id.Length > 0 && tagName_sub.Length > 0 && preTab != tagName_sub)
        {
            isCalling = true;
            GameManager.getInstance().apiHandler.getAllEligibleCardsNew(filterBody, true, tagName_sub, "0", contest_id, (bool isSuccess, List<Card> data) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (this != null)
                    {
                        if (isSuccess)
                        {
                            preTab = tagName_sub;
                            allEligibleCards = data;
                            filterCards();
                            isCalling = false;
                            if (data.Count <= 0)
                            {
                                Invoke("removeAlertAfterDelay", 1.0f);
                            }
                        }
                        else
                        {
                            Invoke("removeAlertAfterDelay", 1.0f);
                            isCalling = false;
                        }
                    }
                });

            });
        }
        else
        {
            Invoke("removeAlertAfterDelay", 1.0f);
            isCalling = false;
        }
    }

    void removeAlertAfterDelay()
    {
        isCalling = false;
        GameManager.getInstance().stopLoadingSpinner();
    }
    #endregion

    #region Filter Methods

    public void setTagName(GameObject posObject)
    {
        if (isCalling == true)
        {
            return;
        }
        if (preposObject != null && preposObject == posObject)
        {
            return;
        }
        preposObject = posObject;
        if (topOnPostion != null)
        {
            topOnPostion.SetActive(false);
        }
        var fieldCard = posObject.GetComponent<ContestFieldCard>();
        if (fieldCard != null)
        {
            if (fieldCard.isLocked_Status == true)
            {
                fieldCard.OnSelectCardInfo();
                return;
            }
        }
        items = allEligibleCards;
        if (items == null || items.Count <= 0)
        {
            items = new List<Card>();
        }
        showHIglightedImage(posObject);
        tagName = posObject.name;
        Toggle tScr = posObject.GetComponent<Toggle>();
        if (tScr != null && tScr.isOn == false)
        {
            return;
        }

        tagName_sub = tagName;
        string subName = String.Empty;

        if (tagName == "WR12")
        {
            showHIglightedImage(flex);
            tagName = "flex";
            subName = "wide_receiver2";
        }
        else if (tagName == "RB12")
        {
            tagName = "flex";

            showHIglightedImage(flex);
            subName = "running_back2";
        }
        else if (tagName == "FelxTight")
        {
            tagName = "flex";

            showHIglightedImage(flex);
            subName = "tight_end";
        }


        getAllEligibleCardsPostions(tagName_sub);
        selectedPosCards.Clear();
        if (subName.Length > 0)
        {
            tagName_sub = subName;
        }
        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);

        Invoke("getAllEligibleCards", 1.0f);
    }

    #endregion

    #region Positions methods

    void udpatePositionText(string position)
    {
        string fixStr = "Drag and drop player card for";
        string endstring = fixStr + " " + position + " position";
        postionDrag.text = endstring;
    }

    public void filterCards()
    {
        ContestManager screenObj = gameObject.transform.parent.gameObject.GetComponent<ContestManager>();

        items = allEligibleCards;
        selectedPosCards.Clear();
        foreach (var card in items)
        {
            if (removedCards.Contains(card.plyrId) == false)
            {

                if (teamIds.Contains(card.tmId) == false)
                {
                    if (selectedPosCards.Contains(card) == false)
                    {
                        selectedPosCards.Add(card as Card);
                    }
                }
            }
        }

        if (selectedPosCards.Count > 0)
        {
            if (screenObj.hasContest == false)
            {
                getMorePacks.gameObject.SetActive(true);
                noContest.SetActive(true);
                noCardsText.SetActive(false);

            }
            else
            {
                getMorePacks.gameObject.SetActive(false);
                if (selectedPosCards.Count > 0)
                {
                    contesCardsObject.SetActive(true);
                    contesCardsObject.GetComponent<ContestCardsTable>().SetData(selectedPosCards, true);
                    contesCardsObject.GetComponent<ContestCardsTable>().Refresh();
                    handler.canShow = true;
                }
            }
        }
        else
        {
            getMorePacks.gameObject.SetActive(true);
            if (screenObj.hasContest == false)
            {
                if (noContest != null)
                {
                    noContest.SetActive(true);
                }
                if (noCardsText != null)
                {
                    noCardsText.SetActive(false);
                }


            }
            else
            {
                if (noCardsText != null)
                {
                    noCardsText.SetActive(true);
                }
                if (noContest != null)
                {
                    noContest.SetActive(false);
                }

            }

            showHIglightedImage(null);

        }
        if (items.Count < 0)
        {
            getMorePacks.gameObject.SetActive(true);
            showHIglightedImage(null);
        }
        GameManager.getInstance().stopLoadingSpinner();
    }

    public void RemainingTime()
    {
        ts = gameObject.transform.parent.gameObject.GetComponent<ContestManager>().scheduleTime;
        ts = ts.Subtract(TimeSpan.FromSeconds(1));
        if (gameObject.activeInHierarchy)
        {
            timerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
            if (IsInvoking("countDown"))
            {
                CancelInvoke("countDown");
            }
            seconds = ts.Seconds; minutes = ts.Minutes; hours = (int)ts.TotalHours;
            InvokeRepeating("countDown", 0f, 1f);
        }
    }

    private void countDown()
    {
        seconds--;
        if (seconds < 0)
        {
            if (minutes > 0)
            {
                minutes--;
                seconds = 59;
            }
            else
            {
                if (hours > 0)
                {
                    hours--;
                    minutes = 59;
                    seconds = 59;
                }
            }
            if (hours <= 0 && minutes <= 0 && seconds < 0)
            {
                CancelInvoke("countDown");
                NoContests.SetActive(false);
                return;
            }
        }
        timerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
    }

    #endregion

    #region Helper methods

    public List<string> getAllEligibleCardsPostions(string posString)
    {
        eligiblePos.Clear();
        if (tagName_sub == "WR12")
        {
            eligiblePos.Add("flex");
            udpatePositionText("FLEX");
        }
        else if (tagName_sub == "RB12")
        {
            eligiblePos.Add("flex");
            udpatePositionText("FLEX");
        }
        else if (tagName_sub == "FelxTight")
        {
            eligiblePos.Add("flex");
            udpatePositionText("FLEX");
        }
        else if (tagName_sub == "running_back1")
        {
            udpatePositionText("RB");
            eligiblePos.Add("running_back1");
            running_back1.GetComponent<ContestFieldCard>().selec_Bg.gameObject.SetActive(true);
        }
        else if (tagName == "running_back2")
        {
            udpatePositionText("RB");
            eligiblePos.Add("running_back2");

            running_back2.GetComponent<ContestFieldCard>().selec_Bg.gameObject.SetActive(true);
        }
        else if (tagName_sub == "wide_receiver1")
        {
            eligiblePos.Add("wide_receiver1");
            wide_receiver1.GetComponent<ContestFieldCard>().selec_Bg.gameObject.SetActive(true);
            udpatePositionText("WR");
        }
        else if (tagName == "wide_receiver2")
        {
            eligiblePos.Add("wide_receiver2");
            wide_receiver2.GetComponent<ContestFieldCard>().selec_Bg.gameObject.SetActive(true);
            udpatePositionText("WR");
        }
        else if (tagName_sub == "quarter_back")
        {
            eligiblePos.Add("quarter_back");
            udpatePositionText("QB");
            quarter_back.GetComponent<ContestFieldCard>().selec_Bg.gameObject.SetActive(true);
        }
        else if (tagName_sub == "kicker")
        {
            eligiblePos.Add("kicker");
            udpatePositionText("K");
            kicker.GetComponent<ContestFieldCard>().selec_Bg.gameObject.SetActive(true);
        }
        else if (tagName_sub == "defense")
        {
            eligiblePos.Add("defense");
            udpatePositionText("D");
            defense.GetComponent<ContestFieldCard>().selec_Bg.gameObject.SetActive(true);
        }
        else if (tagName_sub == "tight_end")
        {
            eligiblePos.Add("tight_end");
            udpatePositionText("TE");
            tight_end.GetComponent<ContestFieldCard>().selec_Bg.gameObject.SetActive(true);
        }
        return eligiblePos;


    }

    public void goToStore()
    {
        LoadView(ScreenId.Store, "StorePanel", "STORE");
    }

    private void LoadView(ScreenId viewID, string prefabPath, string title, bool isAutoScrollTextNeeded = false, bool deleteFilterPanel = true)
    {
        var Dict = new Dictionary<string, object>
        {
            {"VisitThrough", "ClickOnContest" }
        };
        AnalyticsManager.FireAnalyticsEvent("VisitStore", Dict);
        postionDrag.text = string.Empty;
        if (GameManager.getInstance().isTeamUpdated)
        {
            List<string> buttonstext = new List<string> { LocalizationManager.Instance.GetText("Ok").ToUpper(), LocalizationManager.Instance.GetText("keyCancel").ToUpper() };
            UIManager.Instance.alertViewController.CreateAlert(LocalizationManager.Instance.GetText("UpdateTeam").ToUpper(), "Oops..you forgot to save your team. Tap on the update button.", AlertType.Confirmation, buttonstext, (bool isOkButtonPressed) =>
            {
                if (isOkButtonPressed == false)
                {
                    GameManager.getInstance().storeDriven = "ClickOnContest";
                    OnBuyContestPacks();
                }
            });
        }
        else
        {
            GameManager.getInstance().storeDriven = "ClickOnContest";
            OnBuyContestPacks();
        }

    }

    private void OnBuyContestPacks()
    {
        GameManager.getInstance().ShowPopUp();
    }


    #endregion
    void OnEnable()
    {
        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        contest_id = PlayerPrefs.GetString("contest_id");
        if (NoContests != null)
        {
            NoContests.SetActive(false);
        }
        season_id = PlayerPrefs.GetString("season_id");
        ContestManager screenObj = gameObject.transform.parent.gameObject.GetComponent<ContestManager>();
        if (screenObj != null && screenObj.hasContest)
        {

            contest_id = PlayerPrefs.GetString("contest_id");
            season_id = PlayerPrefs.GetString("season_id");
            if (getOnce == false)
            {

                Invoke("getuserTeam", 1.0f);
            }
            else
            {
                contestCardsScroll.Refresh();
                GameManager.getInstance().stopLoadingSpinner();
            }


        }
        else
        {
            if (NoContests != null)
            {
                NoContests.SetActive(true);

                RemainingTime();
            }
            GameManager.getInstance().stopLoadingSpinner();
        }

        topPanel = FindObjectOfType<TopPanel>();
        if (topPanel != null)
        {
            topPanel.searchInputField.text = string.Empty;
            topPanel.searchInputField.gameObject.SetActive(true);
            topPanel.str_SearchString = LocalizationManager.Instance.GetText("SearchCard").ToUpper();
            topPanel.SearchTextEnter += OnSearchWithFilterEnter;
        }
    }

    void OnDisable()
    {
        if (IsInvoking("countDown"))
        {
            CancelInvoke("countDown");
        }
        if (topPanel != null)
        {
            topPanel.SearchTextEnter -= OnSearchWithFilterEnter;
        }
    }

    void getuserTeam()
    {
        getOnce = true;
        getTeam(false);
    }


    public void createandUpdateTeam()
    {
        bool wasTeamUpdated = GameManager.getInstance().isTeamUpdated;
        GameManager.getInstance().isTeamUpdated = false;
        contest_id = PlayerPrefs.GetString("contest_id");
        season_id = PlayerPrefs.GetString("season_id");
        UserDetailsResponseModel userDetailsModel = GameManager.getInstance().dataHandler.GetLatestUserDetails();
        if (userDetailsModel != null)
        {
            teamDetailsObject.AddField("user_nick_name", userDetailsModel.nick_name);
            teamDetailsObject.AddField("user_image_url", userDetailsModel.profile_picture);
        }
        if (udpateButton != null)
        {
            udpateButton.gameObject.GetComponent<Button>().interactable = false;
        }
        if (contest_id.Length > 0 && season_id.Length > 0)
        {
            teamDetailsObject.AddField("contest_id", contest_id);
            teamDetailsObject.AddField("season_id", season_id);
            GameManager.getInstance().apiHandler.createTeam(teamDetailsObject, true, (bool isSuccess, createTeamID data) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (this != null)
                    {
                        if (isSuccess)
                        {

                            var isNewRegistration = false;
                            var eventValues = new Dictionary<string, string>
                            {
                                { "af_team", "1" }
                            };
                            AppsFlyer.trackRichEvent("contest_team_added", eventValues);
                            if (team_id.Length <= 0)
                            {
                                isNewRegistration = true;

                                var Dict = new Dictionary<string, object>
                                {
                                    {"ContestId", contest_id }
                                };
                                AnalyticsManager.FireAnalyticsEvent("ContestParticipation", Dict);
                            }
                            if (data.team_id != null)
                            {
                                team_id = (data.team_id).ToString();
                                PlayerPrefs.SetString("team_id", team_id);
                                getTeam(false);

                                if (isNewRegistration == false)
                                {
                                    var Dict = new Dictionary<string, object>
                                    {
                                        {"ContestId", contest_id }
                                    };
                                    AnalyticsManager.FireAnalyticsEvent("ContestUpdation", Dict);
                                }

                                if (teamDetailsObject != null && teamDetailsObject.list.Count <= 0 && team_id != null && team_id.Length > 0)
                                {
                                    var Dict = new Dictionary<string, object>
                                    {
                                        {"ContestId", contest_id }
                                    };
                                    AnalyticsManager.FireAnalyticsEvent("QuitFromContest", Dict);
                                }
                            }
                        }
                        else
                        {
                            GameManager.getInstance().isTeamUpdated = wasTeamUpdated;
                            if (udpateButton != null)
                            {
                                udpateButton.gameObject.GetComponent<Button>().interactable = true;
                            }
                        }
                    }
                });
            });
        }
    }

    private void checkAndRemoveusedCards(Card card_Contest)
    {
        if (removedCards.Contains(card_Contest.plyrId) == false)
        {
            removedCards.Add(card_Contest.plyrId);
        }
    }

    public void showHIglightedImage(GameObject posObject)
    {
        running_back1.GetComponent<ContestFieldCard>().selec_Bg.transform.gameObject.SetActive(false);
        running_back2.GetComponent<ContestFieldCard>().selec_Bg.transform.gameObject.SetActive(false);
        wide_receiver2.GetComponent<ContestFieldCard>().selec_Bg.transform.gameObject.SetActive(false);
        wide_receiver1.GetComponent<ContestFieldCard>().selec_Bg.transform.gameObject.SetActive(false);
        quarter_back.GetComponent<ContestFieldCard>().selec_Bg.transform.gameObject.SetActive(false);
        tight_end.GetComponent<ContestFieldCard>().selec_Bg.transform.gameObject.SetActive(false);
        kicker.GetComponent<ContestFieldCard>().selec_Bg.transform.gameObject.SetActive(false);
        flex.GetComponent<ContestFieldCard>().selec_Bg.transform.gameObject.SetActive(false);
        defense.GetComponent<ContestFieldCard>().selec_Bg.transform.gameObject.SetActive(false);
        if (posObject != null)
        {
            ContestFieldCard card = posObject.GetComponent<ContestFieldCard>();
            if (card != null)
            {
                card.selec_Bg.transform.gameObject.SetActive(true);
            }
        }
    }

    public void lockCards(bool toFilter = false)
    {

        if (running_back1.GetComponent<ContestFieldCard>().item != null && teamIds.Contains(running_back1.GetComponent<ContestFieldCard>().item.tmId))
        {
            running_back1.GetComponent<ContestFieldCard>().lockPlayerCard();
        }
        if (running_back2.GetComponent<ContestFieldCard>().item != null && teamIds.Contains(running_back2.GetComponent<ContestFieldCard>().item.tmId))
        {
            running_back2.GetComponent<ContestFieldCard>().lockPlayerCard();
        }
        if (wide_receiver2.GetComponent<ContestFieldCard>().item != null && teamIds.Contains(wide_receiver2.GetComponent<ContestFieldCard>().item.tmId))
        {
            wide_receiver2.GetComponent<ContestFieldCard>().lockPlayerCard();
        }
        if (wide_receiver1.GetComponent<ContestFieldCard>().item != null && teamIds.Contains(wide_receiver1.GetComponent<ContestFieldCard>().item.tmId))
        {

            wide_receiver1.GetComponent<ContestFieldCard>().lockPlayerCard();
        }
        if (quarter_back.GetComponent<ContestFieldCard>().item != null && teamIds.Contains(quarter_back.GetComponent<ContestFieldCard>().item.tmId))
        {
            quarter_back.GetComponent<ContestFieldCard>().lockPlayerCard();
        }
        if (tight_end.GetComponent<ContestFieldCard>().item != null && teamIds.Contains(tight_end.GetComponent<ContestFieldCard>().item.tmId))
        {
            tight_end.GetComponent<ContestFieldCard>().lockPlayerCard();
        }
        if (kicker.GetComponent<ContestFieldCard>().item != null && teamIds.Contains(kicker.GetComponent<ContestFieldCard>().item.tmId))
        {
            kicker.GetComponent<ContestFieldCard>().lockPlayerCard();
        }
        if (flex.GetComponent<ContestFieldCard>().item != null && teamIds.Contains(flex.GetComponent<ContestFieldCard>().item.tmId))
        {
            flex.GetComponent<ContestFieldCard>().lockPlayerCard();
        }
        if (defense.GetComponent<ContestFieldCard>().item != null && teamIds.Contains(defense.GetComponent<ContestFieldCard>().item.tmId))
        {
            defense.GetComponent<ContestFieldCard>().lockPlayerCard();
        }
        if (toFilter)
        {
            filterCards();
        }
    }

    bool lockCard = false;
    public void getTeam(bool refreshLock = false)
    {
        GameManager.getInstance().apiHandler.getcreatedTeam(true, team_id, (bool isSuccess, ContestTeam data) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (this != null)
                {
                    if (isSuccess && data.team_id != null && data.team_id.Length > 0)
                    {
                        GameManager.getInstance().stopLoadingSpinner();

                        team_id = data.team_id;
                        if (data.quarter_back.plyrPos != null)
                        {
                            lockCard = data.quarter_back.locked;
                            var item = data.quarter_back;
                            if (teamIds.Contains(data.quarter_back.tmId))
                            {
                                lockCard = true;
                            }

                            quarter_back.GetComponent<ContestFieldCard>().SetFieldCardData(item, lockCard, refreshLock, true);
                            tagName = quarter_back.name;
                            setPositionData(item);
                            checkAndRemoveusedCards(item);
                        }
                        else
                        {
                            quarter_back.GetComponent<ContestFieldCard>().userTeamCard = false;
                        }


                        if (data.running_back1.plyrPos != null)
                        {
                            lockCard = data.running_back1.locked;
                            if (teamIds.Contains(data.running_back1.tmId))
                            {
                                lockCard = true;
                            }
                            var item = data.running_back1;
                            running_back1.GetComponent<ContestFieldCard>().SetFieldCardData((item), lockCard, refreshLock, true);
                            tagName = running_back1.name;
                            setPositionData(item);
                            checkAndRemoveusedCards(item);
                        }
                        else
                        {
                            running_back1.GetComponent<ContestFieldCard>().userTeamCard = false;
                        }



                        if (data.running_back2.plyrPos != null)
                        {
                            lockCard = data.running_back2.locked;
                            if (teamIds.Contains(data.running_back2.tmId))
                            {
                                lockCard = true;
                            }
                            var item = data.running_back2;
                            running_back2.GetComponent<ContestFieldCard>().SetFieldCardData(item, lockCard, refreshLock, true);
                            tagName = running_back2.name;
                            setPositionData(item);
                            checkAndRemoveusedCards(item);
                        }
                        else
                        {
                            running_back2.GetComponent<ContestFieldCard>().userTeamCard = false;
                        }



                        if (data.wide_receiver1.plyrPos != null)
                        {
                            lockCard = data.wide_receiver1.locked;
                            if (teamIds.Contains(data.wide_receiver1.tmId))
                            {
                                lockCard = true;
                            }
                            var item = data.wide_receiver1;
                            wide_receiver1.GetComponent<ContestFieldCard>().SetFieldCardData(item, lockCard, refreshLock, true);
                            tagName = wide_receiver1.name;
                            setPositionData(item);
                            checkAndRemoveusedCards(item);
                        }
                        else
                        {
                            wide_receiver1.GetComponent<ContestFieldCard>().userTeamCard = false;
                        }


                        if (data.wide_receiver2.plyrPos != null)
                        {
                            lockCard = data.wide_receiver2.locked;
                            if (teamIds.Contains(data.wide_receiver2.tmId))
                            {
                                lockCard = true;
                            }
                            var item = data.wide_receiver2;
                            wide_receiver2.GetComponent<ContestFieldCard>().SetFieldCardData(item, lockCard, refreshLock, true);
                            tagName = wide_receiver2.name;
                            setPositionData(item);
                            checkAndRemoveusedCards(item);
                        }
                        else
                        {
                            wide_receiver2.GetComponent<ContestFieldCard>().userTeamCard = false;
                        }


                        if (data.tight_end.plyrPos != null)
                        {
                            lockCard = data.tight_end.locked;
                            if (teamIds.Contains(data.tight_end.tmId))
                            {
                                lockCard = true;
                            }
                            var item = data.tight_end;
                            tight_end.GetComponent<ContestFieldCard>().SetFieldCardData(item, lockCard, refreshLock, true);
                            tagName = tight_end.name;
                            setPositionData(item);
                            checkAndRemoveusedCards(item);
                        }
                        else
                        {
                            tight_end.GetComponent<ContestFieldCard>().userTeamCard = false;
                        }


                        if (data.kicker.plyrPos != null)
                        {
                            lockCard = data.kicker.locked;
                            if (teamIds.Contains(data.kicker.tmId))
                            {
                                lockCard = true;
                            }
                            var item = data.kicker;
                            kicker.GetComponent<ContestFieldCard>().SetFieldCardData(item, lockCard, refreshLock, true);
                            tagName = kicker.name;
                            setPositionData(item);
                            checkAndRemoveusedCards(item);
                        }
                        else
                        {
                            kicker.GetComponent<ContestFieldCard>().userTeamCard = false;
                        }


                        if (data.flex.plyrPos != null)
                        {
                            lockCard = data.flex.locked;
                            if (teamIds.Contains(data.flex.tmId))
                            {
                                lockCard = true;
                            }
                            var item = data.flex;
                            flex.GetComponent<ContestFieldCard>().SetFieldCardData(item, lockCard, refreshLock, true);
                            tagName = flex.name;
                            setPositionData(item);
                            checkAndRemoveusedCards(item);
                        }
                        else
                        {
                            flex.GetComponent<ContestFieldCard>().userTeamCard = false;
                        }




                        if (data.defense.plyrPos != null)
                        {
                            lockCard = data.defense.locked;
                            if (teamIds.Contains(data.defense.tmId))
                            {
                                lockCard = true;
                            }
                            var item = data.defense;
                            defense.GetComponent<ContestFieldCard>().SetFieldCardData(item, lockCard, refreshLock, true);
                            tagName = defense.name;
                            setPositionData(item);
                            checkAndRemoveusedCards(item);
                        }
                        else
                        {
                            defense.GetComponent<ContestFieldCard>().userTeamCard = false;
                        }

                        lockCards();
                    }
                    else
                    {
                        GameManager.getInstance().stopLoadingSpinner();

                        team_id = string.Empty;
                    }
                }
            });

        });
    }

    public void UpdateCreatedTeam(GameObject aSelectedObj, Card fieldCard)
    {
        var selectedObjCard = aSelectedObj.GetComponent<ContestFieldCard>();
        selectedObjCard.dataObject.SetActive(false);
        selectedObjCard.SetFieldCardData(fieldCard, false, false);
    }

    public void setPositionData(Card item, bool playAnim = false, string posNmae = null)
    {

        if (posNmae != null)
        {
            posNmae = tagName;
        }
        addTeamPlayerPosition(item, tagName);

        if (playAnim == true)
        {
            udpateButton.gameObject.GetComponent<Button>().interactable = true;
        }
    }

    public string getPositoinString(string playerPosition)
    {
        var permission = string.Empty;
        switch (playerPosition)
        {
            case "running_back1":
                permission = "FB,FB/RB,H/B,H/B/T,HB,RB,RB/ST,RB";
                break;
            case "running_back2":
                permission = "FB,FB/RB,H/B,H/B/T,HB,RB,RB/ST,RB";
                break;
            case "wide_receiver1":
                permission = "WR,WR/CB,WR/KR,WR/PR,WR/RB,WR/RS";
                break;
            case "quarter_back":
                permission = "QB";
                break;
            case "tight_end":
                permission = "TE,TE/DT,TE/FB,TE/LS,TEW";
                break;
            case "wide_receiver2":
                permission = "WR,WR/CB,WR/KR,WR/PR,WR/RB,WR/RS";
                break;
            case "kicker":
                permission = "K";
                break;
            case "flex":
                permission = "FB,FB/RB,H/B,H/B/T,HB,RB,RB/ST,RB/,WR,WR/CB,WR/KR,WR/PR,WR/RB,WR/RS,TE,TE/DT,TE/FB,TE/LS,TEW";
                break;
            case "defense":
                permission = "CB,CB/RS,CB/S,DB,DE,DE/LB,DL,DT,FS,ILB,LB,LB/DE,MLB,OLB,RS,S,SS";
                break;
            default: break;
        }
        return permission;
    }



    public void addTeamPlayerPosition(Card playerPosData, string playerPosition)
    {
        var playerPos = new JSONObject();
        playerPos.AddField("c_id", playerPosData.c_id);
        playerPos.AddField("cmId", playerPosData.cmId);
        playerPos.AddField("plyrPos", playerPosData.plyrPos);
        playerPos.AddField("thmb_img", playerPosData.thmb_img.ToString());
        playerPos.AddField("tmId", playerPosData.tmId);
        playerPos.AddField("mulplr", playerPosData.mulplr);
        playerPos.AddField("plyrId", playerPosData.plyrId);
        playerPos.AddField("nm", playerPosData.nm);
        playerPos.AddField("speed", playerPosData.speed);
        playerPos.AddField("skl", playerPosData.skl);
        playerPos.AddField("pow", playerPosData.pow);
        playerPos.AddField("powRank", playerPosData.powRank);
        playerPos.AddField("strn", playerPosData.strn);
        playerPos.AddField("hnds", playerPosData.hnds);
        playerPos.AddField("tmNm", playerPosData.tmNm);
        playerPos.AddField("sNo", playerPosData.sNo);
        playerPos.AddField("lmt", playerPosData.lmt);
        playerPos.AddField("img", playerPosData.img);
        playerPos.AddField("player_first_name", playerPosData.player_first_name);
        playerPos.AddField("player_last_name", playerPosData.player_last_name);
        var addedon = playerPosData.added_on.ToString();
        playerPos.AddField("added_on", addedon);
        var player_name = playerPosData.player_first_name + playerPosData.player_last_name;
        if (player_name.Length > 0)
        {
            playerPos.AddField("player_name", player_name);
        }

        if (teamDetailsObject.HasField(playerPosition))
        {
            teamDetailsObject.RemoveField(playerPosition);
        }
        if (teamDetailsObject.HasField(playerPosition) == false)
        {
            teamDetailsObject.AddField(playerPosition, playerPos);
        }

    }


    public void removeCardFromPos(string posString, Card removedCard)
    {
        if (teamDetailsObject.HasField(posString))
        {
            teamDetailsObject.RemoveField(posString);
        }

        bool isContains = false;
        foreach (var card in allEligibleCards)
        {
            if (card.c_id.Equals(removedCard.CardId))
            {
                isContains = true;
                break;
            }
        }

        if (!isContains)
        {
            allEligibleCards.Add(removedCard);
        }
    }

}

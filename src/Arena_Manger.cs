/*
 * Drives the arena feature's screen flow. It requests region, state, arena, leaderboard and owned
 * or lost arena data through nativeAPIHandler, parses each JSON response with JsonUtility, builds
 * UI cells from prefabs and moves ArenaUimanger between ArenaUiState screens. A typical path runs
 * from the region map (LoadMap) to a region's states (ListOfStates), then a state's arenas
 * (GetAllArenas), then locking an arena, picking cards, starting a battle and submitting its
 * rounds. Shared fields such as selectedRegion, selectedArena, currentWarId and Pullbackareanaid
 * carry choices from one request to the next, so later calls depend on earlier ones having set
 * them. Tutorial mode, checked through arenatutorial, swaps in fixed data or tutorial endpoints at
 * several steps, and lifecycle hooks send a release request for a held arena when the app pauses
 * during card selection or the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Extensions;
using frame8.ScrollRectItemsAdapter.GridExample;
using UnityEngine.Playables;
using UnityEngine.Events;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
/// <summary>
/// Arena manger.
/// 
/// Manger class for Arena battle
/// handle user flow for arena
/// </summary>
public class Arena_Manger : MonoBehaviour
{
    /// <summary>
    /// Folder under the temporary cache where region map images are saved; Init sets it and creates
    /// the folder if it is missing.
    /// </summary>
    string mapimagespath;
    /// <summary>
    /// Progress along the mapmove curve used by Update. The pan only runs while this is below 4, so
    /// the starting value of 5 leaves the map still until pantime is set lower.
    /// </summary>
    public float pantime = 5.0f;
    public ArenaUimanger Uimanger;
    public static class UiState { public const ArenaUiState Screen1D3D = ArenaUiState.LandingPage; }
    /// <summary>
    /// Static handle set in Awake and cleared in OnDestroy; several response callbacks reach the
    /// live manager through it.
    /// </summary>
    public static Arena_Manger instance;
    public ArenaLoadView arenaLoadView;
    /// <summary>
    /// Region id chosen on the map. A value of 0 makes ListOfStates open the arena list instead of
    /// requesting states.
    /// </summary>
    public int selectedRegion = 0;
    /// <summary>
    /// Holds the server state id, not the dropdown index; GetAllArenas writes it after translating
    /// the index through statesDropdownkeys.
    /// </summary>
    public int selectedState = 0;
    public string selectedZone = string.Empty;
    /// <summary>
    /// Arena id placed into the lock, create, submit, release and quit URLs. At 0, ReleaseAreana
    /// and QuitBattle send nothing.
    /// </summary>
    public int selectedArena = 0;
    int currentSelectedCountry = 0;
    /// <summary>
    /// War id from a successful create request, sent back with the round results in
    /// UpdateBattleResult.
    /// </summary>
    int currentWarId = 0;
    public string selectedarenaname;
    public string searchCity;
    public string selectedStateName;
    #region Game Hand Refrences
    [Header("Hand Ref")]
    public Transform mapParent;
    public GameObject mapObject;
    public Dropdown dropdown;
    public GameObject leaderBoardCell;
    public Transform leaderBoardContent;
    public Transform stateLeaderBoardContent;
    public PackBattle packbattle;
    public GameObject newsObject;
    public GameObject noDataOwned;
    public GameObject noDataLost;
    public Transform newsContent;
    public GameObject myarenaCell;
    public Transform myarenacontent;
    public Transform myareanaLostContent;
    public ScrollRect mapscroll;
    public Transform oppoentContent;
    public Arena_Tuorial arenatutorial;

    public ScrollRect map;
    public Image myarenalogo;
    public Image[] teamlogos;
    public GraphicRaycaster[] maincanvas;
    public Text myareanateams;
    public Animator dropdownanim;
    public GameObject albumcard;
    /// <summary>
    /// Tint applied to the badge of cells in the lost arena list built by MyarenaDataView.
    /// </summary>
    private Color32 lostColor = new Color32(242, 218, 149, 255);
    GameManager gameManager;
    /// <summary>
    /// Maps a dropdown option index to a server state id; it is rebuilt on every ListOfStates
    /// response.
    /// </summary>
    Hashtable statesDropdownkeys;
    public TradeCreateViewController cardselection;
    public AudioSource commonAudioSource;
    public ScrollSizeFitter mapScrollFitter;
    public Arena_Views arenaViews;
    public APIHandlerNativeAndroid nativeAPIHandler;
    #endregion
    /// <summary>
    /// Compared with loadedmapcount by ISmapLoaded; it starts at -1 so the check is false until a
    /// map has been built.
    /// </summary>
    int mapcount = -1;
    int loadedmapcount = 0;
    public bool loadmapasyc = false;
    public bool loadingreagion = false;
    /// <summary>
    /// start is sent as the page number and end as the page size in both MyarenaDataView requests.
    /// </summary>
    int start = 0;
    int end = 2000;
    public Image[] myArenaCards;
    public Text myarenaTeamName;
    public Text myarenaStateName;

    /// <summary>
    /// Arena id remembered by GetPullBackDetails and used later for the pull-back request in
    /// PullMycards.
    /// </summary>
    public string Pullbackareanaid;
    public PullBackDetails pullBackDetails;
    public bool showPullBackButton = true;
	/// <summary>
	/// Curve that turns pantime into the map's horizontal normalized scroll position in Update.
	/// </summary>
	public AnimationCurve mapmove;
	/// <summary>
	/// Sets the static instance, adds a non-looping AudioSource and caches the native API handler.
	/// GameManager must already exist when this component wakes, because it is read here.
	/// </summary>
	private void Awake()
	{
        Uimanger = GetComponent<ArenaUimanger>();
        instance = this;
        commonAudioSource = gameObject.AddComponent<AudioSource>();
        commonAudioSource.loop = false;
        nativeAPIHandler = GameManager.getInstance().apiHandler.nativeAPIHandler;
    }
    /// <summary>
    /// Creates the map image cache folder, requests the region map, plays the arena start sound and
    /// refreshes the revive card count. It also fills the gameManager field that GetMapData,
    /// ListOfContries, UpdateBattleResult, PullMycards and LockAreana read, so it must run before
    /// them.
    /// </summary>
    public void Init()
    {
        gameManager = GameManager.getInstance();
        mapimagespath = Application.temporaryCachePath + "/Mapdata";
        if (!Directory.Exists(mapimagespath))
        {
            Directory.CreateDirectory(mapimagespath);
        }
        GetMapData();
        AudioClip clip = Resources.Load<AudioClip>("Audio/sfx_blitz_arena_start");
        ATSoundManager.Instance.PlaySound(null, clip, false, 0.0f);
        arenaViews.ReviveCardCount();
    }

    /// <summary>
    /// Before the first LoadMap the counters are -1 and 0, so this returns false. LoadMap resets
    /// both to 0, and from then on they are equal and it returns true.
    /// </summary>
    public bool ISmapLoaded()
    {
        if (mapcount == loadedmapcount)
            return true;
        return false;
    }

    /// <summary>
    /// Rebuilds the region map. Old children are destroyed, then one mapObject is created per
    /// region, with its name, team name, team logo and map image filled in and both of its buttons
    /// wired to OnSelectRegion.
    /// </summary>
    private void LoadMap(Maps map, bool loadImages = true)
    {
        mapcount = 0;
        loadedmapcount = 0;
        mapParent.DestroyAllChild();
        for (int i = 0; i < map.data.Count; i++)
        {
            GameObject obj = Instantiate(mapObject, mapParent, false);
            GameObject logo = obj.transform.Find("BackGround/Transparent_Image/TeamHolder/Team_Icon").gameObject;
            GameObject mapImage = obj.transform.Find("BackGround/Transparent_Image/Country_IconPanel/Team_Icon").gameObject;
            GameObject regionNameText = obj.transform.Find("BackGround/Transparent_Image/Country_Text").gameObject;
            GameObject regionTeam = obj.transform.Find("BackGround/Transparent_Image/Country_IconPanel/TeamName_Text").gameObject;
            // The cell is named after the lower-case region name so OnSelectRegion can find it
            // again with the same lower-casing.
            obj.name = map.data[i].r_name.ToLower();
            string filename = Path.GetFileName(map.data[i].img);
            regionTeam.GetComponent<Text>().text = map.data[i].r_name;
            // This lookup runs at once, while map.data[i] still refers to the current region.
            regionNameText.GetComponent<Text>().text = GameManager.getInstance().allTeams.Find(x => x.id == map.data[i].team_id).name;
            GameManager.getInstance().GetTeamLogo(map.data[i].team_id.ToString(), (Sprite sprite) =>
           {
               if (sprite != null && logo != null)
               {
                   logo.GetComponent<Image>().sprite = sprite;
               }
           });
            Button button = obj.transform.Find("BackGround").gameObject.GetComponent<Button>();
            Button battleButton = obj.transform.Find("BackGround/Transparent_Image/BattleButton").gameObject.GetComponent<Button>();
            // The logo object is renamed to the region id.
            logo.gameObject.name = map.data[i].r_id.ToString();
            // The map image is cached under mapimagespath as a file named after the last segment
            // of its URL. The callback fires later, so it checks that obj still exists before
            // touching the cell.
            GameManager.getInstance().DownloadFile(map.data[i].img, mapimagespath, filename, QueuePriority.Medium, null, (Sprite sprite) =>
              {
                  if (sprite != null && obj != null)
                  {
                      mapImage.GetComponent<Image>().sprite = sprite;
                      mapImage.SetActive(true);
                      logo.transform.SetAsLastSibling();
                      // After LoadMap both counters are 0, so when loadmapasyc is set the first
                      // image to arrive switches to the Map state and stops the spinner. Clearing
                      // the flag makes this happen once per load.
                      if (mapcount == loadedmapcount && loadmapasyc)
                      {
                          Uimanger.SetState(ArenaUiState.Map);
                          GameManager.getInstance().stopLoadingSpinner();
                          loadmapasyc = false;
                      }
                  }
              });
            // Per-iteration copies, so each listener keeps its own region. Capturing i instead
            // would give every button the value i has after the loop ends.
            int id = map.data[i].r_id;
            string regionName = map.data[i].r_name;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                OnSelectRegion(id, regionName);
            });
            battleButton.onClick.RemoveAllListeners();
            battleButton.onClick.AddListener(() =>
            {
                OnSelectRegion(id, regionName);
            });
        }
        // Once the regions are built, every image in teamlogos gets the current user's team logo.
        for (int i = 0; i < teamlogos.Length; i++)
        {
            LoadTeamLogo(teamlogos[i], GameManager.getInstance().dataHandler.GetLatestUserDetails().team_id);
        }
    }
    /// <summary>
    /// Handles a region tap. The loadingreagion flag rejects further taps until a ListOfStates
    /// response clears it. It plays the region's Map animation, stores the zone name and id, and
    /// schedules ListOfStates for one second later.
    /// </summary>
    void OnSelectRegion(int id, string regionName)
    {
        if (loadingreagion)
            return;
        loadingreagion = true;

        if (mapParent.transform.Find(regionName.ToLower()))
        {
            mapParent.transform.Find(regionName.ToLower()).Find("Map").GetComponent<Animator>().SetTrigger("play");
        }
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        selectedZone = regionName;
        selectedRegion = id;
        // Invoke finds the method by its name string, so renaming ListOfStates means changing this
        // string as well.
        Invoke("ListOfStates", 1.0f);
        AudioClip clip = Resources.Load<AudioClip>("Audio/sfx_select_arena");
        ATSoundManager.Instance.PlaySound(null, clip, false, 0.0f);
    }
    /// <summary>
    /// This method to clear data
    /// 
    ///  when user goback from the screen clear the data
    /// </summary>
    public void RemovePreviousData()
    {
        Uimanger.RemovePreviousData();
    }

    /// <summary>
    /// This method to get map data
    /// 
    /// get arena map data
    /// </summary>
    public void GetMapData(bool loadImages = true)
    {
        // Requests the region list and passes it to LoadMap. It does nothing while
        // UIManager.Instance is null. With loadImages false no spinner is started, which is how
        // the silent refresh after a battle or pull-back calls it. A parse failure falls back to
        // the landing page.
        if (UIManager.Instance == null)
            return;
        if (loadImages)
            gameManager.startLoadingSpinner(UIManager.Instance.UINatigationController.topPanel.transform);
        string url = Arena_confic.Instance.LIST_OF_REGIONS;
        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
        nativeAPIHandler.Get(url, headerType, headers, true, response =>
        {

            try
            {
                Maps data = JsonUtility.FromJson<Maps>(response);
                LoadMap(data, loadImages);
                gameManager.stopLoadingSpinner();
            }
            catch (Exception e)
            {
                Uimanger.SetState(ArenaUiState.LandingPage);
                gameManager.stopLoadingSpinner();
            }
        });
    }
    /// <summary>
    /// Fills the news ticker with one cell per entry in a_owners: the team logo, the player name in
    /// capitals, a localized line built from "Controls", the arena name and "Stadium", and the
    /// player image from the Cards cache. Old cells are removed before the request, and auto-scroll
    /// starts only after every cell is added. A failed parse leaves the ticker empty.
    /// </summary>
    [ContextMenu("landing page")]
    public void LandingPage()
    {
        string url = Arena_confic.Instance.LANDING_PAGE;
        newsContent.DestroyAllChild();
        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
        nativeAPIHandler.Get(url, headerType, headers, true, response =>
        {
            try
            {
                ArenaLandingPageData data = JsonUtility.FromJson<ArenaLandingPageData>(response);
                for (int i = 0; i < data.data.a_owners.Count; i++)
                {
                    GameObject obj = Instantiate(newsObject, newsContent, false);
                    LoadTeamLogo(obj.transform.Find("Team_BG/TeamMask/TeamIcon").GetComponent<Image>(), data.data.a_owners[i].team_id.ToString());
                    obj.transform.Find("PlayerName").GetComponent<Text>().text = data.data.a_owners[i].u_name.ToUpper();
                    obj.transform.Find("WonMsg").GetComponent<Text>().text = LocalizationManager.Instance.GetText("Controls").ToUpper() + " " + data.data.a_owners[i].a_name.ToUpper() + " " + LocalizationManager.Instance.GetText("Stadium").ToUpper();
                    string filename = Path.GetFileName(data.data.a_owners[i].u_image);
                    GameManager.getInstance().DownloadFile(data.data.a_owners[i].u_image, Application.temporaryCachePath + "/Cards", filename, QueuePriority.Medium, null, (Sprite sprite) =>
                   {
                       if (sprite != null && obj != null)
                       {
                           obj.transform.Find("PlayerMask/PlayerIcon").GetComponent<Image>().sprite = sprite;
                       }
                   });
                }
                newsContent.GetComponent<NewsAutoscroll>().StartAutoScroll();
            }
            catch (Exception e)
            {
            }
        });
    }
    /// <summary>
    /// Fetches a team logo through GameManager and assigns it when it arrives; a null sprite leaves
    /// the image unchanged.
    /// </summary>
    void LoadTeamLogo(Image m, string teamid)
    {
        GameManager.getInstance().GetTeamLogo(teamid, (Sprite sprite) =>
         {
             if (sprite != null)
             {
                 m.sprite = sprite;
             }
         });
    }
    /// <summary>
    /// Takes the first country's c_id as the current country and reloads the map. An empty list
    /// throws on data[0], and the catch only stops the spinner.
    /// </summary>
    [ContextMenu("ListOfContries")]
    public void ListOfContries()
    {
        gameManager.startLoadingSpinner(UIManager.Instance.UINatigationController.topPanel.transform);
        string url = Arena_confic.Instance.LIST_OF_CONTRIES;
        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
        nativeAPIHandler.Get(url, headerType, headers, true, response =>
        {

            try
            {
                Coutries data = JsonUtility.FromJson<Coutries>(response);
                currentSelectedCountry = data.data[0].c_id;
                GetMapData();
                gameManager.stopLoadingSpinner();
            }
            catch (Exception e)
            {
                gameManager.stopLoadingSpinner();
            }
        });
    }
    [ContextMenu("ListOfRegions")]
    public void ListOfRegions()
	{
        string url = Arena_confic.Instance.LIST_OF_REGIONS;
        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
        nativeAPIHandler.Get(url, headerType, headers, true, response =>
        {

        });
    }
    /// <summary>
    /// With region 0 it skips the request and opens the arena list. Otherwise the zone view is
    /// shown at once, with its leaderboard cleared, while the states load.
    /// </summary>
    public void ListOfStates()
    {
        if (selectedRegion == 0)
        {
            Uimanger.SetState(ArenaUiState.MyArenaList);
            return;
        }
        GameManager.getInstance().startLoadingSpinner(GameObject.Find("TopCanvas").transform);
        string url = Arena_confic.Instance.LIST_OF_STATES;
        // The URL template carries a ^ marker that is replaced with the id; the other endpoints in
        // this class use the same convention.
        url = url.Replace("^", selectedRegion.ToString());
        Utils.DestroyAllchild(stateLeaderBoardContent);
        stateLeaderBoardContent.DestroyAllChild();
        Uimanger.SetState(ArenaUiState.ZoneView);
        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
        // Listeners are detached before the options are rebuilt, so resetting value to 0 in the
        // callback does not also fire LoadStatedata.
        dropdown.onValueChanged.RemoveAllListeners();
        nativeAPIHandler.Get(url, headerType, headers, true, response =>
        {
            GameManager.getInstance().stopLoadingSpinner();
            States data = null;
            statesDropdownkeys = new Hashtable();
            try
            {
                data = JsonUtility.FromJson<States>(response);
                dropdown.ClearOptions();
                dropdown.value = 0;
                List<Dropdown.OptionData> states = new List<Dropdown.OptionData>();
                for (int i = 0; i < data.data.Count; i++)
                {
                    Dropdown.OptionData option = new Dropdown.OptionData();
                    option.text = data.data[i].s_name;
                    states.Add(option);
                 
                    // Records the dropdown index against the server id. For example, index 0 maps
                    // to the first state's s_id. GetAllArenas reads this table to turn an index
                    // back into an id.
                    statesDropdownkeys.Add(i,data.data[i].s_id);
                }
				instance.dropdown.ClearOptions();
                dropdown.captionText.text = data.data[0].s_id.ToString();
                dropdown.AddOptions(states);
                instance.dropdown.value = 0;
                // Loads the first state directly, then attaches the listener so that later picks
                // call LoadStatedata with the chosen index.
                arenaLoadView.LoadStatedata(0);
                dropdown.onValueChanged.AddListener(arenaLoadView.LoadStatedata);
            }
            catch (Exception e)
            {
            }
            // This runs after the try, so a failed parse still lets the user pick another region.
            loadingreagion = false;
        });
    }
    /// <summary>
    /// Loads a state's arenas and, in parallel, the leaderboard of the selected region. Both
    /// responses stop the spinner.
    /// </summary>
    [ContextMenu("RegionsArena")]
    public void GetAllArenas(int stateId, int _start, int _end, Action<bool, List<AreanaContent>> action, string searchKey = "")
    {
        GameManager.getInstance().startLoadingSpinner(GameObject.Find("TopCanvas").transform);
        // stateId arrives as a dropdown index and is translated through statesDropdownkeys, so
        // ListOfStates must have filled that table first.
        stateId = int.Parse(statesDropdownkeys[stateId].ToString());
        
        dropdown.Hide();
        selectedState = stateId;
        string url = string.Empty;
        // Without a search key the list is paged, with _start as the page and _end as the size.
        // With a key the paging is dropped and the list is filtered by arena name.
        if (string.IsNullOrEmpty(searchKey))
        {
            url = Arena_confic.Instance.LIST_OF_ARENAS + "?page=" + _start + "&size=" + _end;
        }
        else
        {
            url = Arena_confic.Instance.LIST_OF_ARENAS + "?a_name=" + searchKey;

        }
        url = url.Replace("^", selectedState.ToString());
        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
        nativeAPIHandler.Get(url, headerType, headers, true, response =>
        {
            Areans data = JsonUtility.FromJson<Areans>(response);
            try
            {
                // In the tutorial the server's list is replaced by one fixed arena. Random.Range
                // on ints excludes the upper bound, so avg_p_rank falls between 50 and 99.
                if (arenatutorial.ShowTutorial())
                {
                    AreanaContent content = new AreanaContent();
                    content.a_id = 30;
                    content.a_name = "NORTHFIELD";
                    content.o_user_name = "ADMIN";
                    content.c_team_id = 34;
                    content.in_progress = false;
                    content.is_owner = false;
                    content.avg_p_rank = 0 + UnityEngine.Random.Range(50, 100);
                    data.data.content.Clear();
                    data.data.content.Add(content);
                }
                // The caller's action receives the arenas, then the tutorial moves on to its arena
                // selection step.
                action.Invoke(true, data.data.content);
                arenatutorial.ShowTutorial(Arena_Tuorial.AreanaTutorialState.SelectAreana);
            }
            catch (Exception e)
            {
                Uimanger.SetState(ArenaUiState.LandingPage);
            }
            dropdown.Hide();
            GameManager.getInstance().stopLoadingSpinner();
        });

        // The leaderboard here is keyed by selectedRegion, not by the state.
        url = Arena_confic.Instance.RegionLevelLeaderBoard;
        url = url.Replace("^", selectedRegion.ToString());
        stateLeaderBoardContent.DestroyAllChild();
        nativeAPIHandler.Get(url, headerType, headers, true, response =>
        {
            try
            {
                LeaderBoard data = JsonUtility.FromJson<LeaderBoard>(response);
                Uimanger.LoadLeaderBoard(stateLeaderBoardContent, data);

            }
            catch (Exception e)
            {
            }
            GameManager.getInstance().stopLoadingSpinner();
        });
    }

	[ContextMenu("Createbattle")]
	public void Createbattle()
	{
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        string url = Arena_confic.Instance.SUBMIT_WAR;
        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
        nativeAPIHandler.Get(url, headerType, headers, true, response =>
        {
		});
    }

    /// <summary>
    /// Loads one held arena's details and card thumbnails for the My Arena view, and keeps arena_id
    /// for PullMycards. Every card slot is reset to the default image first, so thumbnails from a
    /// previously opened arena are not shown. The view state is set right after the request is
    /// sent, before any response arrives.
    /// </summary>
    public void GetPullBackDetails(string arena_id, bool showbutton=true)
    {
        showPullBackButton = showbutton;
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        string url = Arena_confic.Instance.PULL_BACK_DETAILS;
        url = url.Replace("^", arena_id.ToString());
        Pullbackareanaid = arena_id;
        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
        for (int i = 0; i < myArenaCards.Length; i++)
        {
            myArenaCards[i].sprite = packbattle.defaultImage;
        }
        nativeAPIHandler.Get(url, headerType, headers, true, response =>
        {
            Uimanger.isarenaloading = false;
            int j = 0;
            try
            {
                pullBackDetails = null;
                pullBackDetails = JsonUtility.FromJson<PullBackDetails>(response);
                selectedarenaname = pullBackDetails.data.a_name;
                myarenaTeamName.text = pullBackDetails.data.a_name;
                myarenaStateName.text = pullBackDetails.data.s_name;
                // Card i goes to slot j, which advances in step with i. c1 and _index are
                // per-iteration copies, so each button and each download callback targets its own
                // card and slot.
                for (int i = 0; i < pullBackDetails.data.cards.Count; i++)
                {
                    Card c1 = pullBackDetails.data.cards[i];
                    myArenaCards[j].GetComponent<Button>().onClick.RemoveAllListeners();
                    myArenaCards[j].GetComponent<Button>().onClick.AddListener(()=> { ShowBigcard(c1); });
                    string filename = Path.GetFileName(pullBackDetails.data.cards[i].thmb_img);
                    int _index = j;
                    GameManager.getInstance().DownloadFile(pullBackDetails.data.cards[i].thmb_img, Application.temporaryCachePath + "/Cards", filename, QueuePriority.Medium, null, (Sprite sprite) =>
                    {
                        if (sprite != null)
                            myArenaCards[_index].sprite = sprite;
                    });
                    j++;
                }
                // A status other than 200 sends the user back to the landing page, after the slots
                // have been filled.
                if (pullBackDetails.status != 200)
                {
                    Uimanger.SetState(ArenaUiState.LandingPage);
                }
            }
            catch (Exception e)
            {
            }
            Uimanger.isarenaloading = false;
        });
        Uimanger.SetState(ArenaUiState.MyArenaView);
    }

    /// <summary>
    /// Opens a big card view over TopCanvas, centred at the origin. haveIt is set to true on the
    /// passed card before SetData is called.
    /// </summary>
    public void ShowBigcard(Card c)
    {
        GameObject g = Instantiate(albumcard, GameObject.Find("TopCanvas").transform, false);
        g.transform.localPosition = Vector3.zero;
        c.haveIt = true;
        g.GetComponent<BigCardView>().SetData(c, false, true);
    }

    /// <summary>
    /// Returns to a recorded screen. LandingPage and Map are shown directly. ZoneView requests the
    /// states again if a zone was chosen, otherwise it goes to the landing page. The world
    /// leaderboard also returns to the landing page, CardSelect is rebuilt through LoadCardScreen,
    /// and any other state is shown as it is.
    /// </summary>
    public void SetPrevousState(ArenaUiState previousState)
    {
        switch (previousState)
        {
            case ArenaUiState.LandingPage:
            case ArenaUiState.Map:
                Uimanger.SetState(previousState);
                break;

            case ArenaUiState.ZoneView:

                if (selectedZone != string.Empty)
                    ListOfStates();
                else
                    Uimanger.SetState(ArenaUiState.LandingPage);
                break;
            case ArenaUiState.WordLeaderboard:
                Uimanger.SetState(ArenaUiState.LandingPage);
                break;
            case ArenaUiState.CardSelect:
                Uimanger.LoadCardScreen();
                break;
            default:
                Uimanger.SetState(previousState);
                break;
        }
    }

    /// <summary>
    /// Clears and reloads the world leaderboard. The screen switches only if parsing succeeds,
    /// while the spinner stops either way.
    /// </summary>
    public void LoadWorldLeaderBoard()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        GameManager.getInstance().startLoadingSpinner(GameObject.Find("TopCanvas").transform);
        string url = Arena_confic.Instance.WorldLeaderBoard;
        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
        Utils.DestroyAllchild(leaderBoardContent);
        nativeAPIHandler.Get(url, headerType, headers, true, response =>
        {

            try
            {
                LeaderBoard data = JsonUtility.FromJson<LeaderBoard>(response);
                Uimanger.LoadLeaderBoard(leaderBoardContent, data);
                Uimanger.SetState(ArenaUiState.WordLeaderboard);

            }
            catch (Exception e)
            {
            }
            GameManager.getInstance().stopLoadingSpinner();
        });
    }

    /// <summary>
    /// this method to show the user owned cards and lost cards 
    /// </summary>
    public void MyarenaDataView()
    {
        // Sends two requests at once, one for OWNED and one for LOST arenas, each with page=start
        // (0) and size=end (2000), and fills the two lists separately. The responses can arrive in
        // either order. Each one toggles its own empty marker and sets the MyArenaList state, but
        // only the lost list response stops the spinner.
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        string url = Arena_confic.Instance.GET_MY_ARENAS;
        GameManager.getInstance().startLoadingSpinner(GameObject.Find("TopCanvas").transform);
        url = url + "?status=" + "OWNED" + "&size=" + end + "&page=" + start;
        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
        myarenacontent.DestroyAllChild();
        myareanaLostContent.DestroyAllChild();
        nativeAPIHandler.Get(url, headerType, headers, true, response =>
        {
            try
            {

                Areans data = JsonUtility.FromJson<Areans>(response);
                // Cleared again inside the callback, so cells added by the response to an earlier
                // call are removed before this list is built.
                myarenacontent.DestroyAllChild();
                if (data.data.content.Count == 0)
                {
                    noDataOwned.SetActive(true);
                }
                else
                {
                    noDataOwned.SetActive(false);
                }
                for (int i = 0; i < data.data.content.Count; i++)
                {
                    GameObject obj = Instantiate(myarenaCell, myarenacontent, false);
                    obj.transform.Find("ArenaName").GetComponent<Text>().text = data.data.content[i].a_name;
                    obj.transform.Find("statename").GetComponent<Text>().text = data.data.content[i].s_name;
                    obj.transform.Find("zonename").GetComponent<Text>().text = data.data.content[i].r_name;
                    
                    obj.transform.Find("OwnedImage/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("owned").ToUpper();
                    // Arenas with a battle in progress show the busy text and hide the owned
                    // badge.
                    if (data.data.content[i].in_progress)
                    {
                        obj.transform.Find("BattleBusyText").gameObject.SetActive(true);
                        obj.transform.Find("OwnedImage").gameObject.SetActive(false);
                    }
                    string id = data.data.content[i].a_id.ToString();
                    // Tapping an owned arena opens its pull-back details; id is a per-iteration
                    // copy.
                    obj.GetComponent<Button>().onClick.AddListener(() =>
                 {
                     GetPullBackDetails(id);
                 });
                }
                if (data.data.content.Count == 0)
                {
                    myareanateams.text = LocalizationManager.Instance.GetText("NoStadiums").ToUpper();
                }
                else
                {
                    // For example, three arenas give "3 " followed by the localized module name in
                    // capitals and a trailing space.
                    myareanateams.text = data.data.content.Count.ToString() + " " + LocalizationManager.Instance.GetText("ModuleName").ToUpper() + " ";
                }
                Uimanger.SetState(ArenaUiState.MyArenaList);

            }
            catch (Exception e)
            {
            }
        });


        url = Arena_confic.Instance.GET_MY_ARENAS;
        url = url + "?status=" + "LOST" + "&size=" + end + "&page=" + start;

        nativeAPIHandler.Get(url, headerType, headers, true, response =>
         {
             try
             {
                 
                 Areans data = JsonUtility.FromJson<Areans>(response);
                 if (data.data.content.Count == 0)
                 {
                     noDataLost.SetActive(true);
                 }
                 else
                 {
                     noDataLost.SetActive(false);
                 }
                 for (int i = 0; i < data.data.content.Count; i++)
                 {
                     GameObject obj = Instantiate(myarenaCell, myareanaLostContent, false);
                     obj.transform.Find("ArenaName").GetComponent<Text>().text = data.data.content[i].a_name;
                     obj.transform.Find("statename").GetComponent<Text>().text = data.data.content[i].s_name;
                     obj.transform.Find("zonename").GetComponent<Text>().text = data.data.content[i].r_name;
                     // Lost cells reuse the same prefab, tinted with lostColor and labelled with
                     // the localized Avenge text.
                     obj.transform.Find("OwnedImage").gameObject.GetComponent<Image>().color = lostColor;
                     obj.transform.Find("OwnedImage/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("Avenge").ToUpper();
                     if (data.data.content[i].in_progress)
                     {
                         obj.transform.Find("BattleBusyText").gameObject.SetActive(true);
                         obj.transform.Find("OwnedImage").gameObject.SetActive(false);
                     }
                     int id = data.data.content[i].a_id;
                     string name = data.data.content[i].a_name;
                     // Tapping a lost arena hands its id and name to Uimanger, with ownedSelected
                     // set to false.
                     obj.GetComponent<Button>().onClick.AddListener(() =>
                     {
                         bool ownedSelected=false;
                         Uimanger.OnselectedArena(id,ownedSelected,name);
                     });
                 }
                 Uimanger.SetState(ArenaUiState.MyArenaList);
                 GameManager.getInstance().stopLoadingSpinner();

             }
             catch (Exception e)
             {
             }
         });
    }
    /// <summary>
    /// This method to create battle with selected cards
    /// 
    /// send the user selected cards to pack battle
    /// </summary>
    /// <param name="battleCards">users selected card</param>
    public void CreateBattleScreen(List<Card> battleCards)
    {
        // Starts a battle on selectedArena with the given cards. The request body is built from
        // the latest user details and the card ids, serialized, and posted. The same JSON string
        // is passed to GetHeaders, so the headers are built from the exact body that is sent.
        UserDetailsResponseModel user = GameManager.getInstance().dataHandler.GetLatestUserDetails();
        InitiateArenaBattle battle = new InitiateArenaBattle();
        battle.a_id = selectedArena;
        battle.c_fav_team_id = user.team_id;
        battle.c_profile_image = user.profile_picture;
        battle.c_user_name = user.nick_name;
        for (int i = 0; i < battleCards.Count; i++)
        {
            battle.card_ids.Add(battleCards[i].c_id);
        }
        string s = JsonUtility.ToJson(battle);
        GameManager.getInstance().startLoadingSpinner(GameObject.Find("TopCanvas").transform);

        string url = Arena_confic.Instance.CreateBattle;
        url = url.Replace("^", selectedArena.ToString());
        // In the tutorial, the tutorial battle endpoint replaces the arena URL.
        if (arenatutorial.ShowTutorial())
        {
            url = Arena_confic.Instance.PACKBATTLETUTORIAL;
        }

        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, s);
        nativeAPIHandler.Post(url, s, headerType, headers, true, response =>
        {
            try
            {
                ArenaBattle data = JsonUtility.FromJson<ArenaBattle>(response);
                // On 200 the war id is kept for UpdateBattleResult, the pack battle starts with
                // the chosen cards, and an analytics event records the state, zone and stadium.
                // Any other status shows the server message, and OK returns to the map.
                if (data.status == 200)
                {
                    currentWarId = data.data.war_id;
                    packbattle.Init(battleCards, data);
                    Uimanger.SetState(ArenaUiState.BattleView);
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    dict.Add("State", selectedStateName);
                    dict.Add("Zone", selectedZone);
                    dict.Add("Stadium", selectedarenaname);
                    AnalyticsManager.FireAnalyticsEvent("StartStadiumBattle", dict);
                }
                else
                {
                    AlertModel alertModel = new AlertModel();
                    alertModel.alertType = AlertType.Information;
                    alertModel.description = data.message;
                    alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
                    alertModel.buttonTapped = (bool isYesButtonPressed) =>
                    {
                        if (isYesButtonPressed)
                        {
                            Uimanger.SetState(ArenaUiState.Map);
                        }
                    };
                    alertModel.title = selectedarenaname;
                    alertModel.path = "Prefabs/Alerts/AlertView";
                    UIManager.Instance.alertViewController.CreateAlert(alertModel);
                }
                GameManager.getInstance().stopLoadingSpinner();

            }
            catch (Exception e)
            {
            }
        });
    }
    /// <summary>
    /// Update battle results after the round is done in the uimanger side.
    /// Send competed details to back end
    /// </summary>
    /// <param name="details"></param>
    public void UpdateBattleResult(WarDetails details)
    {
        // Posts the rounds of a finished battle. In the tutorial nothing is sent: the summary
        // shows with zeros and won set to true, and the tutorial is marked complete. Otherwise
        // currentWarId from CreateBattleScreen identifies the war, so a successful create must
        // come first.
        string msg;
        if (arenatutorial.ShowTutorial())
        {
            msg = LocalizationManager.Instance.GetText("TutorialCompleted").ToUpper();
            Uimanger.BattleSummary(details, msg, 0, 0, true);
            arenatutorial.TutorialComple();
            return;
        }

       gameManager.startLoadingSpinner(UIManager.Instance.UINatigationController.topPanel.transform);
        SubmitWar submit = new SubmitWar(currentWarId);
        // Each round becomes one entry holding both card ids and the two formatted parameters,
        // kept in round order.
        for (int i = 0; i < details.rounds.Count; i++)
        {
            AreanaBattleCard cards = new AreanaBattleCard();
            cards.c_card_id = details.rounds[i].playerCard.c_id;
            cards.o_card_id = details.rounds[i].opponentCard.c_id;
            cards.param1 = Utils.GetCardParamterFormatedString(details.rounds[i].parameter_1);
            cards.param2 = Utils.GetCardParamterFormatedString(details.rounds[i].parameter_2);
            submit.battle_cards.Add(cards);
        }
        string submitParse = JsonUtility.ToJson(submit);
        string url = Arena_confic.Instance.SUBMIT_WAR;
        url = url.Replace("^", selectedArena.ToString());
        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, submitParse);
        nativeAPIHandler.Post(url, submitParse, headerType, headers, true, response =>
        {
            try
            {
                ArenaBattleSummary data = JsonUtility.FromJson<ArenaBattleSummary>(response);
                bool wonBattle = true;
                // A 200 status is shown as a won battle and any other status as a loss. The
                // summary also takes the energy time and the server timestamp.
                if (data.status == 200)
                {
                    wonBattle = true;
                }
                else
                {
                    wonBattle = false;
                }
                Uimanger.BattleSummary(details, data.data.msg, data.data.energy_exp_at, data.timestamp, wonBattle);
                GameManager.getInstance().stopLoadingSpinner();
                arenaViews.ReviveCardCount();
            }
            catch (Exception e)
            {
                Debug.Log("exception = " + e);
            }
            // The map is refreshed without a spinner whether or not the response parsed.
            instance.GetMapData(false);
        });
    }

    /// <summary>
    /// Sends the pull-back request for Pullbackareanaid, so GetPullBackDetails must have run first.
    /// The response is read as a LeaderBoard only for its message, which is shown in an alert; OK
    /// reloads the owned and lost lists. The map is then refreshed without a spinner.
    /// </summary>
    void PullMycards()
    {
        gameManager.startLoadingSpinner(UIManager.Instance.UINatigationController.topPanel.transform);
        string url = Arena_confic.Instance.PULL_BACK_CARDS;
        url = url.Replace("^", Pullbackareanaid);
        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
        nativeAPIHandler.Put(url, string.Empty, headerType, headers, true, response =>
        {
            try
            {
                LeaderBoard data = JsonUtility.FromJson<LeaderBoard>(response);
                AlertModel alertModel = new AlertModel();
                alertModel.alertType = AlertType.Information;
                alertModel.description = data.message;
                alertModel.buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
                alertModel.buttonTapped = (bool _isYesButtonPressed) =>
                {
                    if (_isYesButtonPressed)
                    {
                        MyarenaDataView();
                    }
                };
                alertModel.title = selectedarenaname;
                alertModel.path = "Prefabs/Alerts/AlertView";
                UIManager.Instance.alertViewController.CreateAlert(alertModel);
                gameManager.stopLoadingSpinner();
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("StadiumName", instance.selectedarenaname);
                
                AnalyticsManager.FireAnalyticsEvent("StadiumPullBack", dict);
            }
            catch (Exception e)
            {
            }
            instance.GetMapData(false);
        });
    }

    /// <summary>
    /// Asks for confirmation first. The buttons are added as No then Yes, and only the Yes result
    /// runs PullMycards.
    /// </summary>
    public void PullbackMycards()
    {
        AlertModel confirmation = new AlertModel();
        confirmation.alertType = AlertType.Confirmation;
        confirmation.buttonTitles.Add(LocalizationManager.Instance.GetText("No"));
        confirmation.buttonTitles.Add(LocalizationManager.Instance.GetText("Yes"));
        confirmation.buttonTapped = (bool isYesButtonPressed) =>
        {
            if (isYesButtonPressed)
            {
                //1. Pullback cards
                PullMycards();
            }
        };
        confirmation.description = LocalizationManager.Instance.GetText("PullbackCards");
        confirmation.title = LocalizationManager.Instance.GetText("Warning").ToUpper();
        confirmation.path = "Prefabs/Alerts/AlertView";
        UIManager.Instance.alertViewController.CreateAlert(confirmation);

    }
    public void ClearDataTableView()
    {
        arenaLoadView.ClearData();
    }
    /// <summary>
    /// The power-up screen cannot be opened while the tutorial is showing.
    /// </summary>
    public void PowerUpButtonAction()
    {
        if (!arenatutorial.ShowTutorial())
            Uimanger.SetState(ArenaUiState.PowerUpScreen);
    }
    public void ResetMapPos()
    {
    }
    /// <summary>
    /// Pans the map along mapmove only while pantime is below 4 and the tutorial is showing.
    /// pantime grows at half the frame time, so a pan that starts at 0 reaches 4 after 8 seconds
    /// and then stops.
    /// </summary>
    private void Update()
    {
        if (pantime < 4f)
        {
            if (!arenatutorial.ShowTutorial())
                return;

            pantime += Time.deltaTime/2;

            map.horizontalNormalizedPosition = mapmove.Evaluate(pantime);
            
        }
    }
    /// <summary>
    /// Claims selectedArena for the current team before card selection. The tutorial skips the
    /// request: it creates a 120 timer with no callback, opens the card screen and pauses both the
    /// screen's timer and the selection view's timer.
    /// </summary>
    public void LockAreana(int arenaID)
    {
        if (arenatutorial.ShowTutorial())
        {
            gameManager.stopLoadingSpinner();
            if (Uimanger.cardselectionTime != null)
                Uimanger.cardselectionTime.DestroyTime();
            Uimanger.cardselectionTime = Timer.Createtimer(120, null, "tu");
            Uimanger.LoadCardScreen();
            Uimanger.cardselectionTime.Pausetime();
            cardselection.selectTime.Pausetime();
            Uimanger.isarenaloading = false;
            return;
        }

        string url = Arena_confic.Instance.BlockAreana;
        url = url.Replace("^", selectedArena.ToString());
        // The team id is appended directly to the end of the URL, after the ^ replacement.
        url = url + GameManager.getInstance().dataHandler.GetLatestUserDetails().team_id;
        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
        nativeAPIHandler.Put(url, string.Empty, headerType, headers, true, response =>
        {
            Uimanger.isarenaloading = false;
            try
            {
                LockAreana data = JsonUtility.FromJson<LockAreana>(response);
                if (data.status == 200)
                {
                    gameManager.stopLoadingSpinner();
                    if (Uimanger.cardselectionTime != null)
                        Uimanger.cardselectionTime.DestroyTime();
                    // The timer length comes from the two server times. With timestamp 1,000,000
                    // and war_expire_time 1,120,000 the difference is -120,000; divided by 1000 it
                    // is -120, and Abs makes it 120. The timer starts paused and calls
                    // CardSelectionTimeComplete when it runs out.
                    Uimanger.cardselectionTime = Timer.Createtimer(Mathf.Abs((data.timestamp - data.data.war_expire_time) / 1000), CardSelectionTimeComplete, "CardselectTime");
                    Uimanger.cardselectionTime.Pausetime();
                    Uimanger.LoadCardScreen();

                }
                else
                {
                    // Any other status shows the server message, and OK does nothing further.
                    AlertModel confirmation = new AlertModel();
                    confirmation.alertType = AlertType.Information;
                    confirmation.description = data.message;
                    confirmation.buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
                    confirmation.buttonTapped = (bool isYesButtonPressed) =>
                    {
                        if (isYesButtonPressed)
                        {

                        }
                    };
                    confirmation.title = LocalizationManager.Instance.GetText("Alert").ToUpper();
                    confirmation.path = "Prefabs/Alerts/AlertView";
                    UIManager.Instance.alertViewController.CreateAlert(confirmation);
                }
            }
            catch (Exception e)
            {

            }
        });

    }
    /// <summary>
    /// this method to get call if card selection time is over
    /// if the card selection is not greater that given time (2 min)
    /// release the area
    /// </summary>
    public void CardSelectionTimeComplete()
    {
        // On the card selection screen it triggers the top panel's back action and removes an open
        // AlertView clone. On the power-up screen it releases the arena and returns to the zone
        // view.
        if (Uimanger.currentState == ArenaUiState.CardSelect)
        {
            UIManager.Instance.UINatigationController.topPanel.LeftButtonAction();
            Transform alertview = UIManager.Instance.UINatigationController.topPanel.transform.parent.Find("AlertView(Clone)");
            if (alertview != null)
            {
                Destroy(alertview.gameObject);
            }

        }
        if (Uimanger.currentState == ArenaUiState.PowerUpScreen)
        {
            ReleaseAreana();
            Uimanger.SetState(ArenaUiState.ZoneView);
        }

    }
    /// <summary>
    /// on going out of the areana relase the areana to make others to compete
    /// this should gobe back to back end
    /// </summary>
	public void ReleaseAreana()
	{
		// Sends the release request for selectedArena and ignores the response. It does nothing
		// without a GameManager or when selectedArena is 0, so OnDestroy sends nothing when no
		// arena is chosen.
		if (GameManager.getInstance() == null)
			return;


		if (selectedArena == 0)
        {
            return;
        }
        string url = Arena_confic.Instance.ReleaseAreana;
        url = url.Replace("^", selectedArena.ToString());
        string headerType = "application/json";
        Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
        nativeAPIHandler.Put(url, string.Empty, headerType, headers, true, response =>
        {
        });
    }
    /// <summary>
    /// Logs the search text and passes it on to mapScrollFitter.
    /// </summary>
    public void SearchCountry(string searchValue)
    {

        Debug.Log(searchValue);
        mapScrollFitter.SearchCountry(searchValue);
    }

    /// <summary>
    /// Raises the application pause event.
    /// release the arena if the card 
    /// selection application goes in background
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        // Unity calls this with true when the app goes to the background. The arena is released
        // and the timeout handling run only during card selection.
        if (pauseStatus && Uimanger.currentState == ArenaUiState.CardSelect)
        {
            ReleaseAreana();
            CardSelectionTimeComplete();
        }
    }

	/// <summary>
	/// Raises the destroy event.
	/// relase the areana when the object is 
	/// destroyed
	/// </summary>
	void OnDestroy()
	{
        // Releases any held arena, then clears the static instance so callbacks do not reach a
        // destroyed manager.
        ReleaseAreana();
        instance = null;
    }
    /// <summary>
    /// Quits the battle.
    /// </summary>
    public void QuitBattle()
    {
        // Sends the quit request for selectedArena, skipped when it is 0, and refreshes the revive
        // card count once the server answers.
        if (selectedArena != 0)
        {
            string url = Arena_confic.Instance.QUITBATTLE;
            url = url.Replace("^", selectedArena.ToString());

            string headerType = "application/json";
            Dictionary<string, string> headers = GameManager.getInstance().apiHandler.GetHeaders(EHeaderType.Generic, string.Empty);
            nativeAPIHandler.Put(url, string.Empty, headerType, headers, true, response =>
            {
                instance.arenaViews.ReviveCardCount();
            });
        }
    }
}

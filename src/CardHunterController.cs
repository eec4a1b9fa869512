// The game's Card Hunter controller: the state of a Card Hunter visit that the map, the capture
// view, the store and the pop-ups share.
using System.Collections;
using UnityEngine;

/// <summary>
/// One per Card Hunter scene, reached through Instance. It holds the player's cover counts, the
/// venue point and card being captured and the touch state of the map, opens the map when the
/// scene starts and reports the scene loaded.
/// </summary>
public class CardHunterController : MonoBehaviour
{
    public static CardHunterController Instance;

    /// <summary>
    /// Sleeves (base covers) and hard covers (insert covers) the player holds.
    /// </summary>
    [System.NonSerialized]
    public int baseCovers;
    [System.NonSerialized]
    public int insertCovers;

    /// <summary>
    /// The cover the current card takes: a sleeve for a base card, a hard cover for an insert.
    /// </summary>
    [System.NonSerialized]
    public CoverType coverType = CoverType.baseCove;

    /// <summary>
    /// The venue point tapped last, the card locked there and its picture.
    /// </summary>
    [System.NonSerialized]
    public API.CardHunterPoints currentSelctedPoint;
    [System.NonSerialized]
    public LockedCardResponseModel currentSelected;
    [System.NonSerialized]
    public Sprite currentselectedCard;

    /// <summary>
    /// The map of the Map state; it registers itself here when it is created.
    /// </summary>
    [System.NonSerialized]
    public CardHunterMap map;

    /// <summary>
    /// True while a pop-up (the tutorial, a claim) is over the map: the orbit camera ignores
    /// touches then.
    /// </summary>
    [System.NonSerialized]
    public bool canBlockTouches;

    /// <summary>
    /// True while the player moves on the map and no touch has come since.
    /// </summary>
    [System.NonSerialized]
    public bool IsPlayerMoving;

    /// <summary>
    /// True from a venue tap until its panel is open or its card is locked.
    /// </summary>
    [System.NonSerialized]
    public bool venueLoading;

    /// <summary>
    /// Where the tutorial pop-up loads from; it is shown until the player has closed it once.
    /// </summary>
    public string tutorialPath = "Prefabs/CardHunter/CardHunterTutorial";
    private const string TutorialKey = "CardHunterTutorial";

    private CardHunterUiManager uiManager;

    /// <summary>
    /// The screen's UI manager, on the Card Hunter view that the scene handler creates.
    /// </summary>
    public CardHunterUiManager uimanger
    {
        get
        {
            if (uiManager == null)
            {
                uiManager = FindObjectOfType<CardHunterUiManager>();
            }
            return uiManager;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Waits for the Card Hunter view, lets its own Start run and ends the scene transition, then
    /// opens the map, loads the cover counts and shows the tutorial on the first visit.
    /// </summary>
    IEnumerator Start()
    {
        while (uimanger == null)
        {
            yield return null;
        }
        yield return null;
        UIManager.Instance.CurrentView.SceneHandler.OnSceneLoaded();

        // The map is an object of the scene's own: it opens once the transition has ended and this
        // scene is the active one.
        while (GameManager.getInstance().sceneController.Data != null)
        {
            yield return null;
        }
        uimanger.Setstate(CardHunterState.Map);
        UpdateCovers();

        if (string.IsNullOrEmpty(PlayerPrefs.GetString(TutorialKey)))
        {
            GameObject tutorial = Resources.Load<GameObject>(tutorialPath);
            if (tutorial != null)
            {
                Instantiate(tutorial, UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform, false);
                canBlockTouches = true;
            }
        }
    }

    /// <summary>
    /// Reloads the cover counts from the server and shows them on the map's cover buttons.
    /// </summary>
    public void UpdateCovers()
    {
        GameManager.getInstance().apiHandler.GetUserDetails(true, (isSuccess, combo) =>
        {
            if (!isSuccess || combo == null || this == null)
            {
                return;
            }
            baseCovers = combo.b_cvrs;
            insertCovers = combo.i_cvrs;
            ShowCovers();
        });
    }

    /// <summary>
    /// Shows the held cover counts on the map's cover buttons.
    /// </summary>
    public void ShowCovers()
    {
        if (uimanger != null)
        {
            uimanger.baseCoversText.text = baseCovers.ToString();
            uimanger.insertCoversText.text = insertCovers.ToString();
        }
    }

    /// <summary>
    /// Spends one cover of the type on a capture, caught or missed: the count goes down at once, so the
    /// capture view's counter can roll to it, the map shows it, and the server is told.
    /// </summary>
    public void ReduceCover(CoverType type)
    {
        if (type == CoverType.baseCove)
        {
            baseCovers = Mathf.Max(0, baseCovers - 1);
        }
        else if (type == CoverType.insertCover)
        {
            insertCovers = Mathf.Max(0, insertCovers - 1);
        }
        else
        {
            return;
        }
        ShowCovers();
        GameManager.getInstance().apiHandler.ReduceCoversToUser(true, type == CoverType.baseCove ? 0 : 1, (isSuccess, response) => { });
    }

    /// <summary>
    /// A capture can start only at a venue that still has a card for the player, and only within its
    /// radius (at least 100 m) of the player's position on the map. A refused venue ends its loading,
    /// so the next tap is taken.
    /// </summary>
    public bool CanProcedToAR()
    {
        bool canProceed = currentSelctedPoint != null && currentSelctedPoint.issued_cards_count < currentSelctedPoint.limit_per_user
            && map != null && Utils.getDistanceFromLatLonInMetres(map.currentlat, map.currentlan, currentSelctedPoint.geometry.location().x,
                currentSelctedPoint.geometry.location().y) <= Mathf.Max(100, currentSelctedPoint.radius);
        if (!canProceed)
        {
            venueLoading = false;
        }
        return canProceed;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}

// The game's Card Hunter map: the venue points around the player, their markers, and the lock of a
// venue's card before its capture.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on the map canvas that CardHunterUiManager shows in its Map state, beside the "Player"
/// marker that the orbit camera follows. It loads the venue points around the player's position (the
/// phone's location service),
/// puts a marker for each one on the map, opens the venue view when a marker is tapped and locks
/// the venue's card before the capture view opens.
/// </summary>
public class CardHunterMap : MonoBehaviour
{
    /// <summary>
    /// The player's position, in degrees.
    /// </summary>
    public float currentlat;
    public float currentlan;

    /// <summary>
    /// Marker cloned for each venue point, and where the clones go.
    /// </summary>
    public GameObject venueMarker;
    public Transform venueParent;

    /// <summary>
    /// Map units per metre, for placing the markers around the player.
    /// </summary>
    public float unitsPerMetre = 0.1f;

    /// <summary>
    /// Moving the player further than this from the cached position counts as moving.
    /// </summary>
    public float moveThreshold = 1f;

    /// <summary>
    /// True once the venue points have been answered for.
    /// </summary>
    [System.NonSerialized]
    public bool maploaded;

    [System.NonSerialized]
    public List<API.CardHunterPoints> venuePoints = new List<API.CardHunterPoints>();

    private Transform player;
    private Vector3 cachedPlayerPos;
    private const float MetresPerDegree = 111320f;

    void Awake()
    {
        player = transform.Find("Player");
        if (CardHunterController.Instance != null)
        {
            CardHunterController.Instance.map = this;
        }
    }

    /// <summary>
    /// Starts the phone's location service and, once it runs, loads the venues around its position.
    /// With location off there is no position to ask about: the map counts as loaded with no venues.
    /// </summary>
    IEnumerator Start()
    {
        CachePlayerPos();
        Input.location.Start();
        while (Input.location.status == LocationServiceStatus.Initializing)
        {
            yield return null;
        }
        if (Input.location.status != LocationServiceStatus.Running)
        {
            maploaded = true;
            yield break;
        }
        currentlat = Input.location.lastData.latitude;
        currentlan = Input.location.lastData.longitude;
        LoadVenuePoints();
    }

    void Update()
    {
        // The player marker moves with the location updates; a move past the threshold since the
        // last touch lets the camera follow behind the player again.
        if (player != null && CardHunterController.Instance != null
            && Vector3.Distance(player.position, cachedPlayerPos) > moveThreshold)
        {
            CardHunterController.Instance.IsPlayerMoving = true;
        }
    }

    /// <summary>
    /// Keeps the player's current position as the one that later moves are measured from.
    /// </summary>
    public void CachePlayerPos()
    {
        if (player != null)
        {
            cachedPlayerPos = player.position;
        }
    }

    private void LoadVenuePoints()
    {
        GameManager.getInstance().apiHandler.GetFeaturePoints(true, new Vector2(currentlat, currentlan), (isSuccess, canRetry, points) =>
        {
            if (this == null)
            {
                return;
            }
            if (isSuccess && points != null)
            {
                venuePoints = points;
                PlaceVenues();
            }
            maploaded = true;
        });
    }

    /// <summary>
    /// One marker per point, named by the venue id, north up. A venue where the player already
    /// holds limit_per_user cards keeps its marker hidden.
    /// </summary>
    private void PlaceVenues()
    {
        Transform parent = venueParent != null ? venueParent : transform;
        for (int i = 0; i < venuePoints.Count; i++)
        {
            API.CardHunterPoints point = venuePoints[i];
            GameObject marker = Instantiate(venueMarker, parent, false);
            marker.name = point.id;
            if (point.geometry != null && point.geometry.coordinates != null && point.geometry.coordinates.Count >= 2)
            {
                Vector2 location = point.geometry.location();
                float north = (location.x - currentlat) * MetresPerDegree;
                float east = (location.y - currentlan) * MetresPerDegree * Mathf.Cos(currentlat * Mathf.Deg2Rad);
                marker.transform.localPosition = new Vector3(east, 0f, north) * unitsPerMetre;
            }
            point.obj = marker;
            marker.SetActive(point.issued_cards_count < point.limit_per_user);

            Button button = marker.GetComponent<Button>();
            if (button != null)
            {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => OnVenueSelected(point));
            }
        }
    }

    /// <summary>
    /// A tap on a marker. Taps are ignored while the store or a venue panel is open and while
    /// another venue is loading.
    /// </summary>
    private void OnVenueSelected(API.CardHunterPoints point)
    {
        CardHunterController controller = CardHunterController.Instance;
        if (controller == null || controller.venueLoading || controller.uimanger.isStoreOpen)
        {
            return;
        }
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        controller.venueLoading = true;
        controller.currentSelctedPoint = point;

        string icon = string.Empty;
        string title = string.Empty;
        string details = string.Empty;
        if (point.attrbts != null && point.attrbts.pro != null)
        {
            icon = point.attrbts.pro.icon;
            title = point.attrbts.pro.nme.ToUpper();
            details = point.attrbts.pro.ctgry;
        }
        controller.uimanger.ShowVenueView(icon, title, details);
    }

    /// <summary>
    /// Locks the venue's card for the player. The locked card becomes the one to capture, its type
    /// picks the cover (a base card takes a sleeve, an insert a hard cover), and once its picture
    /// is in the capture view opens if the player has a cover of that type.
    /// </summary>
    public void LockCard(string venueId)
    {
        CardHunterController controller = CardHunterController.Instance;
        controller.venueLoading = true;
        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        GameManager.getInstance().apiHandler.LockCard(true, venueId, (isSuccess, lockedCard) =>
        {
            if (this == null || !isSuccess || lockedCard == null || lockedCard.data == null)
            {
                controller.venueLoading = false;
                GameManager.getInstance().stopLoadingSpinner();
                return;
            }
            controller.currentSelected = lockedCard;
            controller.coverType = lockedCard.data.typ == 0 ? CoverType.baseCove : CoverType.insertCover;

            string url = lockedCard.data.ImageURL;
            GameManager.getInstance().DownloadFile(url, Application.temporaryCachePath + "/Cards", Path.GetFileName(url), QueuePriority.High, null, (Sprite sprite) =>
            {
                controller.venueLoading = false;
                GameManager.getInstance().stopLoadingSpinner();
                if (this == null)
                {
                    return;
                }
                controller.currentselectedCard = sprite;
                controller.uimanger.GetCovers(controller.coverType);
            });
        });
    }

    void OnDestroy()
    {
        if (CardHunterController.Instance != null && CardHunterController.Instance.map == this)
        {
            CardHunterController.Instance.map = null;
        }
    }
}

/*
 * Shows one collection entry as a table cell and opens the matching screen when it is tapped. Load
 * stores the entry and shows a bundled icon only for the three built-in entries. Start picks the
 * frame sprite from VIP status. TapAction plays a sound, starts the loading spinner, fires
 * analytics, creates a sub-screen and requests data from apiHandler. Each response is queued onto
 * the main thread, where it fills that sub-screen and stops the spinner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectionCell : TableViewCell
{
    #region Public Variables 

    public GameObject shineObject;
    public List<Image> frameImages;
    public Image iconImage;
    public Sprite regFrameSprite;
    public Sprite vipFrameSprite;
    public Text collectionNameText;

    #endregion 

    /// <summary>
    /// Copied from item.nm in Load. TapAction branches on exact, case-sensitive matches against
    /// "bookMark", "wishList" and "allCards"; any other name opens the group view.
    /// </summary>
    private string collectionName;
    private string imageURL;
    private string id;
    private bool isVIPEnabled;
    private SceneHandler _sceneHandler;
    /// <summary>
    /// Replaced with a new instance on each bookmark or all-cards tap, with only is_L_N set before
    /// it is sent.
    /// </summary>
    private FilterBody filterBody;

    public int index
    {
        get;
        private set;
    }

    public Collection item
    {
        get;
        private set;
    }

    /// <summary>
    /// Sets every image in frameImages to the same sprite, VIP or regular, from the VIP flag read
    /// once at start.
    /// </summary>
    private void Start()
    {
        if (GameManager.getInstance().vipManager.isUserVIPEnabled)
        {
            for (int i = 0; i < frameImages.Count; i++)
            {
                frameImages[i].sprite = vipFrameSprite;
            }
        }
        else
        {
            for (int i = 0; i < frameImages.Count; i++)
            {
                frameImages[i].sprite = regFrameSprite;
            }

        }
    }

    /// <summary>
    /// Must run before TapAction, which reads _sceneHandler, item, collectionName and id, all set
    /// here.
    /// </summary>
    public void Load(Collection item, int index, SceneHandler handler)
    {
        _sceneHandler = handler;
        this.item = item;
        this.index = index;
        collectionName = item.nm;
        imageURL = item.a_img;
        id = item.coll_id;
        // For the built-in entries, a_img is a Resources path. For example, "wishList" carries
        // "Images/Collection/o91" from CollectionView.SetData and loads that sprite. Every other
        // collection hides the icon.
        if (collectionName == "bookMark" || collectionName == "wishList" || collectionName == "allCards")
        {
            iconImage.sprite = Resources.Load<Sprite>(imageURL);
            iconImage.gameObject.SetActive(true);
        }
        else
        {
            iconImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The spinner started here is stopped inside each callback. The one exception is a successful
    /// group request, where CollectionGroupView.SetData stops it.
    /// </summary>
    public void TapAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        GameManager.getInstance().startLoadingSpinner(_sceneHandler.topCanvas.transform);
        AnalyticsManager.FirePage("SubCollections");
        Dictionary<string, object> attributes = new Dictionary<string, object>();
        attributes.Add("CollectionName", item.nm);
        attributes.Add("CollectionId", item.coll_id);
        AnalyticsManager.FireAnalyticsEvent("ChooseCollection", attributes);

        if (collectionName == "bookMark")
        {
            // The panel is created before the request, so it already exists when the queued
            // callback fills it.
            GameObject cardsViewPanel = UIManager.Instance.CreateSubScreen("Prefabs/Album/CardsViewPanel");
            filterBody = new FilterBody();
            filterBody.attributes.is_L_N = false;
            // Passes the bookmark filter and the string arguments "0" and "300" as given. The
            // result arrives through the callback.
            GameManager.getInstance().apiHandler.GetAllBookMarkCard(filterBody, true, "0", "300", (isSuccess, userCardsList) =>
            {
                // The callback body is queued to UnityMainThreadDispatcher so Unity objects are
                // touched from the main thread.
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    // Unity's overloaded equality makes this false once the cell is destroyed. A
                    // late response then only stops the spinner.
                    if (isSuccess && this != null)
                    {
                        // A null list is replaced with an empty one, so the panel still receives a
                        // list when there are no cards.
                        if (userCardsList == null)
                        {
                            userCardsList = new List<Card>();
                        }

                        // Passes null as the first list and collectionName last. The third flag is
                        // true for bookmarks and all cards, and false for the wishlist.
                        cardsViewPanel.GetComponent<CardViewPanel>().SetData(null, userCardsList, true, _sceneHandler, string.Empty, string.Empty, string.Empty, collectionName);
                        GameManager.getInstance().stopLoadingSpinner();
                    }
                    else
                    {
                        GameManager.getInstance().stopLoadingSpinner();
                    }
                });
            });
        }

        else if (collectionName == "wishList")
        {
            GameObject cardsViewPanel = UIManager.Instance.CreateSubScreen("Prefabs/Album/CardsViewPanel");
            // Unlike the bookmark and all-cards branches, the wishlist request sends no FilterBody
            // and passes "150" as its last string argument.
            GameManager.getInstance().apiHandler.GetAllWishlistCard(true, string.Empty, "150", (isSuccess, userCardsList) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (isSuccess && this != null)
                    {
                        if (userCardsList == null)
                        {
                            userCardsList = new List<Card>();
                        }

                        cardsViewPanel.GetComponent<CardViewPanel>().SetData(null, userCardsList, false, _sceneHandler, string.Empty, string.Empty, string.Empty, collectionName);
                        GameManager.getInstance().stopLoadingSpinner();
                    }
                    else
                    {
                        GameManager.getInstance().stopLoadingSpinner();
                    }
                });
            });
        }

        //For All cards button
        else if (collectionName == "allCards")
        {
            GameObject cardsViewPanel = UIManager.Instance.CreateSubScreen("Prefabs/Album/CardsViewPanel");
            filterBody = new FilterBody();
            filterBody.attributes.is_L_N = false;
            // Uses the same filter and string arguments as the bookmark branch, with a different
            // API call.
            GameManager.getInstance().apiHandler.GetAllUserCards(filterBody, true, "0", "300", (isSuccess, userCardsList) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (isSuccess && this != null)
                    {
                        if (userCardsList == null)
                        {
                            userCardsList = new List<Card>();
                        }

                        cardsViewPanel.GetComponent<CardViewPanel>().SetData(null, userCardsList, true, _sceneHandler, string.Empty, string.Empty, string.Empty, collectionName);
                        GameManager.getInstance().stopLoadingSpinner();
                    }
                    else
                    {
                        GameManager.getInstance().stopLoadingSpinner();
                    }
                });
            });


        }
        else
        {
            GameObject collection = UIManager.Instance.CreateSubScreen("Prefabs/Album/CollectionGroupTableView");

            // Requests the groups for this collection's coll_id, stored in id by Load.
            GameManager.getInstance().apiHandler.GetCollectionGroupForCollectionId(true, id, string.Empty, "100", (isSuccess, collectionGroupList) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    // On success the spinner keeps running here; CollectionGroupView.SetData stops
                    // it.
                    if (isSuccess && this != null)
                    {
                        collection.GetComponent<CollectionGroupView>().SetData(collectionGroupList, _sceneHandler);
                    }
                    else
                    {
                        GameManager.getInstance().stopLoadingSpinner();
                    }
                });
            });
        }
    }
}

/*
 * Shows a player's cards for one collection (all cards, bookmarks or wishlist) in a table view.
 * totalItems keeps every fetched card, and items keeps one entry per cmId with card_count and
 * grouped copies set. SetData loads the first list, hooks the top panel's search field and, when
 * sorting is allowed, creates a filter panel. Search text and filter changes then either filter
 * items locally or page through the server 300 cards at a time via APIcall. GameManager bookmark
 * and wishlist events edit the lists in place, tapping a card opens a large view starting at that
 * card, and a horizontal swipe flips every small card under content.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using frame8.ScrollRectItemsAdapter.GridExample;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BookmarkView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Transform content;
    public GameObject noDataObject;    //object to represent no data available
    public Text noDataText;            //object to represent no data available

    /// <summary>
    /// Receives a back-reference in Awake. It is driven by resetting its Data to a single row count
    /// and calling Refresh.
    /// </summary>
    [SerializeField]
    CollectionBookMarkTable tableView;

    /// <summary>
    /// items is the deduplicated list the table shows, one Card per cmId. totalItems keeps every
    /// fetched copy so counts can be recomputed. searchedItems holds the local search result and is
    /// null when no local search is active.
    /// </summary>
    public List<Card> items;
    public List<Card> totalItems;
    public List<Card> searchedItems;

	/// <summary>
	/// _canRemove is false only for the "allCards" collection, where bookmark changes toggle a flag
	/// instead of adding or removing cards.
	/// </summary>
	bool _canRemove, _canShowSort;
    CommonFilterAndSort handler;
    TopPanel topPanel;
    string _collectionName;
    SceneHandler _sceneHandler;

    GameManager gameManger;
	/// <summary>
	/// Set in OnEnable when the current screen is the card hunter screen; APIcall then adds src_typ
	/// "card_hunter" to the filter.
	/// </summary>
	bool isCardHunter = false; //For Card Hunter

    /// <summary>
    /// Wires the table back to this view and caches GameManager, which OnDisable and OnEndDrag use.
    /// </summary>
    private void Awake()
    {
        tableView.bookmarkView = this;
        gameManger = GameManager.getInstance();
    }

    private void OnEnable()
    {
        // Assigned rather than added, so this view replaces any previous tap handler while it is
        // enabled.
        GameManager.getInstance().CardTapAction = CardTapAction;
        // OnDisable unsubscribes, so each enable subscribes once.
        GameManager.getInstance().BookMarkAction += BookMarkAction;
        GameManager.getInstance().WishListAction += WishListAction;
		if (UIManager.Instance.GetCurrentScreenID() == ScreenId.CardHunterUnity)
			isCardHunter = true;
	}

	/// <summary>
	/// Clears any local search result. The unsubscriptions below mirror the subscriptions made in
	/// OnEnable and SetData.
	/// </summary>
	private void OnDisable()
	{
		searchedItems = null;

		if (gameManger != null)
            gameManger.CardTapAction = null;

        if (GameManager.getInstance() != null)
        {
            GameManager.getInstance().BookMarkAction -= BookMarkAction;
            GameManager.getInstance().WishListAction -= WishListAction;
        }

        if (handler != null)
            handler.filterApply -= OnApplyFilter;

        if (topPanel != null)
            topPanel.SearchTextEnter -= OnSearchWithFilterEnter;
	}

    /// <summary>
    /// Repeats the unsubscriptions from OnDisable. Removing a handler that is not subscribed has no
    /// effect on a C# event, so doing both changes nothing.
    /// </summary>
    void OnDestroy()
    {
        if (GameManager.getInstance() != null)
        {
            GameManager.getInstance().BookMarkAction -= BookMarkAction;
            GameManager.getInstance().WishListAction -= WishListAction;
        }
        if (handler != null)
            handler.filterApply -= OnApplyFilter;
        if (topPanel != null)
            topPanel.SearchTextEnter -= OnSearchWithFilterEnter;
    }

    /// <summary>
    /// Must run before the search, filter and list event handlers, since they read items,
    /// totalItems, _sceneHandler and _collectionName set here. items and totalItems start as the
    /// same list; GetDuplicateCards then gives items its own deduplicated copy.
    /// </summary>
    public void SetData(List<Card> cardList, bool canShowSort, float positionY, SceneHandler sceneHandler, string collectionName)
    {
        if (collectionName == "allCards")
			_canRemove = false;
		else
			_canRemove = true;
        _sceneHandler = sceneHandler;
        _collectionName = collectionName;
        _canShowSort = canShowSort;

        // Finds the scene's TopPanel, empties and shows its search field, sets its localized
        // search string, and subscribes to text entry; OnDisable removes that subscription.
        topPanel = GameObject.FindObjectOfType<TopPanel>();
        if (topPanel != null)
        {
            topPanel.searchInputField.text = string.Empty;
            topPanel.searchInputField.gameObject.SetActive(true);
            topPanel.str_SearchString = LocalizationManager.Instance.GetText("SearchCard").ToUpper();
            topPanel.SearchTextEnter += OnSearchWithFilterEnter;
        }
        pageNo = 1;
        items = cardList;
        totalItems = cardList;
        // Marks each card by collection. Every card is owned in "allCards", owned and bookmarked
        // in "bookMark", and wished for in any other collection.
        for (int i = 0; i < items.Count; i++)
        {
            if (collectionName == "allCards")
            {
                items[i].haveIt = true;
            }
            else if (collectionName == "bookMark")
            {
                items[i].haveIt = true;
                items[i].bookmarked = true;
            }
            else
            {
                items[i].wishIt = true;
            }
        }

        GetDuplicateCards();

        if (items == null || items.Count == 0)
        {
            noDataObject.SetActive(true);
            SetNoDataText();
        }
        else
        {
            noDataObject.SetActive(false);
        }

        //Instantiate Filter And Sort
        if (_canShowSort)
        {

			// The filter panel is a prefab from Resources placed under the grandparent transform
			// at positionY. Applying a filter calls OnApplyFilter, and SetType configures the
			// panel with FilterType.All.
			GameObject filter = Instantiate(Resources.Load("Prefabs/Filters/CommonFiltersPanel"), transform.parent.parent, false) as GameObject;
			filter.transform.localPosition = new Vector3(0, positionY, 0);
            handler = filter.GetComponent<CommonFilterAndSort>();
            handler.lockPanel.SetActive(true);
            handler.filterApply += OnApplyFilter;
            handler.SetType(FilterType.All, positionY, true);
        }
    }

    /// <summary>
    /// Sets each card's card_count to the number of cards in items sharing its cmId, hands cards
    /// that have duplicates the whole group via SetSameCardInfo, then keeps the first card per
    /// cmId. Example: cmIds A, A, B give counts 2, 2, 1, and items becomes [A, B] with the first A
    /// carrying count 2. FindAll scans the whole list for each card, so cost grows with the square
    /// of the list size.
    /// </summary>
    void GetDuplicateCards()
    {
        for (int i = 0; i < items.Count; i++)
        {
            var resultList = items.FindAll(obj => obj.cmId == items[i].cmId);
            items[i].card_count = resultList.Count;
            if (resultList.Count > 1)
            {
                items[i].SetSameCardInfo(resultList);
            }
        }
        // Distinct with DistinctItemComparer keeps the first occurrence of each cmId in order and
        // returns a new list, so items no longer shares storage with totalItems.
        items = items.Distinct(new DistinctItemComparer()).ToList();
    }

    /// <summary>
    /// Collection names other than these three leave the current text unchanged.
    /// </summary>
    void SetNoDataText()
    {
        switch (_collectionName)
        {
            case "allCards":
                noDataText.text = LocalizationManager.Instance.GetText("NoCards");
                break;
            case "bookMark":
                noDataText.text = LocalizationManager.Instance.GetText("NoBookmark").ToUpper();
                break;
            case "wishList":
                noDataText.text = LocalizationManager.Instance.GetText("NoWishlist").ToUpper();
                break;
        }

    }

    #region SEARCH

    /// <summary>
    /// Local search, used when sorting is off. It does a case-insensitive substring match on
    /// Card_Full_Name over the deduplicated items and never contacts the server. TrimStart removes
    /// only leading spaces, so " ab " searches for "ab ".
    /// </summary>
    public void OnSearchEnter(string value)
    {
        if (items == null)
            return;
        value = value.TrimStart();
        if (handler != null)
            handler.MoveDown();
        
        if (value != string.Empty)
        {
            if(value != string.Empty)
                searchedItems = items.FindAll(obj => obj.Card_Full_Name.ToUpper().Contains(value.ToUpper()));

            tableView.isSearch = true;
            tableView.Data.Clear();

            // Data is reset to a single value, the row count, before Refresh.
            tableView.Data.Add(searchedItems.Count);
            tableView.Refresh();
            if (searchedItems.Count == 0)
            {
                noDataObject.SetActive(true);
                SetNoDataText();
            }
            else
            {
                noDataObject.SetActive(false);
            }
        }
        else
        {
            // Empty text restores the full items list; the table is only refreshed when there is
            // something to show.
            if(items.Count != 0)
            {
                tableView.isSearch = false;
                tableView.Data.Clear();

                tableView.Data.Add(items.Count);
                tableView.Refresh();
            }

            searchedItems = null;
            if (items.Count == 0)
            {
                noDataObject.SetActive(true);
                SetNoDataText();
            }
            else
            {
                noDataObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Server-side search, used when sorting is on. The trimmed keyword goes into filterBody at
    /// once, and DelayedSearch is scheduled 0.75 seconds later; CancelInvoke restarts the timer on
    /// each qualifying keystroke, so only the last one sends a request. Lengths 1 and 2 schedule
    /// nothing, but a search already pending still runs with the latest keyword. Example: typing
    /// "abcd" quickly yields one request for "abcd".
    /// </summary>
    public void OnSearchWithFilterEnter(string value)
    {
        if (!_canShowSort)
        {
            OnSearchEnter(value);
            return;
        }
        if (items == null)
            return;
        keyword = value.TrimStart();
        filterBody.attributes.keyword = keyword;
        int length = keyword.Length;
        if(length == 3 || length == 0)
        {
            CancelInvoke("DelayedSearch");
            Invoke("DelayedSearch", 0.75f);
        }
        else if(length > 3)
        {
            CancelInvoke("DelayedSearch");
            Invoke("DelayedSearch", 0.75f);
        }
    }

    /// <summary>
    /// Restarts paging from page 0 and flags the next response to replace, rather than extend, the
    /// current lists.
    /// </summary>
    void DelayedSearch()
    {
        isSearchStarted = true;
        pageNo = 0;
        isPagingOver = false;
        APIcall();
    }

    /// <summary>
    /// Copies the current search keyword into the new filter body before adopting it, so filter and
    /// search text combine. Paging then restarts just as in DelayedSearch.
    /// </summary>
    public void OnApplyFilter(FilterBody body)
    {
        body.attributes.keyword = keyword;
        filterBody = body;
        pageNo = 0;
        isSearchStarted = true;
        isPagingOver = false;
        APIcall();
    }

    /// <summary>
    /// Requests the next page of 300 cards for the current filter and shows a spinner until the
    /// response is handled. Once a page comes back empty, isPagingOver blocks further calls until
    /// DelayedSearch or OnApplyFilter reset it. Bookmark collections use GetAllBookMarkCard and
    /// handle the page inline; all others use GetAllUserCards and SortAPICallData.
    /// </summary>
    public void APIcall()
    {
        if (isPagingOver)
            return;
        GameManager.getInstance().startLoadingSpinner(_sceneHandler.topCanvas.transform);
        filterBody.attributes.is_L_N = false;
        if (_collectionName == "bookMark")
        {
            filterBody.attributes.is_L_N = false;
            GameManager.getInstance().apiHandler.GetAllBookMarkCard(filterBody, true, pageNo.ToString(), "300", (bool isSuccess, List<Card> userCardsList) =>
            {
                // UI work is queued on UnityMainThreadDispatcher. The this != null check uses
                // Unity's destroyed-object comparison, so a view destroyed while waiting is left
                // untouched.
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (isSuccess && this != null)
                    {
                        // if search started
                        if (isSearchStarted)
                        {
                            isSearchStarted = false;
                            items.Clear();
                            totalItems.Clear();
                        }
                        if (totalItems == null || totalItems.Count == 0)
                        {
                            totalItems = userCardsList;
                        }
                        else
                        {
                            totalItems.AddRange(userCardsList);
                        }

                        if (userCardsList != null && userCardsList.Count > 0)
                        {
                            // Counts and groups are recomputed over every fetched card, not just
                            // the new page, so a cmId split across pages gets its full count.
                            for (int i = 0; i < totalItems.Count; i++)
                            {
                                totalItems[i].haveIt = true;

                                var resultList = totalItems.FindAll(obj => obj.cmId == totalItems[i].cmId);
                                totalItems[i].card_count = resultList.Count;
                                if (resultList.Count > 1)
                                {
                                    totalItems[i].SetSameCardInfo(resultList);
                                }
                            }

                            items = totalItems.Distinct(new DistinctItemComparer()).ToList();
						    // pageNo only advances when the page's first card is non-null.
						    var test = userCardsList.First();
							if (test != null)
								pageNo++;
                        }
                        else
                        {
                            isPagingOver = true;
                        }

                        tableView.isSearch = false;
                        tableView.Data.Clear();
                        tableView.Data.Add(items.Count);
                        tableView.Refresh();
                        if (items.Count == 0)
                        {
                            noDataObject.SetActive(true);
                            SetNoDataText();
                        }
                        else
                        {
                            noDataObject.SetActive(false);
                        }
                    }
                    // The spinner stops whether or not the request succeeded.
                    GameManager.getInstance().stopLoadingSpinner();
                });
            });
        }
        else
        {
            filterBody.attributes.is_L_N = false;
            //For Card Hunter
			if (isCardHunter)
                filterBody.attributes.src_typ = "card_hunter";
            GameManager.getInstance().apiHandler.GetAllUserCards(filterBody, true, pageNo.ToString(), "300", (bool isSuccess, List<Card> userCardsList) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (isSuccess && this != null)
                    {
                        SortAPICallData(userCardsList);
                    }
                    GameManager.getInstance().stopLoadingSpinner();
                });
            });
        }
    }

    /// <summary>
    /// isSearchStarted marks that the next response starts a fresh result set; isPagingOver stops
    /// APIcall once a page comes back empty.
    /// </summary>
    bool isSearchStarted;
    bool isPagingOver;
    /// <summary>
    /// Same merge as the bookmark branch of APIcall, for non-bookmark collections. It replaces or
    /// appends to totalItems, recounts duplicates across all pages, deduplicates into items,
    /// advances pageNo when the page's last card is non-null, and refreshes the table.
    /// </summary>
    void SortAPICallData(List<Card> userCardsList)
    {
		// if search started
		if (isSearchStarted) {
			isSearchStarted = false;
			items.Clear ();
			totalItems.Clear ();
		}
		if (totalItems == null || totalItems.Count == 0) {
			totalItems = userCardsList;
		} else {
			totalItems.AddRange (userCardsList);
		}


		if (userCardsList != null && userCardsList.Count > 0) {
			int totalCards = 0;
			for (int i = 0; i < totalItems.Count; i++) {
				totalItems [i].haveIt = true;

				var resultList = totalItems.FindAll (obj => obj.cmId == totalItems [i].cmId);
				totalItems [i].card_count = resultList.Count;
				if (resultList.Count > 1) {
					totalItems [i].SetSameCardInfo (resultList);
				}
			}
			items = totalItems.Distinct (new DistinctItemComparer ()).ToList ();
			for (int i = 0; i < items.Count; i++) {
				totalCards += items [i].card_count;
			}
			var test = userCardsList.Last ();
			if (test != null)
				pageNo++;
		} else {
			isPagingOver = true;
		}
		tableView.isSearch = false;
		tableView.Data.Clear ();
		tableView.Data.Add (items.Count);
		tableView.Refresh ();
        if (items.Count == 0)
        {
            noDataObject.SetActive(true);
            SetNoDataText();
        }
        else
        {
            noDataObject.SetActive(false);
        }
        GameManager.getInstance().stopLoadingSpinner();
    }
    #endregion //SEARCH

    #region Drag
    /// <summary>
    /// Only the start position is kept; OnEndDrag compares it with the release position.
    /// </summary>
    Vector2 startPoint;
    public bool isDragging = false;
    public void OnBeginDrag(PointerEventData eventData)
    {
        startPoint = eventData.position;
        isDragging = true;
    }

    /// <summary>
    /// Left empty; Unity's EventSystem only sends begin and end drag events to objects that also
    /// implement IDragHandler.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Classifies the drag by its angle: within 22.5 degrees of straight right or straight left
    /// counts as a swipe. It must also cover more than 100 units horizontally before every small
    /// card flips and isFront toggles. Example: a drag of (200, 50) has an angle of about 14
    /// degrees, so it is a right swipe and flips; (80, 10) is right but too short.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        gameManger.soundManager.PlaySound(ESoundEffect.swipe_cards_album);
        isDragging = false;
        Vector2 endPoint = eventData.position;
        float currentX = endPoint.x;
        float startX = startPoint.x;

        SwipeDirection direction = SwipeDirection.SWIPE_INVALID;
        Vector2 dir = endPoint - startPoint;

        // Atan2 gives -180 to 180 degrees; negative values are shifted into 0 to 360 so the
        // right-swipe band wraps around 0.
        float angle = (float)(Mathf.Atan2(dir.y, dir.x) * 180.0 / Mathf.PI);
        if (angle < 0)
        {
            angle = 360.0f + angle;
        }

        if ((angle < 22.5f) || (angle >= 337.5f))
        {
            direction = SwipeDirection.SWIPE_RIGHT;
        }

        if ((angle < 202.5f) && (angle >= 157.5f))
        {
            direction = SwipeDirection.SWIPE_LEFT;
        }

        if (direction != SwipeDirection.SWIPE_INVALID)
        {
            if (Mathf.Abs(currentX - startX) > 100f)
            {
                GameManager.getInstance().soundManager.PlaySound(ESoundEffect.swipe_cards_album);
                isFront = !isFront;
                // Walks two levels below content and expects every grandchild to carry a
                // SmallCardCell.
                for (int i = 0; i < content.childCount; i++)
                {
                    Transform trans = content.GetChild(i);
                    for(int j = 0; j < trans.childCount; j++)
                    {
                        Transform tr = trans.GetChild(j);
                        tr.GetComponent<SmallCardCell>().ShowFlipAnimation();
                    }
                }
            }
        }

    }
    #endregion //DRAG

    /// <summary>
    /// Tracks which face the cards show; each qualifying swipe toggles it.
    /// </summary>
    public bool isFront = true;

    #region BookMark and WishList Code
    /// <summary>
    /// Handles GameManager bookmark changes, matching by c_id in totalItems. Outside "allCards" the
    /// card is removed on unbookmark or appended on bookmark; in "allCards" only its bookmarked
    /// flag changes. items is then rebuilt from totalItems through GetDuplicateCards, so counts and
    /// the table stay in step.
    /// </summary>
    public void BookMarkAction(bool isBookMarked, Card cardItem)
    {
        var item = totalItems.Find(obj => obj.c_id == cardItem.c_id);
        if (_canRemove)
        {
            if (!isBookMarked)
            {
                if (item != null)
                {
                    totalItems.Remove(item);
                }
            }
            else
            {
                totalItems.Add(cardItem);
            }
        }
        else
        {
            if (!isBookMarked)
            {
                if (item != null)
                {
                    item.bookmarked = false;
                }
            }
            else
            {
                if (item != null)
                {
                    item.bookmarked = true;
                }
            }
        }

        // items briefly shares totalItems; GetDuplicateCards recounts on the shared cards and then
        // gives items a new deduplicated list.
        items = totalItems;
        GetDuplicateCards();
        tableView.Data.Clear();
        tableView.Data.Add(items.Count);
        tableView.Refresh();

        if (items.Count == 0)
        {
            noDataObject.SetActive(true);
            SetNoDataText();
        }
        else
        {
            noDataObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike BookMarkAction, matches by cmId in the deduplicated items list and edits only items.
    /// totalItems and card counts stay as they are, and the no-data text is not reset.
    /// </summary>
    public void WishListAction(bool isAddedToWishlist, Card cardItem)
    {
        var item = items.Find(obj => obj.cmId == cardItem.cmId);
        if (_canRemove)
        {
            if (!isAddedToWishlist)
            {
                if (item != null)
                {
                    items.Remove(item);
                }
            }
            else
            {
                items.Add(cardItem);
            }
        }
        else
        {
            if (!isAddedToWishlist)
            {
                if (item != null)
                {
                    item.wishIt = false;
                }
            }
            else
            {
                if (item != null)
                {
                    item.wishIt = true;
                }
            }
        }
        
        tableView.Data.Clear();
        tableView.Data.Add(items.Count);
        tableView.Refresh();

        if (items.Count == 0)
        {
            noDataObject.SetActive(true);
        }
        else
        {
            noDataObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens a BigCardBG view over the top canvas with a copy of items reordered so the tapped card
    /// comes first, replacing the entry with the same cmId. The tapped card's cmId must be in
    /// items, since the found index goes straight to RemoveAt.
    /// </summary>
    public void CardTapAction(Card cardItem)
    {
        GameObject cardDisplay = (GameObject)Instantiate(Resources.Load("Prefabs/Album/BigCardBG"));
        cardDisplay.transform.SetParent(_sceneHandler.topCanvas.transform, false);
        List<Card> cardList = new List<Card>();
        for (int i = 0; i < items.Count; i++)
        {
            cardList.Add(items[i]);
        }
        var resultList = cardList.FindIndex(obj => obj.cmId == cardItem.cmId);
        cardList.RemoveAt(resultList);
        cardList.Insert(0, cardItem);
        cardDisplay.GetComponent<BigCardBG>().SetView(cardList);
    }

    #endregion

    /// <summary>
    /// Filter state sent with every APIcall. keyword persists across filter changes, and pageNo is
    /// the page to request next.
    /// </summary>
    FilterBody filterBody = new FilterBody();
    string keyword = string.Empty;
    int pageNo;
}

/*
 * Shows a paged, searchable list of users for one social tab (all users, friends, followers or
 * following) in a scrolling table, with pages fetched through the game manager's API handler.
 * Start and OnEnable reset the paging state and schedule GetData 0.1 seconds later. OnSearchEnter
 * throttles typed text before DelayedSearch restarts from the first page through Search. Every API
 * callback is queued onto the main-thread dispatcher, then GetUsers appends the results, updates
 * the paging flags, the count label and the empty-state views, and Reload passes the item count to
 * the table.
 */
#pragma warning disable 0618
#pragma warning disable 0219

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.MonoBehaviours;

using frame8.ScrollRectItemsAdapter.GridExample;
using frame8.ScrollRectItemsAdapter.Util;

public class SocialUserTableView : MonoBehaviour
{
    public SocialNewTableView newTableView;

    public SocialTab currentTab;

    public List<UserDetailsResponseModel> items;

    public GameObject nodata;
    /// <summary>
    /// Page index sent for the friends, followers and following tabs; it advances after a full page
    /// and returns to 0 after a short page or a reset.
    /// </summary>
    private int pageNo;
    /// <summary>
    /// Set at the end of Start; because Unity runs OnEnable before Start, the first OnEnable skips
    /// its fetch and only later re-enables reload.
    /// </summary>
    private bool isLoaded;
    /// <summary>
    /// Set once a page shorter than MAX_LIMIT arrives; OnAPICall then stops requesting more.
    /// </summary>
    private bool isPagingOver;
    public string searchString = string.Empty;
    /// <summary>
    /// Search text of the last applied response; when empty, the server count is trusted and the
    /// nodata view is used instead of noMatchFound.
    /// </summary>
    private string lastSearchedKey = string.Empty;
    private int totalCount;

    /// <summary>
    /// Paging cursor for the all-users tab: "0" for the first page, then the created_date_time of
    /// the last user received.
    /// </summary>
    private string timeStamp = "0";
    /// <summary>
    /// Page size sent with every request; a response with fewer users than this ends paging.
    /// </summary>
    private int MAX_LIMIT = 300;

    private GameManager gameManager;

    private TopPanel topPanel;

    private void Start()
    {
        gameManager = GameManager.getInstance();
        topPanel = gameManager.sceneHandler.topPanel;

        pageNo = 0;
        timeStamp = "0";
        items.Clear();
        Invoke(nameof(GetData), 0.1f);

        isLoaded = true;
    }

    /// <summary>
    /// Clears the search each time the view is shown, swaps the top panel title for the search
    /// field, subscribes to SearchTextEnter (undone in OnDisable) and blanks the count label until
    /// data arrives.
    /// </summary>
    private void OnEnable()
    {
        lastSearchedKey = string.Empty;
        searchString = string.Empty;

        // topPanel is still null on the first activation, since Start has not cached it yet.
        if (topPanel == null)
        {
            topPanel = GameManager.getInstance().sceneHandler.topPanel;
        }

        topPanel.titleText.gameObject.SetActive(false);
        topPanel.searchInputField.gameObject.SetActive(true);
        topPanel.searchInputField.text = searchString;
        topPanel.str_SearchString = LocalizationManager.Instance.GetText("SearchUser").ToUpper();
        if (!string.IsNullOrEmpty(searchString))
        {
            topPanel.searchInputField.placeholder.GetComponent<Text>().text = string.Empty;
        }
        topPanel.SearchTextEnter += OnSearchEnter;

        transform.parent.parent.GetComponent<SocialView>().totalFriendsCount.text = string.Empty;

        // Only re-enables after Start restart from the first page; the first activation relies on
        // Start's own fetch.
        if (isLoaded)
        {
            pageNo = 0;
            timeStamp = "0";
            isPagingOver = false;
            items.Clear();
            Invoke(nameof(GetData), 0.1f);
        }
    }

    private void OnDisable()
    {
        topPanel.SearchTextEnter -= OnSearchEnter;
    }

    /// <summary>
    /// Loads the first page for the current tab. Each callback first hops to the main thread and
    /// then checks that this component still exists. The spinner is stopped on success and on
    /// failure. Unlike Search, it applies any successful response without comparing search keys.
    /// </summary>
    private void GetData()
    {
        gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);

        switch (currentTab)
        {
            case SocialTab.AllUsers:
                gameManager.apiHandler.GetAllUsers(true, timeStamp, MAX_LIMIT.ToString(), searchString, (isSuccess, usersModel, ts, searchKey) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (isSuccess && this != null)
                        {
                            lastSearchedKey = searchString;
                            GetUsers(usersModel.list, usersModel.count);
                            if (usersModel.list.Count > 0)
                            {
                                // Advances the all-users cursor to the newest loaded entry so the
                                // next request continues after it.
                                timeStamp = usersModel.list[usersModel.list.Count - 1].created_date_time;
                            }
                        }
                        GameManager.getInstance().stopLoadingSpinner();
                    });
                });

                break;

            case SocialTab.Friends:
                gameManager.apiHandler.GetFriendsList(true, pageNo.ToString(), MAX_LIMIT.ToString(), searchString, (isSuccess, usersList, userCount, searchKey) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (isSuccess && this != null)
                        {
                            lastSearchedKey = searchString;
                            GetUsers(usersList, userCount);
                        }
                        GameManager.getInstance().stopLoadingSpinner();
                    });
                });

                break;

            case SocialTab.Followers:
                gameManager.apiHandler.GetFollowersList(true, pageNo.ToString(), MAX_LIMIT.ToString(), searchString, (isSuccess, usersList, userCount, searchKey) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (isSuccess && this != null)
                        {
                            lastSearchedKey = searchString;
                            GetUsers(usersList, userCount);
                        }
                        GameManager.getInstance().stopLoadingSpinner();
                    });
                });

                break;

            case SocialTab.Following:
                gameManager.apiHandler.GetFollowingList(true, pageNo.ToString(), MAX_LIMIT.ToString(), searchString, (isSuccess, usersList, userCount, searchKey) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (isSuccess && this != null)
                        {
                            lastSearchedKey = searchString;
                            GetUsers(usersList, userCount);
                        }
                        GameManager.getInstance().stopLoadingSpinner();
                    });
                });

                break;
            default:
                GameManager.getInstance().stopLoadingSpinner();
                break;
        }
    }

    /// <summary>
    /// Replaces the table data with one entry, the current item count, and refreshes the table so
    /// it redraws from items.
    /// </summary>
    public void Reload()
    {
        newTableView.Data.Clear();
        newTableView.Data.Add(items.Count);
        newTableView.Refresh();
    }
    /// <summary>
    /// Removes by reference and redraws, but leaves totalCount, the count label and the empty-state
    /// views unchanged, unlike the overload that takes a user id.
    /// </summary>
    public void RemoveUser(UserDetailsResponseModel user)
    {
        if (items.Contains(user))
        {
            items.Remove(user);
            Reload();
        }
    }
    /// <summary>
    /// Always returns true. When paging is not over, it runs Search with the current pageNo and
    /// timeStamp, which fetches the next page.
    /// </summary>
    public bool OnAPICall()
    {
        if (isPagingOver)
        {
            return true;
        }

        Search();
        return true;
    }

    /// <summary>
    /// Leading spaces are trimmed. Typing "ab" sends nothing, "abc" searches at once, and "abcd"
    /// cancels any pending search and schedules a new one 0.75 seconds later, so fast typing sends
    /// one request. An empty field reloads the unfiltered list at once.
    /// </summary>
    public void OnSearchEnter(string value)
    {
        value = value.TrimStart();
        searchString = value;

        int searchLength = searchString.Length;

        if (searchLength == 3 || searchLength == 0)
        {
            DelayedSearch();
        }
        else if (searchLength > 3)
        {
            CancelInvoke(nameof(DelayedSearch));
            Invoke(nameof(DelayedSearch), 0.75f);
        }
    }

    /// <summary>
    /// Resets paging and clears items first, so results for the new text replace the old list
    /// instead of being appended to it.
    /// </summary>
    private void DelayedSearch()
    {
        pageNo = 0;
        timeStamp = "0";
        isPagingOver = false;
        items.Clear();

        Search();
    }

    /// <summary>
    /// Decides whether a response still applies. It is accepted when the returned key equals the
    /// current text, or when the current text is 1 or 2 characters. For example, a reply for "abc"
    /// that arrives after the user typed "abcd" is dropped.
    /// </summary>
    private bool isSearchValid(string sk)
    {
        if (searchString.Equals(sk) || (searchString.Length > 0 && searchString.Length < 3))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does nothing while any sub view is open. Otherwise it sends the same tab-specific requests
    /// as GetData and applies only the responses that isSearchValid accepts.
    /// </summary>
    public void Search()
    {
        if(UIManager.Instance.GetSubViewCount() > 0)
        {
            return;
        }
        gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        switch (currentTab)
        {
            case SocialTab.AllUsers:
                gameManager.apiHandler.GetAllUsers(true, timeStamp, MAX_LIMIT.ToString(), searchString, (isSuccess, usersModel, ts, searchKey) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (this != null && isSuccess && isSearchValid(searchKey))
                        {
                            lastSearchedKey = searchString;
                            GetUsers(usersModel.list, usersModel.count);
                            if (usersModel.list.Count > 0)
                            {
                                timeStamp = usersModel.list[usersModel.list.Count - 1].created_date_time;
                            }
                        }
                        GameManager.getInstance().stopLoadingSpinner();
                    });
                });

                break;

            case SocialTab.Friends:
                gameManager.apiHandler.GetFriendsList(true, pageNo.ToString(), MAX_LIMIT.ToString(), searchString, (isSuccess, usersList, userCount, searchKey) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (this != null && isSuccess && isSearchValid(searchKey))
                        {
                            lastSearchedKey = searchString;
                            GetUsers(usersList, userCount);
                        }
                        GameManager.getInstance().stopLoadingSpinner();
                    });
                });

                break;

            case SocialTab.Followers:
                gameManager.apiHandler.GetFollowersList(true, pageNo.ToString(), MAX_LIMIT.ToString(), searchString, (isSuccess, usersList, userCount, searchKey) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (this != null && isSuccess && isSearchValid(searchKey))
                        {
                            lastSearchedKey = searchString;
                            GetUsers(usersList, userCount);
                        }
                        GameManager.getInstance().stopLoadingSpinner();
                    });
                });

                break;

            case SocialTab.Following:
                gameManager.apiHandler.GetFollowingList(true, pageNo.ToString(), MAX_LIMIT.ToString(), searchString, (isSuccess, usersList, userCount, searchKey) =>
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (this != null && isSuccess && isSearchValid(searchKey))
                        {
                            lastSearchedKey = searchString;
                            GetUsers(usersList, userCount);
                        }
                        GameManager.getInstance().stopLoadingSpinner();
                    });
                });

                break;
            default:
                GameManager.getInstance().stopLoadingSpinner();
                break;
        }
    }

    private void GetUsers(List<UserDetailsResponseModel> usersList, int count)
    {
        // The total is taken from the server only for unfiltered results, so a search does not
        // overwrite the full count.
        if (string.IsNullOrEmpty(lastSearchedKey))
        {
            totalCount = count;
        }

        if (usersList == null)
        {
            usersList = new List<UserDetailsResponseModel>();
        }

        // With MAX_LIMIT at 300, a page of 300 users moves pageNo from 0 to 1 and allows another
        // fetch. A page of 120 users ends paging and sets pageNo back to 0.
        if (usersList.Count < MAX_LIMIT)
        {
            isPagingOver = true;
            pageNo = 0;
        }
        else
        {
            pageNo += 1;
        }

        if (items == null || items.Count == 0)
        {
            // The received list object itself becomes items instead of a copy, so later AddRange
            // calls grow that same list.
            items = usersList;
        }
        else
        {
            items.AddRange(usersList);
        }

        if (!newTableView.gameObject.activeSelf)
        {
            newTableView.gameObject.SetActive(true);
        }

        SetNoUsersText();
        // The count label lives on the SocialView two levels up the hierarchy.
        transform.parent.parent.GetComponent<SocialView>().totalFriendsCount.text = totalCount.ToString();
        Reload();
    }

    /// <summary>
    /// Removes the first user with a matching user_id; an unknown id changes nothing. The total is
    /// decremented but never goes below 0, and the label and empty-state views are refreshed.
    /// </summary>
    public void RemoveUser(string uId)
    {
        UserDetailsResponseModel user = items.Find(obj => obj.user_id == uId);

        if (user == null)
        {
            return;
        }

        items.Remove(user);
        totalCount--;
        if (totalCount < 0)
        {
            totalCount = 0;
        }
        transform.parent.parent.GetComponent<SocialView>().totalFriendsCount.text = totalCount.ToString();
        SetNoUsersText();
        Reload();
    }

    /// <summary>
    /// Unfiltered lists use the nodata view, shown only when there are no items, and hide
    /// noMatchFound. Filtered lists hide nodata and show noMatchFound when the search returned
    /// nothing. nodata is optional and is null-checked; noMatchFound is not.
    /// </summary>
    private void SetNoUsersText()
    {
        if (string.IsNullOrEmpty(lastSearchedKey))
        {
            topPanel.noMatchFound.SetActive(false);
            if (nodata != null)
            {
                if (items.Count > 0)
                {
                    nodata.SetActive(false);
                }
                else
                {
                    nodata.SetActive(true);
                }
            }
        }
        else
        {
            if (nodata != null) nodata.SetActive(false);
            if (items.Count > 0)
            {
                topPanel.noMatchFound.SetActive(false);
            }
            else
            {
                topPanel.noMatchFound.SetActive(true);
            }
        }
    }
}

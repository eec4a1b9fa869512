/*
 * Drives a slide-in filter and sort panel for card lists: SetType picks which filter groups are
 * visible and fills each one by cloning a hidden template cell once per team, album, collection,
 * position, lock type or sort option. Album, collection and sub-collection lists come from
 * asynchronous API calls whose results are applied on the main thread. Collections load after the
 * first album is chosen, and sub-collections load only when their tab is opened. Tapped cells
 * report back through the two ItemTapped overloads, which keep the select-all markers, the chosen
 * album and collection ids and the sort fields up to date. ApplyFilter reads the selected cells
 * back into ids, builds a FilterBody through the API handler, hands it to filterApply and logs an
 * analytics event, and ResetFilter clears the selections before applying again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CommonFilterAndSort : EldalixBase {

    /// <summary>
    /// Template cells: each is cloned into its own parent container and then hidden. The code
    /// treats it as child 0 of that container, so loops over a container's children start at index
    /// 1 to skip it.
    /// </summary>
    [Header("Cell items")]
    public GameObject teamCellItem;
    public GameObject albumCellItem;
    public GameObject collectionCellItem;
    public GameObject subCollectionCellItem;
    public GameObject positionCellItem;
    public GameObject sortCellItem;
    public GameObject lockCellItem;

    /// <summary>
    /// Right-hand containers for the item lists; SelectFilter hides them all and then shows at most
    /// one.
    /// </summary>
    [Header("scrollview in right")]
    public GameObject teamSelectionPanel;
    public GameObject collectionSelectionPanel;
    public GameObject subCollectionSelectionPanel;
    public GameObject positionSelectionPanel;
    public GameObject sortSelectionPanel;
    public GameObject lockCardSelectionPanel;

    [Header("object in filters")]
    public GameObject teamPanel;
    public GameObject collectionPanel;
    public GameObject subCollectionPanel;
    public GameObject positionPanel;
    public GameObject lockPanel;

    [Header("buttons object")]
    public GameObject applyButtonObject;
    public GameObject resetButtonObject;
    public GameObject okButtonObject;

    [Header("buttons")]
    public Button applyButton;
    public Button subCollectionButton;

    [Header("selection image in left")]
    public Image teamSelectionImage;
    public Image collectionSelectionImage;
    public Image subCollectionSelectionImage;
    public Image positionSelectionImage;
    public Image lockSelectionImage;

    [Header("selection text in left")]
    public Text teamSelectText;
    public Text collectionSelectText;
    public Text subCollectionSelectText;
    public Text positionSelectText;
    public Text sortSelectText;
    public Text lockSelectText;

    [Header("select all object in right")]
    public GameObject teamSelectAllObject;
    public GameObject subCollectionSelectAllObject;
    public GameObject positionSelectAllObject;
    public GameObject lockCardAllObject;

    [Header("rest")]
    public Color32 selectionColor;
    public Color32 normalColor;
    public Sprite selectedSprite;
    public Sprite normalSprite;
    /// <summary>
    /// Receives the FilterBody built by ApplyFilter; if nothing is assigned, the body is still
    /// built and the analytics event still fires, but no list is filtered.
    /// </summary>
    public Action<FilterBody> filterApply;
    /// <summary>
    /// Active only while the panel is open; MoveFilter and MoveDown switch it together with the
    /// panel position.
    /// </summary>
    public GameObject touchStoppingObject;
    public GameObject filterPanel;
    public GameObject sortPanel;

    VIPManager vipManager;

    /// <summary>
    /// Anchored Y of the closed panel, stored by SetType; opening moves the panel 1287 above it.
    /// </summary>
    private float _positionY;

    private FilterType _filterType;

    /// <summary>
    /// True while the panel is slid open; it also decides whether PopulateCollectionPanel shows a
    /// loading spinner.
    /// </summary>
    private bool isShowing;

    /// <summary>
    /// When false, MoveFilter will not open the panel, though it can still close an open one.
    /// </summary>
    public bool canShow = true;

    /// <summary>
    /// Model lists kept so ApplyFilter and ItemTapped can map a cell's display text back to its
    /// model and id.
    /// </summary>
    private List<TeamDetailsModel> teams;
    private List<Album> albums;
    private List<Collection> collections;
    private List<CollectionGroup> collectionGroups;
    private List<string> positions = new List<string>();
    private List<string> lockType = new List<string>();
    private List<string> sorts = new List<string>();

    /// <summary>
    /// selectedAlbumId picks which album's collections load, selectedCollectionId picks which
    /// collection's sub-collections load, and prevSelectedCollectionId remembers the last fetched
    /// collection so the same one is not fetched twice.
    /// </summary>
    private string selectedAlbumId;
    private string selectedCollectionId;
    private string prevSelectedCollectionId;

    /// <summary>
    /// User level read in SetType and passed into the filter body.
    /// </summary>
    private int level;
    /// <summary>
    /// Sort ids run from 1 to 4 in PopulateSortPanel order, so the default of 2 is the second sort
    /// option; a sortOrder of 2 is also the value an ascending choice sets.
    /// </summary>
    private int sortBy = 2;
    private int sortOrder = 2;

    /// <summary>
    /// Last status reported by a sort cell; the sort ItemTapped overload derives sortOrder from it.
    /// </summary>
    private CommonSortStatus sortStatus = CommonSortStatus.None;

    //----------start enable and disable
    private void OnEnable()
    {
        // Registers buttonVIPUpdate on the shared VIP manager and applies the current VIP state at
        // once, passing false as the second argument; later changes arrive through the callback.
        vipManager = GameManager.getInstance().vipManager;
        vipManager.buttonVIPUpdate = buttonVIPUpdate;
        ConvertToVIP(vipManager.isUserVIPEnabled, false);
    }

    private void OnDisable()
    {
        // Clears the callback registered in OnEnable; the check skips this if vipManager was never
        // assigned.
        if (vipManager != null)
        {
            vipManager.buttonVIPUpdate = null;

        }
    }

    /// <summary>
    /// Called by the VIP manager when its state changes; it re-applies the state with true as the
    /// second argument, unlike the first call in OnEnable.
    /// </summary>
    private void buttonVIPUpdate()
    {
        ConvertToVIP(vipManager.isUserVIPEnabled, true);
    }

    /// <summary>
    /// Must run before the panel is used. It stores the closed Y and the show flag, loads the user
    /// level and the visible teams, and fills only the groups this filter type uses, hiding some of
    /// the others. The Collection type shows the lock and position groups and hides the team,
    /// collection and sub-collection groups. Every other type fills the team panel after the
    /// switch. All, Contest, Trade and TradeNeedCard start the album load, and that load fills the
    /// collections once it returns.
    /// </summary>
    public void SetType(FilterType type, float yPos, bool canShowFilter)
    {
        UserDetailsResponseModel userDetails = (UserDetailsResponseModel)GameManager.getInstance().dataHandler.GetLatestUserDetails();
        level = userDetails.score.level;

        _positionY = yPos;
        canShow = canShowFilter;
        _filterType = type;
        // Teams with hideInOb set are left out, so they never get a cell and cannot be selected.
        teams = GameManager.getInstance().allTeams.FindAll(x => x.hideInOb == false);
        switch (type)
        {
            case FilterType.All:
                PopulateAlbumPanel();
                PopulatePositionPanel();
                PopulateSortPanel();
                PopulateLockPanel();
                break;
            case FilterType.Collection:
                teamPanel.SetActive(false);
                collectionPanel.SetActive(false);
                lockPanel.SetActive(true);
                subCollectionPanel.SetActive(false);
                PopulateLockPanel();
                positionSelectionPanel.SetActive(true);
                PopulatePositionPanel();
                PopulateSortPanel();
                break;
            case FilterType.Contest:
                PopulateAlbumPanel();
                PopulateSortPanel();
                positionPanel.SetActive(false);
                break;
            case FilterType.Trade:
                PopulateAlbumPanel();
                sortPanel.SetActive(false);
                positionPanel.SetActive(false);
                break;
            case FilterType.TradeNeedCard:
                PopulateAlbumPanel();
                sortPanel.SetActive(false);
                positionPanel.SetActive(false);
                teamPanel.SetActive(false);
                // TradeNeedCard hides the team group, so it opens with the collection tab already
                // visible and highlighted.
                collectionSelectionPanel.SetActive(true);
                collectionSelectionImage.color = selectionColor;
                break;
        }
        if (type != FilterType.Collection)
        {
            PopulateTeamPanel();
        }
    }


    //-------start for populating the panels.

    /// <summary>
    /// this method will populates the team panel.
    /// </summary>
    private void PopulateTeamPanel()
    {
        // One clone per team is labelled with its full name; type code 0 is what the cell reports
        // back to ItemTapped and SelectAll.
        for (int i = 0; i < teams.Count; i++)
        {
            GameObject teamItem = Instantiate(teamCellItem, teamCellItem.transform.parent, false);
            teamItem.GetComponent<CommonFilterItem>().SetData(teams[i].FullTeamName, 0, this);
            teamItem.SetActive(true);
        }
        // The template is hidden after cloning, but it stays in place as child 0 of the container.
        teamCellItem.SetActive(false);
    }

    /// <summary>
    /// this method will populates hte album panel
    /// </summary>
    private void PopulateAlbumPanel()
    {
        // Albums load asynchronously, so this method returns before any album cell exists.
        GameManager.getInstance().apiHandler.GetAlbums(true, string.Empty,
            "100", (isSuccess, albumsList) =>
            {
                // The result is handled through UnityMainThreadDispatcher because Unity objects
                // may only be touched on the main thread. The this != null test uses Unity's
                // overloaded equality, which is false once the component is destroyed, so a late
                // response changes nothing.
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (isSuccess && this != null)
                    {
                        albums = albumsList;
                        for (int i = 0; i < albums.Count; i++)
                        {
                            var albumItem = Instantiate(albumCellItem, albumCellItem.transform.parent, false);
                            // The first album is marked selected both in the field and on its
                            // cell, so the collection list loaded below belongs to that album.
                            if (i == 0)
                            {
                                selectedAlbumId = albums[i]._id;
                                albumItem.GetComponent<CommonFilterItem>().isSelected = true;
                            }
                            else
                            {
                                albumItem.GetComponent<CommonFilterItem>().isSelected = false;
                            }
                            albumItem.GetComponent<CommonFilterItem>().SetData(albums[i].nm, 1, this);
                            albumItem.SetActive(true);
                        }
                        albumCellItem.SetActive(false);
                        // Collections are requested only after the album id is known; if the album
                        // request fails, neither list is filled.
                        PopulateCollectionPanel();
                    }
                });
            });
    }

    /// <summary>
    /// this method will populate the collection panel.
    /// </summary>
    private void PopulateCollectionPanel()
    {

        // The spinner is shown only while the panel is open, for example when an album tap reloads
        // the collections.
        if (isShowing)
        {
            GameManager.getInstance().startLoadingSpinner(transform.parent.parent);
        }
        GameManager.getInstance().apiHandler.GetAllCollectionForAlbumId(true, selectedAlbumId, string.Empty,
         "100", (isCollectionSuccess, collectionList) =>
         {
             UnityMainThreadDispatcher.Instance().Enqueue(() =>
             {
                 if (isCollectionSuccess && this != null)
                 {
                     collections = collectionList;
                     // Removes the clones from the previous album and keeps child 0. j captures
                     // the child count once, and because Destroy takes effect at the end of the
                     // frame, the indices stay valid during the loop.
                     for (int j = collectionCellItem.transform.parent.childCount, i = 1; i < j; i++)
                     {
                         Destroy(collectionCellItem.transform.parent.GetChild(i).gameObject);
                     }
                     for (int i = 0; i < collections.Count; i++)
                     {
                         var collectionItem = Instantiate(collectionCellItem, collectionCellItem.transform.parent, false);
                         collectionItem.GetComponent<CommonFilterItem>().SetData(collections[i].nm, 2, this);
                         collectionItem.SetActive(true);
                     }
                     collectionCellItem.SetActive(false);
                 }

                 // The spinner stops on success and on failure alike, but only if the panel is
                 // still open when the response arrives.
                 if (isShowing)
                 {
                     GameManager.getInstance().stopLoadingSpinner();
                 }

             });
         });
    }

    /// <summary>
    /// this method will populate the sub collection panel.
    /// </summary>
    private void PopulateSubCollectionPanel()
    {
        // Skips the request when this collection was the last one fetched, so reopening the tab
        // keeps the current sub-collection cells and their selections. An empty previous id always
        // leads to a fetch.
        if (!string.IsNullOrEmpty(prevSelectedCollectionId) && prevSelectedCollectionId.Equals(selectedCollectionId))
        {
            return;
        }
        // The id is recorded before the request, so a second tab tap during loading is skipped as
        // well. On failure it is cleared in the callback so the next visit tries again.
        prevSelectedCollectionId = selectedCollectionId;
        // The select-all marker is cleared because the list is about to be replaced.
        subCollectionSelectAllObject.SetActive(false);
        GameManager.getInstance().startLoadingSpinner(transform.parent.parent);
        GameManager.getInstance().apiHandler.GetCollectionGroupForCollectionId(true, selectedCollectionId,
            string.Empty, "100", (isSuccess, collectionGroupList) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (isSuccess && this != null)
                    {
                        collectionGroups = collectionGroupList;

                        // Same clean-up as for collections: every clone after the template is
                        // destroyed before the new groups are added.
                        for (int j = subCollectionCellItem.transform.parent.childCount, i = 1; i < j; i++)
                        {
                            Destroy(subCollectionCellItem.transform.parent.GetChild(i).gameObject);
                        }
                        for (int i = 0; i < collectionGroups.Count; i++)
                        {
                            var collectionGroup = Instantiate(subCollectionCellItem, subCollectionCellItem.transform.parent, false);
                            collectionGroup.GetComponent<CommonFilterItem>().SetData(collectionGroups[i].nm, 3, this);
                            collectionGroup.SetActive(true);
                        }
                        subCollectionCellItem.SetActive(false);
                    }
                    else
                    {
                        prevSelectedCollectionId = string.Empty;
                    }
                    GameManager.getInstance().stopLoadingSpinner();
                });
            });
    }

    /// <summary>
    /// this method will populate the position panel.
    /// </summary>
    private void PopulatePositionPanel()
    {
        // Replaces positions with the full list from Card, so ApplyFilter matches cell text
        // against the same strings.
        positions = Card.GetAllPlayerPositions();
        for (int i = 0; i < positions.Count; i++)
        {
            var position = Instantiate(positionCellItem, positionCellItem.transform.parent, false);
            position.GetComponent<CommonFilterItem>().SetData(positions[i], 4, this);
            position.SetActive(true);
        }
        positionCellItem.SetActive(false);
    }

    /// <summary>
    /// this method will populate the lock panel.
    /// </summary>
    private void PopulateLockPanel()
    {
        // ApplyFilter maps these literal labels to request values, so a changed label needs a
        // matching change there. Each call adds four more entries to the list.
        lockType.Add("LOW ENERGY");
        lockType.Add("CONTEST");
        lockType.Add("STADIUM");
        lockType.Add("TRADE");

        for (int i = 0; i < lockType.Count; i++)
        {
            var type = Instantiate(lockCellItem, lockCellItem.transform.parent, false);
            type.GetComponent<CommonFilterItem>().SetData(lockType[i], 5, this);
            type.SetActive(true);
        }
        lockCellItem.SetActive(false);
    }

    /// <summary>
    /// this method will populate the sort panel.
    /// </summary>
    private void PopulateSortPanel()
    {
        // Localized, upper-cased labels; their order fixes the sort id each one gets.
        sorts.Add(LocalizationManager.Instance.GetText("new").ToUpper());
        sorts.Add(LocalizationManager.Instance.GetText("PowerRanking").ToUpper());
        sorts.Add(LocalizationManager.Instance.GetText("Multiplier").ToUpper());
        sorts.Add(LocalizationManager.Instance.GetText("Inserts").ToUpper());

        for (int i = 0; i < sorts.Count; i++)
        {
            var sort = Instantiate(sortCellItem, sortCellItem.transform.parent, false);
            // Ids start at 1: the first label gets 1 and the fourth gets 4. The tapped id comes
            // back through the sort ItemTapped overload into sortBy.
            sort.GetComponent<CommonFilterSortItem>().SetData(sorts[i], i + 1, this);
            sort.SetActive(true);
        }
        sortCellItem.SetActive(false);
    }
    //-------end for populating the panels.

    /// <summary>
    /// this method will select the filter panel type by index number.
    /// </summary>
    /// <param name="index">0 for team,
    /// 1 for collecion,
    /// 2 for sub collection,
    /// 3 for position,
    /// 4 for sort,
    /// 5 for lock</param>
    public void SelectFilter(int index)
    {
        // Every tab and panel is first reset to its normal look, so at most one right-hand panel
        // is shown afterwards.
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        teamSelectionPanel.SetActive(false);
        collectionSelectionPanel.SetActive(false);
        subCollectionSelectionPanel.SetActive(false);
        positionSelectionPanel.SetActive(false);
        sortSelectionPanel.SetActive(false);
        lockCardSelectionPanel.SetActive(false);

        teamSelectionImage.sprite = normalSprite;
        teamSelectionImage.GetComponentInChildren<Text>().color = normalColor;
        collectionSelectionImage.sprite = normalSprite;
        collectionSelectionImage.GetComponentInChildren<Text>().color = normalColor;
        subCollectionSelectionImage.sprite = normalSprite;
        subCollectionSelectionImage.GetComponentInChildren<Text>().color = normalColor;
        positionSelectionImage.sprite = normalSprite;
        positionSelectionImage.GetComponentInChildren<Text>().color = normalColor;
        lockSelectionImage.sprite = normalSprite;
        lockSelectionImage.GetComponentInChildren<Text>().color = normalColor;

        // These indices differ from the cell type codes: here 1 is collection, 3 is position and 5
        // is lock, while cells use 1 for album, 2 for collection, 4 for position and 5 for lock.
        switch (index)
        {
            case 0:
                teamSelectionPanel.SetActive(true);
                teamSelectionImage.sprite = selectedSprite;
                teamSelectionImage.GetComponentInChildren<Text>().color = selectionColor;
                break;
            case 1:
                collectionSelectionPanel.SetActive(true);
                collectionSelectionImage.sprite = selectedSprite;
                collectionSelectionImage.GetComponentInChildren<Text>().color = selectionColor;
                break;
            case 2:
                subCollectionSelectionPanel.SetActive(true);
                subCollectionSelectionImage.sprite = selectedSprite;
                subCollectionSelectionImage.GetComponentInChildren<Text>().color = selectionColor;
                // Opening the sub-collection tab is what triggers its fetch, using the collection
                // picked last on the collection tab.
                PopulateSubCollectionPanel();
                break;
            case 3:
                positionSelectionPanel.SetActive(true);
                positionSelectionImage.sprite = selectedSprite;
                positionSelectionImage.GetComponentInChildren<Text>().color = selectionColor;
                break;
            case 4:
                // The sort view replaces the filter layout: the filter and sort areas hide, and
                // Apply and Reset give way to OK until SortOkButton restores them.
                sortSelectionPanel.SetActive(true);
                filterPanel.SetActive(false);
                sortPanel.SetActive(false);
                applyButtonObject.SetActive(false);
                resetButtonObject.SetActive(false);
                okButtonObject.SetActive(true);
                break;
            case 5:
                lockCardSelectionPanel.SetActive(true);
                lockSelectionImage.sprite = selectedSprite;
                lockSelectionImage.GetComponentInChildren<Text>().color = selectionColor;
                break;
        }
    }

    /// <summary>
    /// this method will select all the items of the given panel.
    /// </summary>
    /// <param name="type">0 for team,
    /// 3 for sub collection,
    /// 4 for position,
    /// 5 for lock</param>
    public void SelectAll(int type)
    {
        // Type codes match those the cells pass to SetData. Each case toggles the list: if the
        // select-all marker is on, every cell is unselected and the marker is cleared, otherwise
        // every cell is selected and the marker is set. Other codes fall through and only enable
        // Apply.
        switch (type)
        {
            case 0:
                if (teamSelectAllObject.activeSelf)
                {
                    for (int i = 1; i < teamCellItem.transform.parent.childCount; i++)
                    {
                        teamCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().UnSelectItem();
                    }
                    teamSelectAllObject.SetActive(false);
                }
                else
                {
                    for (var i = 1; i < teamCellItem.transform.parent.childCount; i++)
                    {
                        teamCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().SelectItem();
                    }
                    teamSelectAllObject.SetActive(true);
                }
                break;
            case 3:
                if (subCollectionSelectAllObject.activeSelf)
                {
                    for (int i = 1; i < subCollectionCellItem.transform.parent.childCount; i++)
                    {
                        subCollectionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().UnSelectItem();
                    }
                    subCollectionSelectAllObject.SetActive(false);
                }
                else
                {
                    for (var i = 1; i < subCollectionCellItem.transform.parent.childCount; i++)
                    {
                        subCollectionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().SelectItem();
                    }
                    subCollectionSelectAllObject.SetActive(true);
                }
                break;
            case 4:
                if (positionSelectAllObject.activeSelf)
                {
                    for (int i = 1; i < positionCellItem.transform.parent.childCount; i++)
                    {
                        positionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().UnSelectItem();
                    }
                    positionSelectAllObject.SetActive(false);
                }
                else
                {
                    for (var i = 1; i < positionCellItem.transform.parent.childCount; i++)
                    {
                        positionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().SelectItem();
                    }
                    positionSelectAllObject.SetActive(true);
                }
                break;
            case 5:
                if (lockCardAllObject.activeSelf)
                {
                    for (int i = 1; i < lockCellItem.transform.parent.childCount; i++)
                    {
                        lockCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().UnSelectItem();
                    }
                    lockCardAllObject.SetActive(false);
                }
                else
                {
                    for (var i = 1; i < lockCellItem.transform.parent.childCount; i++)
                    {
                        lockCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().SelectItem();
                    }
                    lockCardAllObject.SetActive(true);
                }
                break;
        }
        // Any change enables Apply; ResetFilter disables it again.
        applyButton.interactable = true;
    }


    /// <summary>
    /// this method will select the album or collection
    /// </summary>
    /// <param name="type">0 for team,
    /// 1 for album,
    /// 2 for collection,
    /// 3 for sub collection,
    /// 4 for position</param>
    /// <param name="selectedText"></param>
    public void ItemTapped(int type, string selectedText, bool isSelected)
    {
        // For team, sub-collection and position cells, a new selection sets the select-all marker
        // only if every cell in that list is now selected, and a deselection always clears it. For
        // example, with three positions and two selected, selecting the third sets the marker.
        switch (type)
        {
            case 0:
                if (isSelected)
                {
                    bool allItemsSelected = true;
                    for (int i = 1; i < teamCellItem.transform.parent.childCount; i++)
                    {
                        if (!teamCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().isSelected)
                        {
                            allItemsSelected = false;
                        }
                    }
                    if (allItemsSelected)
                    {
                        teamSelectAllObject.SetActive(true);
                    }
                    else
                    {
                        teamSelectAllObject.SetActive(false);
                    }
                }
                else
                {
                    teamSelectAllObject.SetActive(false);
                }
                break;
            case 1:
                // Albums are matched by display name, so the cell's text is the key. A different
                // album replaces selectedAlbumId and reloads the collections, while re-tapping the
                // current album does nothing.
                Album album = albums.Find(obj => obj.nm == selectedText);
                if (!album._id.Equals(selectedAlbumId))
                {
                    selectedAlbumId = album._id;
                    PopulateCollectionPanel();
                }
                break;
            case 2:
                // Picking a collection only records its id and unlocks the sub-collection tab; the
                // sub-collections load when that tab is opened through SelectFilter.
                subCollectionButton.interactable = true;
                Collection collection = collections.Find(obj => obj.nm == selectedText);

                if (!collection.coll_id.Equals(selectedCollectionId))
                {
                    selectedCollectionId = collection.coll_id;
                }
                break;
            case 3:
                if (isSelected)
                {
                    bool allItemsSelected = true;
                    for (int i = 1; i < subCollectionCellItem.transform.parent.childCount; i++)
                    {
                        if (!subCollectionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().isSelected)
                        {
                            allItemsSelected = false;
                        }
                    }
                    if (allItemsSelected)
                    {
                        subCollectionSelectAllObject.SetActive(true);
                    }
                    else
                    {
                        subCollectionSelectAllObject.SetActive(false);
                    }
                }
                else
                {
                    subCollectionSelectAllObject.SetActive(false);
                }
                break;

            case 4:
                if (isSelected)
                {
                    bool allItemsSelected = true;
                    for (int i = 1; i < positionCellItem.transform.parent.childCount; i++)
                    {
                        if (!positionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().isSelected)
                        {
                            allItemsSelected = false;
                        }
                    }
                    if (allItemsSelected)
                    {
                        positionSelectAllObject.SetActive(true);
                    }
                    else
                    {
                        positionSelectAllObject.SetActive(false);
                    }
                }
                else
                {
                    positionSelectAllObject.SetActive(false);
                }
                break;
        }
        // Lock cells (type 5) match no case above and only enable Apply here.
        applyButton.interactable = true;
    }

    /// <summary>
    /// this method will select the sort item
    /// </summary>
    /// <param name="sortBy"></param>
    public void ItemTapped(int sortBy, CommonSortStatus status)
    {
        // sortBy is the 1-based id of the tapped sort option, as assigned in PopulateSortPanel.
        this.sortBy = sortBy;
        this.sortStatus = status;
        // Ascending maps to order 2, and both Descending and None map to 1, so a cell reporting
        // None still sends order 1 together with its id.
        switch (sortStatus)
        {
            case CommonSortStatus.Ascending:
                sortOrder = 2;
                break;
            case CommonSortStatus.Descending:
                sortOrder = 1;
                break;
            case CommonSortStatus.None:
                sortOrder = 1;
                break;
        }
        applyButton.interactable = true;
    }

    /// <summary>
    /// this method will close the filter panel if it is open.
    /// </summary>
    public void MoveDown()
    {
        // Only closes the panel; unlike MoveFilter, a call while the panel is closed does nothing.
        if (isShowing)
        {
            GameManager.getInstance().soundManager.PlaySound(ESoundEffect.filter_Close);
            isShowing = false;
            // Returns the panel to the Y stored by SetType.
            GetComponent<RectTransform>().anchoredPosition = new Vector2(0, _positionY);
            touchStoppingObject.SetActive(false);
        }
    }

    /// <summary>
    /// this method will open or close the filter panel.
    /// </summary>
    public void MoveFilter()
    {
        // Toggles the panel: an open panel always closes, even when canShow is false, and a closed
        // panel opens only when canShow is true.
        if (isShowing)
        {
            GameManager.getInstance().soundManager.PlaySound(ESoundEffect.filter_Close);
            isShowing = false;
            GetComponent<RectTransform>().anchoredPosition = new Vector2(0, _positionY);
            touchStoppingObject.SetActive(false);
        }
        else if (!isShowing && canShow)
        {
            GameManager.getInstance().soundManager.PlaySound(ESoundEffect.filter_Open);
            isShowing = true;
            // The open position is the closed Y plus 1112 + 175 = 1287; for a closed Y of -1300,
            // the panel moves to -13.
            GetComponent<RectTransform>().anchoredPosition = new Vector2(0, _positionY + 1112f + 175f);
            touchStoppingObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns from the sort view to the filter layout, restoring what SelectFilter(4) hid, and
    /// opens the team tab.
    /// </summary>
    public void SortOkButton()
    {
        filterPanel.SetActive(true);
        sortPanel.SetActive(true);
        applyButtonObject.SetActive(true);
        resetButtonObject.SetActive(true);
        okButtonObject.SetActive(false);
        SelectFilter(0);
    }

    /// <summary>
    /// this method will apply all the selected filters and call the action if it is not null.
    /// </summary>
    public void ApplyFilter()
    {
        // Each list's selected cells are read back by their text and mapped to ids through the
        // stored model lists; allSelectedNames only feeds the analytics event.
        var selectedTeamIds = new List<string>();

        string selectedCollectionId = string.Empty;

        var selectedCollectionGroupIds = new List<string>();

        var selectedPositions = new List<string>();

        var selectedLockTypes = new List<string>();
        var allSelectedNames = new List<string>();

        for (var i = 1; i < teamCellItem.transform.parent.childCount; i++)
        {
            if (teamCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().isSelected)
            {
                string teamName = teamCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().itemText.text;
                var team = teams.Find(obj => obj.FullTeamName == teamName);
                // The team id goes into the request, while its short name goes to analytics.
                selectedTeamIds.Add(team.id.ToString());
                allSelectedNames.Add(team.name);
            }
        }

        for (var i = 1; i < collectionCellItem.transform.parent.childCount; i++)
        {
            if (collectionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().isSelected)
            {
                string collectionName = collectionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().itemText.text;
                Collection selectedCollection = collections.Find(obj => obj.nm == collectionName);
                // Only one collection id is sent: if several collection cells are selected, the
                // last one in child order wins.
                selectedCollectionId = selectedCollection.coll_id;
                allSelectedNames.Add(selectedCollection.nm);
            }
        }

        for (var i = 1; i < subCollectionCellItem.transform.parent.childCount; i++)
        {
            if (subCollectionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().isSelected)
            {
                string subCollectionName = subCollectionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().itemText.text;
                CollectionGroup selectedSubCollection = collectionGroups.Find(obj => obj.nm == subCollectionName);
                selectedCollectionGroupIds.Add(selectedSubCollection._id);
                allSelectedNames.Add(selectedSubCollection.nm);
            }
        }


        for (var i = 1; i < positionCellItem.transform.parent.childCount; i++)
        {
            if (positionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().isSelected)
            {
                string positionName = positionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().itemText.text;
                var selectedPosition = positions.Find(obj => obj == positionName);
                selectedPositions.Add(selectedPosition);
                allSelectedNames.Add(selectedPosition);
            }
        }


        // Lock labels become request values: TRADE adds bid and trade, STADIUM adds arena and
        // stadium, CONTEST adds contest, and LOW ENERGY becomes energy. Selecting TRADE and
        // STADIUM gives bid, trade, arena and stadium.
        for (var i = 0; i < lockCellItem.transform.parent.childCount; i++)
        {
            if (lockCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().isSelected)
            {
                string _lockName = lockCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().itemText.text;
                var _selectedPosition = lockType.Find(str => str == _lockName);
                if (_selectedPosition.Contains("TRADE"))
                {
                    selectedLockTypes.Add("bid");
                }
                if (_selectedPosition.Contains("ENERGY"))
                {
                    _selectedPosition = "energy";
                }
                if (_selectedPosition.Contains("STADIUM"))
                {
                    selectedLockTypes.Add("arena");
                }
                selectedLockTypes.Add(_selectedPosition.ToLower());
                // Analytics receives "energy" for the low-energy lock, but the upper-case label
                // for the others.
                allSelectedNames.Add(_selectedPosition);
            }
        }

        // The analytics module name comes from the current scene and stays empty in any other
        // scene.
        string _conytroller = string.Empty;
        if (GameManager.getInstance().sceneController.CurrentScene.Equals(SceneType.CardHunterUnity))
        {
            _conytroller = "CardHunter";
        }
        else if (GameManager.getInstance().sceneController.CurrentScene.Equals(SceneType.AlbumScene))
        {
            _conytroller = "Collection";
        }
        else if (GameManager.getInstance().sceneController.CurrentScene.Equals(SceneType.TradeScene))
        {
            _conytroller = "Trade";
        }

        // The request body combines all the selections with the user level and the current sort
        // fields; the last two arguments are fixed here.
        FilterBody reqParams = GameManager.getInstance().apiHandler.GetFilterBody(selectedTeamIds, selectedCollectionId, selectedCollectionGroupIds,
            selectedPositions, level, sortBy, sortOrder, selectedLockTypes, false, TradeCell.ETradeSubTabType.All);

        if (filterApply != null)
        {
            filterApply(reqParams);
        }

        // MoveFilter toggles, so it closes the panel when Apply is pressed while open; if
        // ApplyFilter runs while the panel is closed and canShow is true, this call opens it.
        MoveFilter();
        Dictionary<string, System.Object> dict = new Dictionary<string, System.Object>
            {
                {"SelectBy", allSelectedNames},
                {"sortBy", sortBy },
                {"Module",_conytroller }
            };
        // Logged after the listener has run, with the selected names, the sort id and the module
        // name.
        AnalyticsManager.FireAnalyticsEvent("FilterUsed", dict);
    }

    /// <summary>
    /// this method will reset all the filters to the default one.
    /// </summary>
    public void ResetFilter()
    {
        // Apply stays disabled until the next tap or select-all.
        applyButton.interactable = false;
        teamSelectAllObject.SetActive(false);
        subCollectionSelectAllObject.SetActive(false);
        positionSelectAllObject.SetActive(false);
        lockCardAllObject.SetActive(false);

        // Clearing both ids keeps the guard in PopulateSubCollectionPanel from skipping the next
        // fetch.
        selectedCollectionId = string.Empty;
        prevSelectedCollectionId = string.Empty;
        // The default tab depends on the filter type: the collection tab for TradeNeedCard, the
        // position tab for Collection and the team tab otherwise.
        if (_filterType == FilterType.TradeNeedCard)
        {
            SelectFilter(1);
        }
        else if (_filterType == FilterType.Collection)
        {
            SelectFilter(3);

        }
        else
        {
            SelectFilter(0);
        }
        subCollectionButton.interactable = false;

        // Every list except the album list is unselected, so the chosen album and its loaded
        // collections stay in place. Sort cells are cleared on screen, but sortBy and sortOrder
        // keep their last values.
        for (var i = 1; i < teamCellItem.transform.parent.childCount; i++)
        {
            teamCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().UnSelectItem();
        }

        for (var i = 1; i < subCollectionCellItem.transform.parent.childCount; i++)
        {
            subCollectionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().UnSelectItem();
        }

        for (var i = 1; i < positionCellItem.transform.parent.childCount; i++)
        {
            positionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().UnSelectItem();
        }

        for (var i = 1; i < collectionCellItem.transform.parent.childCount; i++)
        {
            collectionCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().UnSelectItem();
        }

        for (var i = 1; i < sortCellItem.transform.parent.childCount; i++)
        {
            sortCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterSortItem>().UnSelectItem();
        }

        for (var i = 1; i < lockCellItem.transform.parent.childCount; i++)
        {
            lockCellItem.transform.parent.GetChild(i).GetComponent<CommonFilterItem>().UnSelectItem();
        }

        // Applying right away sends the empty selection to the listener and runs MoveFilter, which
        // closes the panel if it is open.
        ApplyFilter();
    }
}

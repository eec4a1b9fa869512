/*
 * Shows the users of a live event in a TableView: OnEnable attaches the row-count and cell
 * delegates and reloads, and Start requests the event data and reloads again when it arrives. The
 * row count is the number of users, and computing it also toggles the empty-state object and, when
 * there are users, creates one box instance under the scene's top canvas. Setting
 * IsSingleAnimStarted makes the next Update reload once and destroy this object 6.5 seconds later.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class LiveUserView : MonoBehaviour
{
    [SerializeField]
    private TableView tableView;
    public RectTransform rect;
    public GameObject nodata;
    public bool IsSingleAnimStarted;
    public bool IsStopReloading;

    private List<LiveUser> liveUser = new List<LiveUser>();
    private List<UserLiveInsertCard> insertCarduser = new List<UserLiveInsertCard>();
    private List<UserLiveBaseCard> userBaseCard = new List<UserLiveBaseCard>();
    private LiveEventResponse model;

    public int totalCount;
    public int count;

    public string event_id;
    private GameObject goldBox;

    private void OnEnable()
    {
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;
        Reload();
    }

    /// <summary>
    /// Detaches the delegates so the table stops calling into this view, and destroys the box; a
    /// destroyed box compares equal to null under Unity's equality, so a later count call creates a
    /// new one.
    /// </summary>
    private void OnDisable()
    {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
        if (goldBox != null)
        {
            Destroy(goldBox.gameObject);
        }
    }

    private void Start()
    {
        totalCount = 6;

        DOTween.Init();
        // The request's callback stores the data and reloads the table. The Reload
        // below runs as soon as the request is issued.
        GameManager.getInstance().apiHandler.GetLiveView(false, event_id, (success, _model) =>
        {
            // The response is dropped if this component was destroyed first, and the table is
            // reloaded only while enabled, when the delegates are attached.
            if (this != null)
            {
                if (success)
                {
                    model = _model;
                    liveUser = model.data.users;
                    insertCarduser = model.data.insert_card_users;
                    userBaseCard = model.data.user_base_cards;
                    if (isActiveAndEnabled)
                    {
                        Reload();
                    }
                }
            }
        });
        Reload();
    }

    private void Update()
    {
        if (IsSingleAnimStarted)
        {
            // Cleared first so the reload and the scheduled destroy run once per setting of the
            // flag.
            IsSingleAnimStarted = false;
            Reload();
            Destroy(gameObject, 6.5f);
        }
    }

    public void Reload()
    {
        tableView.Reload();
    }

    public int CellCountForTableView(TableView sender)
    {
        if (nodata != null)
        {
            if (liveUser.Count == 0)
            {
                nodata.SetActive(true);
            }
            else
            {
                // The box is created once, and only when nodata is assigned; it is parented to the
                // topCanvas of the SceneHandler on the object named Canvas, keeping its local
                // layout.
                if (goldBox == null)
                {
                    goldBox = Instantiate(Resources.Load("Prefabs/CaseBreaker/Box_CaseBreaker")) as GameObject;
                    SceneHandler sceneHandler = GameObject.Find("Canvas").GetComponent<SceneHandler>();
                    goldBox.transform.SetParent(sceneHandler.topCanvas.transform, false);
                }

                nodata.SetActive(false);
            }
        }
        if (liveUser.Count != 0)
        {
            return liveUser.Count;
        }
        return 0;
    }

    public void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        if (cell != null && insertCarduser != null && liveUser != null && userBaseCard != null)
        {
            UserLiveInsertCard insertCard = null;
            if (index < insertCarduser.Count)
            {
                insertCard = insertCarduser[index];
            }
        }
    }

    private string OnGetURL(TableView sender)
    {
        return string.Empty;
    }

    private bool OnAPICall(TableView sender)
    {
        return false;
    }
}

/*
 * Feeds a list of VIPData into a TableView and binds each shown cell's StoreVIPItem to that data
 * and to this object as its selection handler. The table callbacks are connected only while the
 * component is enabled. SetData replaces the list, reloads, and shows a localized message when the
 * list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class StoreVIPScrollView : MonoBehaviour, ISelectCell
{
    public List<VIPData> items;
    public Text wipText;
    public string _drivenFrom;
    public SceneHandler _sceneHandler;
    private GameObject xpPanel;
    private ScoreUpdateHandler scoreUpdateHandler;
    [SerializeField]
    private TableView tableView;
    /// <summary>
    /// Hooking up in OnEnable and clearing in OnDisable keeps a disabled view from being asked for
    /// cells.
    /// </summary>
    private void OnEnable()
    {
        tableView.cellCountForTableView = CellCountForTableView;
        tableView.willShowCellAtIndex = WillShowCellAtIndex;
    }
    private void OnDisable()
    {
        tableView.cellCountForTableView = null;
        tableView.willShowCellAtIndex = null;
    }
    private void Start()
    {
        Reload();
    }
    public void Reload()
    {
        tableView.Reload();
    }
    private int CellCountForTableView(TableView sender)
    {
        // Reads items directly, so the list must be set, in the inspector or through SetData,
        // before any reload.
        return items.Count;
    }
    private void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
    {
        VIPData data = items[index];
        cell.GetComponent<StoreVIPItem>().SetData(data, _drivenFrom, _sceneHandler, this);
    }
    public void SetData(List<VIPData> vipList, string drivenFrom, SceneHandler handler, GameObject xpPanel)
    {
        this.xpPanel = xpPanel;
        _sceneHandler = handler;
        this.items = vipList;
        _drivenFrom = drivenFrom;
        Reload();
        // An empty list shows the localized "not available" text in place of the items.
        if (vipList.Count == 0)
        {
            wipText.gameObject.SetActive(true);
            wipText.text = LocalizationManager.Instance.GetText("VipPacksorBoxesnotavailable");
        }
        else
        {
            wipText.gameObject.SetActive(false);
        }
    }
    #region ISelectCell Methods
    public void OnSelectCell(TableViewCell selectedCell, bool isCellSelected)
    {
        if (isCellSelected)
        {
            // A selected item starts a HUD animation from zero and hides the XP panel until
            // OnAnimationFinished shows it again. xpPanel comes from SetData, so SetData must be
            // called first.
            scoreUpdateHandler = GameManager.getInstance().dataHandler.StartHudAnimation(0, 0);
            scoreUpdateHandler.OnAnimationCompleted += OnAnimationFinished;
            xpPanel.SetActive(false);
        }
    }
    public bool CanSelectCell(TableViewCell selectedCell)
    {
        // Always refuses, so callers that check this first, as CardCell does, never reach
        // OnSelectCell.
        return false;
    }
    public System.Collections.Hashtable OnGetControllerData()
    {
        return null;
    }
    #endregion ISelectCell Methods
    void OnAnimationFinished()
    {
        if (scoreUpdateHandler != null)
        {
            // Unsubscribing keeps a later animation from firing this handler a second time.
            scoreUpdateHandler.OnAnimationCompleted -= OnAnimationFinished;
        }
        xpPanel.SetActive(true);
    }
}

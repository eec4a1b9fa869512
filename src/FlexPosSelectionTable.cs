/*
 * Offers three player positions as toggles in one group and passes the picked cell to
 * MyTeamController. Each OnEnable destroys the cells it made before and builds new ones from a
 * prefab, naming each cell's GameObject after a tag string. Selecting a cell stores it as
 * tagObject. setTagName later hands that object to the team controller, or asks the controller to
 * clear its highlight when nothing is picked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class FlexPosSelectionTable : BaseView {

    public ToggleGroup group;

    public GameObject durationCellCache;
    public RectTransform cellsCentent;

    private List<string> playerPositions;
    private List<string> playerPositionsTags;

    public Action<int> onDurationAlertDestroy;

    private int selectedDuration;
    private FlexSelectionCell selectedCell;
    public MyTeamController teamController;
    public GameObject tagObject;
    private List<GameObject> flexPos = new List<GameObject>();

    private void OnEnable ()
    {
        // The two lists are paired by index: the label at i is shown on the cell and the tag at i
        // becomes its GameObject name, so both lists must stay the same length.
        playerPositions = new List<string>();
        playerPositionsTags = new List<string>();
        playerPositions.Add("WIDE RECEIVER [WR]");
        playerPositions.Add("RUNNING BACK [RB]");
        playerPositions.Add("TIGHTEND [TE]");

        playerPositionsTags.Add("WR12");
        playerPositionsTags.Add("RB12");
        playerPositionsTags.Add("FelxTight");


        int n = flexPos.Count;
        int count;
         
        // Clearing the earlier cells first keeps repeated enabling from stacking duplicates under
        // cellsCentent.
        for(count = 0; count < n; count++)
        {
            var objFlexPos = flexPos[count];
            Destroy(objFlexPos);
            objFlexPos = null;
        }

        flexPos.Clear();
        GameObject tempObj = null;

        for (int i = 0; i < playerPositions.Count; i++)
        {
            tempObj = Instantiate(durationCellCache);
            tempObj.name = playerPositionsTags[i];
            tempObj.transform.SetParent(cellsCentent, false);

            // i becomes the cell's Index, and OnSelectCell is called back when the cell's toggle
            // turns on.
            tempObj.GetComponent<FlexSelectionCell>().Load(playerPositions[i], i, group, OnSelectCell);

            tempObj.gameObject.SetActive(true);
            flexPos.Add(tempObj);
        }

       
    }

    /// <summary>
    /// Only the callback is kept; the trade and friend arguments are not read.
    /// </summary>
    public void Initialize(TradeResponse tradeData, BidUserDetails friend, Action<int> action)
    {
        onDurationAlertDestroy = action;
    }

    protected override void OnDestroy()
    {
        playerPositions = null;
        onDurationAlertDestroy = null;
    }

    void OnSelectCell(FlexSelectionCell cell)
    {
        selectedCell = cell;
        tagObject = selectedCell.gameObject;
    }

    public void OnCancel(GameObject destroyObj)
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        if (onDurationAlertDestroy != null)
            onDurationAlertDestroy(selectedDuration);

        UIManager.Instance.BackToPreviousScreen();
    }

    public void setTagName()
    {

        if(tagObject != null)
        {
            teamController.setTagName(tagObject);
        }
        else
        {
            teamController.showHIglightedImage(null);
        }

    }

    public void OnSend(GameObject destroyObj)
    {
       
    }

    private void ShowAlert(string title, string decription)
    {
        UIManager.Instance.alertViewController.CreateAlert(title, decription, AlertType.OKCancel, new List<string>() { LocalizationManager.Instance.GetText("Ok").ToUpper() });
    }
}

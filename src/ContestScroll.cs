/*
 * Hooks a TableView's cell-count and cell callbacks while enabled, clears them when disabled, and
 * reloads the table on Start.
 */
using UnityEngine;
using ContestTab;
using System.Collections.Generic;

public class ContestScroll : MonoBehaviour {

	[SerializeField]
	private TableView tableView;

	void OnEnable () {
		tableView.cellCountForTableView = CellCountForTableView;
		tableView.willShowCellAtIndex = WillShowCellAtIndex;
	}

    void OnDisable () {
		tableView.cellCountForTableView = null;
		tableView.willShowCellAtIndex = null;
	}

    void Start ()
    {
        Reload();
    }

	void OnDestroy()
	{
	}

	public void Reload() {
        tableView.Reload();
	}

	public void SetData(List<PackDetail> userList)
	{   
	}

	#region - TableView delegates -
	int CellCountForTableView (TableView sender)
	{
		
		return 5;
	}

	void WillShowCellAtIndex (TableView sender, TableViewCell cell, int index)
	{
		
	}
	#endregion
	
}

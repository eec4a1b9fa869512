/*
 * Feeds a TableView by hooking its cell-count and cell callbacks while enabled and unhooking them
 * when disabled, then reloads the table on Start; SetData only stores the pack list.
 */
using UnityEngine;
using ContestTab;
using System.Collections.Generic;

public class ContestSchedules : MonoBehaviour {

	[SerializeField]
	private TableView tableView;

    public List<PackDetail> items; 
	private List<PackDetail> searchedItems;

	/// <summary>
	/// Hooked again on every enable because OnDisable clears both callbacks.
	/// </summary>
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
		items = userList;    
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

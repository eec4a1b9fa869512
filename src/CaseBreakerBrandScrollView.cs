/*
 * A paged list of active brands shown in a load-more table view. Start, and each later OnEnable,
 * wires the table's callbacks, shows a spinner and fetches the first page half a second later.
 * OnDisable unhooks the callbacks and cancels a pending fetch. GetResponse replaces the list with
 * a fresh page, while GetAPICall runs when the table asks for more and appends the next page.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CaseBreakerBrandScrollView : BaseView
{
	public LoadMoreTableView tableView;
	private GameObject xpPanel;
	public GameObject loadingBar;
	public GameObject nodata;
	public UnityEngine.UI.Text refreshText;
	public long timeStamp;
	public int elapsedTime;
	bool isloaded;
	List<Brand> brands = new List<Brand> ();
	public GameObject tutorialPanel;
	public string deepLinkBrandName;

	protected override void Start ()
	{
		base.Start ();
		// The tutorial shows once, keyed in PlayerPrefs by this object's name; any stored value
		// counts as already seen.
		if (tutorialPanel != null && PlayerPrefs.HasKey (this.name) == false) {
			PlayerPrefs.SetString (this.name, "true");
			tutorialPanel.SetActive (true);
		}
		// OnEnable runs before Start on the first activation, so this flag keeps OnEnable from
		// fetching until Start has handled the first load.
		isloaded = true;
		nodata.SetActive (false);
		brands = new List<Brand> ();
		tableView.cellCountForTableView = CellCountForTableView;
		tableView.willShowCellAtIndex = WillShowCellAtIndex;
		tableView.OnAPICall = OnAPICall;
		tableView.OnGetURL = OnGetURL;
		GameManager gameManager = GameManager.getInstance ();
		gameManager.startLoadingSpinner (UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
		Invoke ("GetResponse", 0.5f);
	}

	void OnEnable ()
	{
		if (isloaded) {
			// Paging is rewound so the fresh fetch starts at the first page.
			tableView.PageNo = 0;
			nodata.SetActive (false);
			brands = new List<Brand> ();
			tableView.cellCountForTableView = CellCountForTableView;
			tableView.willShowCellAtIndex = WillShowCellAtIndex;
			tableView.OnAPICall = OnAPICall;
			tableView.OnGetURL = OnGetURL;
			GameManager gameManager = GameManager.getInstance ();
			gameManager.startLoadingSpinner (UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
			Invoke ("GetResponse", 0.5f);
		}
	}

	void OnDisable ()
	{
		tableView.cellCountForTableView = null;
		tableView.willShowCellAtIndex = null;
		tableView.OnAPICall = null;
		tableView.OnGetURL = null;
		// Clearing deepLinkBrandName on disable limits a deep link to the visit it was set for.
		deepLinkBrandName = null;
		if (IsInvoking ("GetResponse")) {
			CancelInvoke ("GetResponse");
		}
	}

	public void Reload ()
	{
		tableView.Reload ();
	}

	int CellCountForTableView (TableView sender)
	{
		return brands.Count;
	}

	void WillShowCellAtIndex (TableView sender, TableViewCell cell, int index)
	{
		Brand brand = brands [index];
		cell.GetComponent<CaseBreakerBrandItem> ().SetData (brand);
	}

	public void GetResponse ()
	{
		GameManager gameManager = GameManager.getInstance ();
		gameManager.startLoadingSpinner (UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
		gameManager.apiHandler.GetBrandsData (true, "ACTIVE", tableView.PageNo.ToString (), tableView.limit.ToString (), delegate(bool sucess, BrandResponseModel model) {
			UnityMainThreadDispatcher.Instance ().Enqueue (() => {
				// Unity's null check makes a destroyed view ignore late replies. On failure only
				// the spinner stops and the current list stays.
				if (this != null && sucess == true) {
					brands = new List<Brand> (model.data);
					// For example, brands A, B, C with deepLinkBrandName "C" become C, A, B; a
					// name not on this page leaves the order unchanged.
					if (!string.IsNullOrEmpty (deepLinkBrandName)) {
						var brand = brands.Find (obj => obj.name == deepLinkBrandName);
						if (brand != null) {
							brands.Remove (brand);
							brands.Insert (0, brand);
						}
					}
					timeStamp = model.timestamp;
					elapsedTime = 0;

					if (brands.Count > 0) {
						nodata.SetActive (false);

					} else {
						nodata.SetActive (true);

						tableView.DisableLoadMore ();
					}
					Reload ();
					// A first page shorter than limit means there are no more pages, e.g. 12
					// brands with a limit of 20 turns load-more off.
					if (brands.Count < tableView.limit) {
						tableView.DisableLoadMore ();
					}

					gameManager.stopLoadingSpinner ();

				} else {
					gameManager.stopLoadingSpinner ();
				}
			});
		});
	}

	/// <summary>
	/// Starts the next-page fetch and returns true at once, before any reply arrives.
	/// </summary>
	bool OnAPICall (TableView sender)
	{
		GetAPICall ();
		return true;
	}

	string OnGetURL (TableView sender)
	{
		return string.Empty;
	}

	private void GetAPICall ()
	{		
		GameManager gameManager = GameManager.getInstance ();
		gameManager.startLoadingSpinner (UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
		gameManager.apiHandler.GetBrandsData (true, "ACTIVE", tableView.PageNo.ToString (), tableView.limit.ToString (), delegate(bool sucess, BrandResponseModel model) {
			UnityMainThreadDispatcher.Instance ().Enqueue (() => {
				if (this != null && sucess == true) {
					// New brands are appended to those already loaded; a null or empty list is
					// replaced instead.
					if (brands != null && brands.Count > 0) {
						brands.AddRange (model.data);
					} else {
						brands = new List<Brand> (model.data);
					}
					timeStamp = model.timestamp;
					elapsedTime = 0;
					Reload ();
					if (brands.Count > 0) {
						nodata.SetActive (false);
					} else {
						nodata.SetActive (true);

						tableView.DisableLoadMore ();
					}
					// This check uses the size of the new page rather than the whole list: with a
					// limit of 20, a second page of 7 turns load-more off even though 27 brands
					// are shown.
					if (model.data.Count < tableView.limit) {
						tableView.DisableLoadMore ();
					}
					gameManager.stopLoadingSpinner ();
				} else {
					gameManager.stopLoadingSpinner ();
				}
			});
		});
	}

	/// <summary>
	/// Plays the panel's Disable animation and hides the panel half a second later, giving the
	/// animation time to run.
	/// </summary>
	public void DisableTutorialPanel ()
	{
		tutorialPanel.GetComponentInChildren<Animator> ().Play ("Disable");
		Invoke ("DisablePopup", 0.5f);
	}

	private void DisablePopup ()
	{
		tutorialPanel.SetActive (false);
	}
}

/*
 * Shows the user's collections list. On Start it shows a loading spinner and asks the API handler
 * for collections. A successful reply is appended to the local list, and the rendering is queued
 * onto the main-thread dispatcher. SetCollectionView then sorts the list, hands it to the
 * CollectionView component and stops the spinner. A failed reply only stops the spinner. Pushing a
 * sub-view hides the collection grid, and popping the last one shows it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AlbumView : PaniniBase
{
	public GameObject collectionView;
	public GameObject noCollectionsText;

	/// <summary>
	/// Filled only by the API callback and read by SetCollectionView, which sorts it in place.
	/// </summary>
	private List<Collection> collections = new List<Collection> ();

	protected override void Awake()
	{
		// Hidden at startup so that it appears only when a successful fetch comes back empty.
		noCollectionsText.SetActive (false);
		base.Awake ();
	}
		
	protected override void Start()
	{
		base.Start ();
		GameManager.getInstance ().startLoadingSpinner (UIManager.Instance.UINatigationController.CurrentView.SceneHandler.topCanvas.transform);
		this.SceneHandler.OnSceneLoaded ();

		GetCollection ();
		UINavigationController.topPanel.go_TextScroll.SetActive (false);
		UINavigationController.topPanel.titleText.gameObject.SetActive (false);
		Dictionary<string, object> parameters = new Dictionary<string, object> ();
		parameters.Add ("ScreenName", "Collection");
		AnalyticsManager.FireAnalyticsEvent ("ScreenEvent", parameters);
	}


	private void GetCollection ()
	{
		// The callback fills the list, but all Unity object work goes through
		// UnityMainThreadDispatcher so that SetCollectionView runs on the main thread.
		GameManager.getInstance ().apiHandler.GetAllCollectionForAlbumId (true,"all",string.Empty, "100",
			(isCollectionSuccess, collectionList) => 
			{
				if (isCollectionSuccess) {
					for (int i = 0; i < collectionList.Count; i++) {
						collections.Add (collectionList[i]);
					}
					UnityMainThreadDispatcher.Instance().Enqueue(delegate()
					{
						this.SetCollectionView();
					});
				} else {
					// On failure the view is left unpopulated, and the empty-state text stays
					// hidden.
					GameManager.getInstance ().stopLoadingSpinner ();
				}
			});

	}



	private void SetCollectionView ()
	{
		// An empty list still flows through sorting, SetData and stopping the spinner.
		if (collections.Count == 0) {
			noCollectionsText.SetActive (true);
		}
		// Sorts by ord_of_listing, with name breaking ties. For example, (1,"B"), (1,"A"), (0,"C")
		// becomes C, A, B.
		collections.Sort((x,y) => 
		{
			int order = x.ord_of_listing.CompareTo(y.ord_of_listing);
			return order != 0 ? order : x.nm.CompareTo(y.nm);
		});
		collectionView.GetComponent<CollectionView> ().SetData (collections, SceneHandler);
		AnalyticsManager.FirePage ("COLLECTIONS");
		AnalyticsManager.FireActivity ("Collections");
		GameManager.getInstance ().stopLoadingSpinner ();
	}

	public override void OnAddSubView ()
	{
		base.OnAddSubView ();
		// Hidden while a pushed sub-view covers this screen.
		collectionView.SetActive (false);
	}

	public override void OnRemoveLastSubView ()
	{
		base.OnRemoveLastSubView ();
		// Restored once the last sub-view is popped.
		collectionView.SetActive (true);
	}
}

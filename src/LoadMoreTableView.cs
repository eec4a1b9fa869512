/*
 * Adds paging to a table view and keeps a load-more control after the last row. LoadMoreAction
 * invokes OnGetURL, clears the cache and hides the control. Unless the page cap is hit, it then
 * advances PageNo and invokes OnAPICall. Afterwards Reload, ReloadLoadMore or RefreshLoadMore call
 * AdjustLoadMoreButton, which moves the control into the content below the rows and grows the
 * content to fit it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadMoreTableView : TableView {

	public RectTransform loadMore;
	public RectTransform content;

	/// <summary>
	/// Raised before OnAPICall runs, so the callback sees the page being requested: 1 on the first
	/// call.
	/// </summary>
	private int pageNo;

	[Tooltip("no of cells in page")]
	public int limit = 10;
	[Tooltip("-1 is for infinte page limit")]
	public int maxPageCount = 5;


	public int PageNo
	{
		get { return pageNo; }
		set { pageNo = value; }
	}

	/// <summary>
	/// Both callbacks must be set, or LoadMoreAction does nothing.
	/// </summary>
	public Func<TableView, string> OnGetURL = null;
	public Func<TableView, bool> OnAPICall = null;

	protected override void Awake()
	{
		base.Awake();
		// The rows' parent: the table's scroll view's content.
		if (ScrollViewRect != null)
		{
			content = ScrollViewRect.content;
		}
		if( loadMore != null)
		{
			loadMore.gameObject.SetActive(false);
		}
	}

	public override void Reload()
	{
		base.Reload();
		//adjust the load more botton 
		AdjustLoadMoreButton();
	}

	public void ReloadLoadMore()
	{
		if (this == null)
		{
			return;
		}

		// Kept across Reload so the view stays at its current scroll position.
		var anchoredPosition = ScrollViewRect.content.anchoredPosition;
		Reload();
		ScrollViewRect.content.anchoredPosition = anchoredPosition;

		//adjust the load more botton 
		AdjustLoadMoreButton();
	}

	public void RefreshLoadMore()
	{
		LoadMore();
		AdjustLoadMoreButton();
	}

	public virtual void LoadMoreAction()
	{

		if (OnGetURL == null ||
			OnAPICall == null)
		{
			return;
		}
		OnGetURL(this);
		//clear the container
		ClearCache();

		if( loadMore != null)
		{
			loadMore.SetParent(content.parent, false);
			loadMore.gameObject.SetActive(false);
		}
		// With maxPageCount 5, a call at pageNo 5 stops here and no request is made; -1 never
		// stops.
		if (pageNo >= maxPageCount && maxPageCount != -1)
		{
			if (loadMore != null)
			{
				loadMore.SetParent(content.parent, false);
				loadMore.gameObject.SetActive(false);
			}
			return;
		}

		pageNo++;

		OnAPICall(this);
	}

	void AdjustLoadMoreButton()
	{
		if (loadMore == null) { return; }
		//Move load more botton at last cell and active it
		loadMore.SetParent(content.parent, false);
		if( loadMore.gameObject.activeSelf == false)
		{
			loadMore.gameObject.SetActive(true);
		}

		Vector2 sizeDeltaOne = content.sizeDelta;
		Vector2 anchorPosOne = loadMore.anchoredPosition;

		// The control was just moved to the content's parent, so this counts only rows; with none,
		// it stays hidden.
		if (content.childCount > 0)
		{
			loadMore.SetParent(content, false);
			if (isGridLayOutRequired)
			{
				// For an 80-high control this gives y 60 and grows the content by 100; the list
				// branch below gives y 40 and grows it by 80.
				loadMore.anchoredPosition = new Vector2(anchorPosOne.x, loadMore.sizeDelta.y - (loadMore.sizeDelta.y * 0.25f));
				content.sizeDelta = new Vector2(sizeDeltaOne.x, sizeDeltaOne.y + loadMore.sizeDelta.y + (loadMore.sizeDelta.y * 0.25f));
			}
			else
			{
				loadMore.anchoredPosition = new Vector2(anchorPosOne.x, loadMore.sizeDelta.y / 2);
				content.sizeDelta = new Vector2(sizeDeltaOne.x, sizeDeltaOne.y + loadMore.sizeDelta.y);
			}
		
		}
		else
		{
			loadMore.gameObject.SetActive(false);
		}
	}

	public void DisableLoadMore()
	{
		if (loadMore != null)
			loadMore.gameObject.SetActive(false);
	}
}

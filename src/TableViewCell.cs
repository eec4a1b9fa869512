// The game's TableViewCell, written from its callers: the base of every row that a TableView creates and reuses.
using System;
using UnityEngine;

public class TableViewCell : MonoBehaviour {

	/// <summary>
	/// The table that created this cell. Set by the TableView, and by cells that are loaded by hand;
	/// null for a cell that is not in a table.
	/// </summary>
	[NonSerialized]
	public TableView tableView;

	/// <summary>
	/// The controller that the cell reports taps to. Each cell's Load sets it.
	/// </summary>
	[NonSerialized]
	public ISelectCell iSelectCell;

	private RectTransform rectTransform;

	// Anchor and pivot of a shown cell, and of a hidden one (parked just outside the content's edge).
	private TextAnchor showAnchor = TextAnchor.UpperLeft;
	private TextAnchor showPivot = TextAnchor.UpperLeft;
	private TextAnchor hideAnchor = TextAnchor.UpperLeft;
	private TextAnchor hidePivot = TextAnchor.UpperRight;

	public virtual void Awake()
	{
		rectTransform = transform as RectTransform;
	}

	public void SetShowAnchors(TextAnchor anchor, TextAnchor pivot)
	{
		showAnchor = anchor;
		showPivot = pivot;
	}

	public void SetHideAnchors(TextAnchor anchor, TextAnchor pivot)
	{
		hideAnchor = anchor;
		hidePivot = pivot;
	}

	/// <summary>
	/// Places the cell at its offset from the show anchor.
	/// </summary>
	internal void Show(Vector2 offset)
	{
		Place(showAnchor, showPivot, offset);
	}

	/// <summary>
	/// Keeps the offset but swaps to the hide anchors, which put the cell outside the content.
	/// </summary>
	internal void Hide()
	{
		Place(hideAnchor, hidePivot, Rect.anchoredPosition);
	}

	private RectTransform Rect {
		get {
			if (rectTransform == null) {
				rectTransform = transform as RectTransform;
			}
			return rectTransform;
		}
	}

	private void Place(TextAnchor anchor, TextAnchor pivot, Vector2 offset)
	{
		var rect = Rect;
		var anchorPoint = AnchorPoint(anchor);
		rect.anchorMin = anchorPoint;
		rect.anchorMax = anchorPoint;
		rect.pivot = AnchorPoint(pivot);
		rect.anchoredPosition = offset;
	}

	// UpperLeft is (0, 1), LowerRight is (1, 0).
	private static Vector2 AnchorPoint(TextAnchor anchor)
	{
		int i = (int)anchor;
		return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
	}
}

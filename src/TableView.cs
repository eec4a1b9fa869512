// The game's TableView, written from its callers: a list or grid of cells inside a ScrollRect, one cell per row
// of the data source, laid out by the flows and the spacer of TableViewHelpers.
using System;
using System.Collections.Generic;
using TableViewHelpers;
using UnityEngine;
using UnityEngine.UI;

public class TableView : MonoBehaviour, IContainer {

	public enum Direction { TopToBottom, LeftToRight, RightToLeft }

	[Tooltip("cloned for each row")]
	public TableViewCell cellPrefab;
	[Tooltip("shown by a cell while its image downloads")]
	public Sprite placeHolder;
	[Tooltip("several cells on a line, as many as the view holds")]
	public bool isGridLayOutRequired;
	[Tooltip("the way the rows run")]
	public Direction direction = Direction.TopToBottom;

	/// <summary>
	/// The data source: the number of rows, and the filling of a row's cell. Users set them while
	/// enabled and clear them when disabled; a table with no count shows no rows.
	/// </summary>
	public Func<TableView, int> cellCountForTableView;
	public Action<TableView, TableViewCell, int> willShowCellAtIndex;

	private ScrollRect scrollRect;
	private ISpacer spacer;
	private IFlow flow;
	private int cellWidth;
	private int cellHeight;

	// Shown cells, index = row. Cells of removed rows wait, inactive, in reusableCells.
	private readonly List<TableViewCell> cells = new List<TableViewCell>();
	private readonly List<TableViewCell> reusableCells = new List<TableViewCell>();

	public ScrollRect ScrollViewRect {
		get {
			if (scrollRect == null) {
				scrollRect = GetComponent<ScrollRect>();
			}
			return scrollRect;
		}
	}

	public IFlow Flow {
		get { return flow; }
	}

	protected virtual void Awake()
	{
		// A template that sits in the scene under the table is not a row itself.
		if (cellPrefab != null && cellPrefab.transform.IsChildOf(transform)) {
			cellPrefab.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows every row of the data source from the top: cells already shown are reused in order,
	/// missing ones are created and those left over are put aside.
	/// </summary>
	public virtual void Reload()
	{
		cells.RemoveAll(cell => cell == null);
		int count = RowCount();
		CreateLayout(count);

		while (cells.Count > count) {
			Recycle(cells[cells.Count - 1]);
			cells.RemoveAt(cells.Count - 1);
		}
		for (int i = 0; i < count; i++) {
			if (i == cells.Count) {
				cells.Add(TakeCell());
			}
			ShowCell(i);
		}
		AutoSize();
		ScrollViewRect.content.anchoredPosition = Vector2.zero;
	}

	/// <summary>
	/// Adds the rows that the data source gained since the last load, keeping the shown cells and
	/// the scroll position.
	/// </summary>
	public void LoadMore()
	{
		cells.RemoveAll(cell => cell == null);
		if (flow == null) {
			Reload();
			return;
		}
		int count = RowCount();
		for (int i = cells.Count; i < count; i++) {
			spacer.Insert(i);
			cells.Add(TakeCell());
			ShowCell(i);
		}
		AutoSize();
	}

	/// <summary>
	/// Destroys the cells kept for reuse.
	/// </summary>
	public void ClearCache()
	{
		foreach (var cell in reusableCells) {
			if (cell != null) {
				Destroy(cell.gameObject);
			}
		}
		reusableCells.Clear();
	}

	/// <summary>
	/// Sizes the content along the scroll direction to hold every row.
	/// </summary>
	public void AutoSize()
	{
		var content = ScrollViewRect.content;
		var size = content.sizeDelta;
		int count = cells.Count;
		if (count == 0) {
			size = direction == Direction.TopToBottom ? new Vector2(size.x, 0) : new Vector2(0, size.y);
		}
		else {
			var last = flow.GetCellOffset(count - 1);
			if (direction == Direction.TopToBottom) {
				size.y = Mathf.Abs(last.y) + cellHeight;
			}
			else {
				size.x = Mathf.Abs(last.x) + cellWidth;
			}
		}
		content.sizeDelta = size;
	}

	/// <summary>
	/// Loads an image into a sprite named fileName, through the game's image download, which keeps
	/// a copy at folder/fileName. The callback gets null when the download fails.
	/// </summary>
	public void DownLoadSprite(string url, string folder, string fileName, Action<Sprite> callback)
	{
		StartCoroutine(GameManager.getInstance().apiHandler.DownloadImage(url, folder, fileName, callback));
	}

	private int RowCount()
	{
		return cellCountForTableView != null ? Mathf.Max(0, cellCountForTableView(this)) : 0;
	}

	private void CreateLayout(int count)
	{
		var cellSize = ((RectTransform)cellPrefab.transform).sizeDelta;
		cellWidth = Mathf.Max(1, Mathf.RoundToInt(cellSize.x));
		cellHeight = Mathf.Max(1, Mathf.RoundToInt(cellSize.y));

		var viewSize = ((RectTransform)ScrollViewRect.transform).sizeDelta;
		bool vertical = direction == Direction.TopToBottom;
		// In a grid, a vertical table fills rows as wide as the view, a horizontal one columns as
		// high as the view.
		int fixedValue = 1;
		if (isGridLayOutRequired) {
			fixedValue = vertical ? Mathf.FloorToInt(viewSize.x / cellWidth) : Mathf.FloorToInt(viewSize.y / cellHeight);
			fixedValue = Mathf.Max(1, fixedValue);
		}

		spacer = new UniformSpacer(cellWidth, cellHeight, count, fixedValue, vertical, 0, 0);
		switch (direction) {
			case Direction.LeftToRight:
				flow = new LeftToRightGrid(ScrollViewRect, spacer, fixedValue);
				break;
			case Direction.RightToLeft:
				flow = new RightToLeftGrid(ScrollViewRect, spacer, fixedValue);
				break;
			default:
				flow = new TopToBottomGrid(ScrollViewRect, spacer, fixedValue);
				break;
		}
	}

	private TableViewCell TakeCell()
	{
		var content = ScrollViewRect.content;
		TableViewCell cell = null;
		while (cell == null && reusableCells.Count > 0) {
			cell = reusableCells[reusableCells.Count - 1];
			reusableCells.RemoveAt(reusableCells.Count - 1);
		}
		if (cell != null) {
			cell.transform.SetParent(content, false);
			cell.transform.SetAsLastSibling();
		}
		else {
			cell = Instantiate(cellPrefab, content, false);
		}
		cell.tableView = this;
		cell.gameObject.SetActive(true);
		return cell;
	}

	private void ShowCell(int index)
	{
		var cell = cells[index];
		flow.ConfigureCell(cell, index);
		cell.Show(flow.GetCellOffset(index));
		if (willShowCellAtIndex != null) {
			willShowCellAtIndex(this, cell, index);
		}
	}

	// Kept under the table itself, out of the content, so the content holds only shown rows.
	private void Recycle(TableViewCell cell)
	{
		cell.Hide();
		cell.gameObject.SetActive(false);
		cell.transform.SetParent(transform, false);
		reusableCells.Add(cell);
	}
}

// The tables' users import these namespaces.
namespace UnityEngine.UI.Scroller {
}

namespace PagedScrollView {
}

namespace UI {
}

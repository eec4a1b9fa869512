// The game's InfinitePageScroll, written from its callers: a PageScroll whose page index runs on without end in
// both directions; page i shows the panel's child i modulo totalCount, laid next to its neighbours.
using UnityEngine;

public class InfinitePageScroll : PageScroll {

	/// <summary>
	/// The number of distinct pages: the panel's children, counted as they are now (pages may be
	/// added after Start).
	/// </summary>
	protected int totalCount {
		get { return panel != null ? panel.childCount : 0; }
	}

	/// <summary>
	/// Goes to any page index, past the last page or before the first; does nothing while the
	/// panel holds no page.
	/// </summary>
	public override void OnPageSelect(int index)
	{
		if (totalCount <= 0) {
			return;
		}
		if (index == currentPage) {
			MoveTo(currentPage);
			return;
		}
		Animate(index);
	}

	/// <summary>
	/// Lays each child at the slot nearest to the page shown that repeats it, then moves there.
	/// </summary>
	public override void Animate(int index)
	{
		int pages = totalCount;
		float width = PageWidth;
		for (int child = 0; child < pages; child++) {
			int slot = ((child - index) % pages + pages) % pages;
			if (slot > pages / 2) {
				slot -= pages;
			}
			var page = (RectTransform)panel.GetChild(child);
			page.anchoredPosition = new Vector2((index + slot) * width, page.anchoredPosition.y);
		}
		base.Animate(index);
	}
}

/*
 * Lays out a grid that scrolls left to right. The spacer turns the content's x scroll and the view
 * width into a visible index range. Each cell's offset is the spacer's position plus padding, with
 * indices grouped in runs of FixedValue, which must not be 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TableViewHelpers {
	public class LeftToRightGrid : IFlow {
		private ScrollRect ScrollRect;
		private ISpacer Spacer;

		private int ViewWidth;
		private int FixedValue;

		public LeftToRightGrid (ScrollRect scrollRect, ISpacer spacer, int fixedValue)
		{
			ScrollRect = scrollRect;
			Spacer = spacer;
			FixedValue = fixedValue;
			var transform = scrollRect.transform as RectTransform;
			ViewWidth = Mathf.CeilToInt (transform.sizeDelta.x);
		}

		public void ConfigureCell (TableViewCell cell, int index)
		{
			cell.SetShowAnchors (TextAnchor.LowerLeft, TextAnchor.LowerLeft);
			cell.SetHideAnchors (TextAnchor.UpperLeft, TextAnchor.LowerLeft);
		}

		public Point GetVisibleCellRange ()
		{
			// Content x goes negative when scrolled right; x -300 with width 800 checks 300 to
			// 1100.
			var screenStart = -Mathf.RoundToInt (ScrollRect.content.anchoredPosition.x);
			var screenEnd = screenStart + ViewWidth;
			return Spacer.GetVisibleCellRange (screenStart, screenEnd);
		}

		public Vector2 GetCellOffset (int index)
		{
			return GetCellOffset (index, 0, 0);
		}

		public Vector2 GetCellOffset (int index, int paddingX, int paddingY)
		{
			// With FixedValue 3, index 3 drops its X padding, index 1 its Y padding, and index 4
			// keeps both.
			if (index % FixedValue == 0) {
				paddingX = 0;
			}

			if (index/FixedValue == 0) {
				paddingY = 0;
			}

			var x = Spacer.GetPositionX (index)+paddingX;
			var y = Spacer.GetPositionY (index)+paddingY;
			return new Vector2 (x, y);
		}
	}
}

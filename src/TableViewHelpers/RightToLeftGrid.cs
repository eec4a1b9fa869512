/*
 * Lays out a grid that scrolls from right to left, anchoring cells on the right. It finds visible
 * cells and offsets the same way as the left-to-right grid, with two sign changes. FixedValue must
 * not be 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TableViewHelpers {
	public class RightToLeftGrid : IFlow {
		private ScrollRect ScrollRect;
		private ISpacer Spacer;

		private int ViewWidth;
		private int FixedValue;

		public RightToLeftGrid (ScrollRect scrollRect, ISpacer spacer, int fixedValue)
		{
			ScrollRect = scrollRect;
			Spacer = spacer;
			FixedValue = fixedValue;
			var transform = scrollRect.transform as RectTransform;
			ViewWidth = Mathf.CeilToInt (transform.sizeDelta.x);
		}

		public void ConfigureCell (TableViewCell cell, int index)
		{
			cell.SetShowAnchors (TextAnchor.LowerRight, TextAnchor.LowerRight);
			cell.SetHideAnchors (TextAnchor.UpperRight, TextAnchor.LowerRight);
		}

		public Point GetVisibleCellRange ()
		{
			// Used as is, without the sign flip the left-to-right grid applies; x 200 with width
			// 800 checks 200 to 1000.
			var screenStart = Mathf.RoundToInt (ScrollRect.content.anchoredPosition.x);
			var screenEnd = screenStart + ViewWidth;
			return Spacer.GetVisibleCellRange (screenStart, screenEnd);
		}

		public Vector2 GetCellOffset (int index)
		{
			return GetCellOffset (index, 0, 0);
		}

		public Vector2 GetCellOffset (int index, int paddingX, int paddingY)
		{
			// The first index of each run of FixedValue gets no X padding; the first run gets no Y
			// padding.
			if (index%FixedValue == 0) {
				paddingX = 0;
			}

			if (index/FixedValue == 0) {
				paddingY = 0;
			}

			var x = Spacer.GetPositionX (index)+paddingX;
			var y = Spacer.GetPositionY (index)+paddingY;
			// X is negated so positions run leftward from the right-anchored start.
			return new Vector2 (-x, y);
		}
	}
}

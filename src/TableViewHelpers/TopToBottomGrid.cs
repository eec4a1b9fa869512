/*
 * Lays out a grid that scrolls top to bottom, anchoring cells at the upper left. It finds visible
 * cells from the content's y scroll and the view height, and offsets them downward. FixedValue
 * must not be 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TableViewHelpers {
	public class TopToBottomGrid : IFlow {
		private ScrollRect ScrollRect;
		private ISpacer Spacer;

		private int ViewHeight;
		private int FixedValue;

		public TopToBottomGrid (ScrollRect scrollRect, ISpacer spacer, int fixedValue)
		{
			ScrollRect = scrollRect;
			Spacer = spacer;
			FixedValue = fixedValue;
			var transform = scrollRect.transform as RectTransform;
			ViewHeight = Mathf.CeilToInt (transform.sizeDelta.y);
		}

		public void ConfigureCell (TableViewCell cell, int index)
		{
			cell.SetShowAnchors (TextAnchor.UpperLeft, TextAnchor.UpperLeft);
			cell.SetHideAnchors (TextAnchor.UpperLeft, TextAnchor.UpperRight);
		}

		public Point GetVisibleCellRange ()
		{
			// Used as is; y 400 with height 600 checks 400 to 1000.
			var screenStart = Mathf.RoundToInt (ScrollRect.content.anchoredPosition.y);
			var screenEnd = screenStart + ViewHeight;
			return Spacer.GetVisibleCellRange (screenStart, screenEnd);
		}

		public Vector2 GetCellOffset (int index)
		{
			return GetCellOffset (index, 0, 0);
		}

		public Vector2 GetCellOffset (int index, int paddingX, int paddingY)
		{
			// With FixedValue 4, index 4 drops its X padding and indices 0 to 3 drop their Y
			// padding.
			if (index%FixedValue == 0) {
				paddingX = 0;
			}

			if (index/FixedValue == 0) {
				paddingY = 0;
			}

			var x = Spacer.GetPositionX (index)+paddingX;
			var y = Spacer.GetPositionY (index)+paddingY;
			// Y is negated so rows step downward from the top.
			return new Vector2 (x, -y);
		}
	}
}

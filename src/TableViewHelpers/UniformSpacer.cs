/*
 * Places equally sized cells either on one line or in a grid. With FixedValue 0, as the
 * four-argument constructor leaves it, cells run along x at index times CellWidth and CellHeight
 * stays 0. Otherwise indices fill lines of FixedValue cells, across when IsVertical and down
 * otherwise, with lines FixedLength apart. Insert and Remove only change the count.
 */
using UnityEngine;

namespace TableViewHelpers {
	public class UniformSpacer : ISpacer {
		private int CellWidth;
		private int CellHeight;
		private int XOffset;
		private int YOffset;
		private int CellCount;
		private int FixedValue;
		private bool IsVertical;
		private int FixedLength;

		public UniformSpacer (int cellWidth, int cellCount, int xOffset, int yOffset)
		{
			CellWidth = cellWidth;
			CellCount = cellCount;
			XOffset = xOffset;
			YOffset = yOffset;
		}

		public UniformSpacer(int cellWidth, int cellHeight, int cellCount, int fixedValue,bool isVertical, int xOffset, int yOffset)
		{
			CellWidth = cellWidth;
			CellHeight = cellHeight;
			XOffset = xOffset;
			YOffset = yOffset;
			CellCount = cellCount;
			FixedValue = fixedValue;
			IsVertical = isVertical;
			if (IsVertical) {
				FixedLength = CellHeight;
			}
			else{
				FixedLength = CellWidth;
			}
		}

		/// <summary>
		/// Rounds the line count up: 10 cells, FixedValue 3, FixedLength 100 gives (10+2)/3 = 4
		/// lines, so 400.
		/// </summary>
		public int TotalSize => FixedValue == 0 ? CellCount * CellWidth : (CellCount + FixedValue - 1) / FixedValue * FixedLength;

		public int GetSize (int index)
		{
			return CellWidth;
		}

		public int GetPositionX (int index)
		{
			if (FixedValue == 0) {
				return index * CellWidth;
			}

			if (IsVertical) {
				// FixedValue 3, width 50, index 4: column 1 at x 50, and GetPositionY puts it on
				// row 1.
				return (index % FixedValue) * CellWidth;
			}

			return (index / FixedValue) * CellWidth;
		}

		public int GetPositionY (int index)
		{
			if (FixedValue == 0) {
				return index * CellHeight;
			}

			if (IsVertical) {
				return (index / FixedValue) * CellHeight;
			}

			return (index % FixedValue) * CellHeight;
		}

		public int GetOffsetX (int index)
		{
			return XOffset;
		}

		public int GetOffsetY (int index)
		{
			return YOffset;
		}

		public void Insert (int index)
		{
			// Sizes are uniform, so the index does not matter; only the count moves.
			++CellCount;
		}

		public void Remove (int index)
		{
			--CellCount;
		}

		public Point GetVisibleCellRange (int screenStart, int screenEnd)
		{
			var range = new Point (int.MaxValue, int.MinValue);
			// An empty range, with start above end.
			if (CellCount == 0) {
				return range;
			}

			if (FixedValue != 0) {
				// Whole lines are covered: FixedLength 100, FixedValue 3, 250 to 650 and 30 cells
				// gives 6 to 21.
				range.x = Mathf.Max (screenStart / FixedLength * FixedValue, 0);
				range.y = Mathf.Min (screenEnd / FixedLength * FixedValue + FixedValue, CellCount - 1);
				return range;
			}

			// Width 50 and 120 to 320 gives 2 to 6, capped at the last cell.
			range.x = Mathf.Max (screenStart / CellWidth, 0);
			range.y = Mathf.Min (screenEnd / CellWidth, CellCount - 1);

			return range;
		}
	}
}

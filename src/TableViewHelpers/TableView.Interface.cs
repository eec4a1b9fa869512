/*
 * Contracts for a table view's layout: ISpacer tracks per-index cell sizes and positions, IFlow
 * places and configures cells, and IContainer exposes its flow and resizes.
 */
using UnityEngine;

namespace TableViewHelpers {
public interface ISpacer {
	int GetSize (int index);
	int TotalSize { get; }
	int GetPositionX (int index);
	int GetPositionY (int index);
	void Insert (int index);
	void Remove (int index);
	Point GetVisibleCellRange (int screenStart, int screenEnd);
}

public interface IFlow {
	void ConfigureCell (TableViewCell cell, int index);
	Point GetVisibleCellRange ();
	Vector2 GetCellOffset (int index);
	Vector2 GetCellOffset (int index, int paddingX, int paddingY);
}

public interface IContainer {
	IFlow Flow { get; }
	void AutoSize ();
}

} // namespace

// The game's Point, written from its callers: an x/y pair of ints, used by the spacers for a range of cell indices.
namespace TableViewHelpers {
	public struct Point {
		public int x;
		public int y;

		public Point (int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}

/*
 * Keeps Tiles in insertion order and finds the first one whose bounds contain a point or intersect
 * a rectangle, so the earlier tile wins where tiles overlap.
 */
using System;
using System.Collections;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	public class TileCollection : CollectionBase
	{
		public int Add(Tile aTile)
		{
			return InnerList.Add(aTile);
		}

		public void Insert(int index, Tile aTile)
		{
			InnerList.Insert(index, aTile);
		}

		public void Remove(Tile aTile)
		{
			// ArrayList.Remove matches by Equals, so this removes the first tile with the same
			// Bounds, even if it is a different object.
			InnerList.Remove(aTile);
		}

		public Tile Find(Point point)
		{
			// Rectangle.Contains includes the left and top edges but not the right and bottom
			// ones: bounds (0,0,10,10) contain (9,9) but not (10,10).
			foreach (Tile tile in this)
				if (tile.Bounds.Contains(point))
					return tile;
			return null;
		}

		public Tile GetIntersectedTile(Rectangle bounds)
		{
			foreach (Tile tile in this)
				if (bounds.IntersectsWith(tile.Bounds))
					return tile;
			return null;
		}

		public Tile Find(int x, int y)
		{
			return Find(new Point(x, y));
		}

		public Tile this[int aIndex]
		{
			get
			{
				return (Tile)InnerList[aIndex];
			}
		}
	}
}

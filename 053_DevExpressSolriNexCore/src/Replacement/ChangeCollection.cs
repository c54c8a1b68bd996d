/*
 * A typed list of Change objects over CollectionBase: Add returns the new item's index, and the
 * indexer casts on read.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.Core.Replacement
{
	public class ChangeCollection : CollectionBase
	{
		public int Add(Change change)
		{
			return List.Add(change);
		}

		public Change this[int index]
		{
			get { return (Change)List[index]; }
			set { List[index] = value; }
		}
	}
}

using System;
using System.Collections;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Orders items by their recorded use, the most used first: first by their uses within the
	/// context, then by their uses alone. Items are looked up by the string of ToComparableItem.
	/// </summary>
	public class ObjectUsageComparer : IComparer
	{
		private readonly ObjectUsageHistoryWithContext _History;
		private readonly string _Context;

		public ObjectUsageComparer(ObjectUsageHistoryWithContext history, string context)
		{
			_History = history;
			_Context = context;
		}

		public virtual object ToComparableItem(object obj)
		{
			return obj;
		}

		public int Compare(object x, object y)
		{
			object itemX = ToComparableItem(x);
			object itemY = ToComparableItem(y);
			string keyX = itemX != null ? itemX.ToString() : null;
			string keyY = itemY != null ? itemY.ToString() : null;
			int result = 0;
			if (!string.IsNullOrEmpty(_Context))
				result = _History.GetUsageCount(_Context, keyY).CompareTo(_History.GetUsageCount(_Context, keyX));
			if (result == 0)
				result = _History.GetUsageCount(null, keyY).CompareTo(_History.GetUsageCount(null, keyX));
			return result;
		}
	}
}

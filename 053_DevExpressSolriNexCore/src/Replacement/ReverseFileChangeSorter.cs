using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core.Replacement
{
	/// <summary>
	/// Orders the changes of a file from its end to its start, so that each change is made
	/// before the changes in front of it move its text. Of changes that start together, the one
	/// that reaches further goes first, then the one added later (Order), so that the text of the
	/// one added first ends up first.
	/// </summary>
	internal class ReverseFileChangeSorter : IComparer
	{
		public int Compare(object x, object y)
		{
			FileChange first = (FileChange)x;
			FileChange second = (FileChange)y;
			SourcePoint firstStart = first.Range.Top;
			SourcePoint secondStart = second.Range.Top;
			if (firstStart != secondStart)
				return firstStart > secondStart ? -1 : 1;
			SourcePoint firstEnd = first.Range.Bottom;
			SourcePoint secondEnd = second.Range.Bottom;
			if (firstEnd != secondEnd)
				return firstEnd > secondEnd ? -1 : 1;
			return second.Order.CompareTo(first.Order);
		}
	}
}

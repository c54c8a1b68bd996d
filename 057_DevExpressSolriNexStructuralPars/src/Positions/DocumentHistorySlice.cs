using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A run of edits made to a document, in the order they were made: each an insertion (the
	/// range the new text takes) or a deletion (the range the removed text took). Transform
	/// carries a range of the text before the edits to where that text stands after them.
	/// </summary>
	public class DocumentHistorySlice
	{
		struct Edit
		{
			public SourceRange Range;
			public bool Inserted;
		}

		readonly List<Edit> _Edits = new List<Edit>();

		void Add(SourceRange range, bool inserted)
		{
			Edit edit;
			edit.Range = range;
			edit.Inserted = inserted;
			_Edits.Add(edit);
		}
		public void Insert(SourceRange range)
		{
			Add(range, true);
		}
		public void Delete(SourceRange range)
		{
			Add(range, false);
		}

		/// <summary>
		/// A point at or after the start of an insertion moves with the text after it; a point
		/// inside a deletion goes to its start, one after it moves back.
		/// </summary>
		static SourcePoint Move(SourcePoint point, Edit edit)
		{
			SourcePoint start = edit.Range.Top;
			SourcePoint end = edit.Range.Bottom;
			if (point < start)
				return point;
			if (edit.Inserted)
			{
				if (point.Line == start.Line)
					return new SourcePoint(end.Line, end.Offset + point.Offset - start.Offset);
				return new SourcePoint(point.Line + end.Line - start.Line, point.Offset);
			}
			if (point <= end)
				return start;
			if (point.Line == end.Line)
				return new SourcePoint(start.Line, start.Offset + point.Offset - end.Offset);
			return new SourcePoint(point.Line - (end.Line - start.Line), point.Offset);
		}
		public SourcePoint Transform(SourcePoint point)
		{
			foreach (Edit edit in _Edits)
				point = Move(point, edit);
			return point;
		}
		public SourceRange Transform(SourceRange range)
		{
			return new SourceRange(Transform(range.Start), Transform(range.End));
		}
	}
}

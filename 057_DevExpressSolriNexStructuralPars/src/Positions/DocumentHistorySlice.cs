using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A run of edits made to a document, in the order they were made: each an insertion (the
	/// range the new text takes) or a deletion (the range the removed text took). Transform
	/// carries a range of the text before the edits to where that text stands after them.
	/// A slice is also a version of the document: Branch starts the next slice, where the edits
	/// made from then on go, and an element bound to a slice (LanguageElement.SetHistory) follows
	/// the edits of its slice and of every slice branched after it.
	/// </summary>
	public class DocumentHistorySlice
	{
		struct Edit
		{
			public SourceRange Range;
			public bool Inserted;
		}

		readonly List<Edit> _Edits = new List<Edit>();
		DocumentHistorySlice _Next;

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

		TextRange[] GetRanges(bool inserted)
		{
			List<TextRange> result = new List<TextRange>();
			foreach (Edit edit in _Edits)
				if (edit.Inserted == inserted)
					result.Add((TextRange)edit.Range);
			return result.ToArray();
		}
		public TextRange[] GetInsertions()
		{
			return GetRanges(true);
		}
		public TextRange[] GetDeletions()
		{
			return GetRanges(false);
		}
		/// <summary>
		/// Starts the next version: the edits made from now on go to the slice returned, which the
		/// elements bound to this slice follow as well.
		/// </summary>
		public DocumentHistorySlice Branch()
		{
			DocumentHistorySlice last = Latest;
			last._Next = new DocumentHistorySlice();
			return last._Next;
		}
		/// <summary>
		/// The slice the edits made now go to: this one, or the last branched after it.
		/// </summary>
		public DocumentHistorySlice Latest
		{
			get
			{
				DocumentHistorySlice slice = this;
				while (slice._Next != null)
					slice = slice._Next;
				return slice;
			}
		}
		public bool HasEdits
		{
			get { return _Edits.Count > 0; }
		}
		/// <summary>
		/// Where a point of an element's range stands now, after the edits of this slice and of
		/// those branched after it. A point that lay inside deleted text has no place any more: it
		/// comes back as (-1, -1), so that the element's range reads as corrupted.
		/// </summary>
		public SourcePoint Follow(SourcePoint point)
		{
			if (point.IsEmpty)
				return point;
			for (DocumentHistorySlice slice = this; slice != null; slice = slice._Next)
				foreach (Edit edit in slice._Edits)
				{
					if (point.Line < 1 || point.Offset < 1)
						return point;
					if (!edit.Inserted && edit.Range.Top < point && point < edit.Range.Bottom)
						point = new SourcePoint(-1, -1);
					else
						point = Move(point, edit);
				}
			return point;
		}
		public SourceRange Follow(SourceRange range)
		{
			if (range.IsEmpty)
				return range;
			return new SourceRange(Follow(range.Start), Follow(range.End));
		}
	}
}

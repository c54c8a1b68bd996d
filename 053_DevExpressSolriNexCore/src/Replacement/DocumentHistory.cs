using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core.Replacement
{
	/// <summary>
	/// Follows ranges of a document through a run of edits: those made from the end back
	/// (UpdateRanges), or those recorded one by one (Insert, Delete), which Current holds.
	/// </summary>
	public class DocumentHistory
	{
		readonly DocumentHistorySlice _Current = new DocumentHistorySlice();

		public DocumentHistorySlice Current
		{
			get { return _Current; }
		}
		public void Insert(SourceRange range)
		{
			_Current.Insert(range);
		}
		public void Delete(SourceRange range)
		{
			_Current.Delete(range);
		}
		/// <summary>
		/// A point at or after the end of the edit that replaced oldRange by text now ending at
		/// newEnd moves with the text after it; a point before it stays.
		/// </summary>
		private static SourcePoint Move(SourcePoint point, SourceRange oldRange, SourcePoint newEnd)
		{
			SourcePoint end = oldRange.Bottom;
			if (point < end)
				return point;
			int offset = point.Line == end.Line ? newEnd.Offset + point.Offset - end.Offset : point.Offset;
			return new SourcePoint(point.Line + newEnd.Line - end.Line, offset);
		}
		/// <summary>
		/// The edits were made in the order of the arrays: edit i replaced oldRanges[i] and left
		/// its text at newRanges[i]. Each new range is moved by the edits made after it, which lie
		/// before it in the document (FileChangeExecutor makes them from the end back).
		/// </summary>
		public SourceRange[] UpdateRanges(SourceRange[] oldRanges, SourceRange[] newRanges)
		{
			if (oldRanges == null || newRanges == null || oldRanges.Length != newRanges.Length)
				return null;
			SourceRange[] result = (SourceRange[])newRanges.Clone();
			for (int i = 0; i < result.Length; i++)
			{
				for (int later = i + 1; later < result.Length; later++)
				{
					SourcePoint newEnd = newRanges[later].End;
					result[i] = new SourceRange(Move(result[i].Start, oldRanges[later], newEnd), Move(result[i].End, oldRanges[later], newEnd));
				}
			}
			return result;
		}
	}
}

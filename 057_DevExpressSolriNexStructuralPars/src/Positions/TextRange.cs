/*
 * An immutable value type for a span of text, built from line and offset pairs. Containment
 * compares points through SourcePoint.Compare with both ends inclusive. Equality compares both
 * ends. The implicit conversion turns the range into a SourceRange with the same four numbers.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A plain, unbound span (Start to End, End included) as the element model keeps it; all
	/// zero is Empty.
	/// </summary>
	[Serializable]
	public struct TextRange
	{
		readonly TextPoint _Start;
		readonly TextPoint _End;

		public TextRange(int startLine, int startOffset, int endLine, int endOffset)
		{
			_Start = new TextPoint(startLine, startOffset);
			_End = new TextPoint(endLine, endOffset);
		}
		public TextRange(SourcePoint start, SourcePoint end)
			: this(start.Line, start.Offset, end.Line, end.Offset)
		{
		}
		public TextRange(TextPoint start, TextPoint end)
		{
			_Start = start;
			_End = end;
		}

		/// <summary>
		/// Both ends count as inside: a point equal to Start or End passes, since both comparisons
		/// use less than or equal.
		/// </summary>
		public bool Contains(int line, int offset)
		{
			return SourcePoint.Compare(_Start.Line, _Start.Offset, line, offset) <= 0 &&
				SourcePoint.Compare(line, offset, _End.Line, _End.Offset) <= 0;
		}
		public bool Contains(TextPoint point)
		{
			return Contains(point.Line, point.Offset);
		}
		public bool Contains(SourcePoint point)
		{
			return Contains(point.Line, point.Offset);
		}
		/// <summary>
		/// A range is inside when both of its ends are.
		/// </summary>
		public bool Contains(TextRange range)
		{
			return Contains(range._Start) && Contains(range._End);
		}
		public SourceRange ToSourceRange()
		{
			return new SourceRange(_Start.Line, _Start.Offset, _End.Line, _End.Offset);
		}
		/// <summary>
		/// Copies the two points; a plain struct assignment gives the same result.
		/// </summary>
		public TextRange Clone()
		{
			return new TextRange(_Start, _End);
		}
		public override bool Equals(object obj)
		{
			if (!(obj is TextRange))
				return false;
			return this == (TextRange)obj;
		}
		public override int GetHashCode()
		{
			// XOR alone would give a range and its Start-End swapped twin the same hash. Shifting
			// End's hash by 7 bits keeps them apart in most cases.
			return _Start.GetHashCode() ^ (_End.GetHashCode() << 7);
		}
		public override string ToString()
		{
			return String.Format("{0}-{1}", _Start, _End);
		}
		public static bool operator ==(TextRange a, TextRange b)
		{
			return a._Start == b._Start && a._End == b._End;
		}
		public static bool operator !=(TextRange a, TextRange b)
		{
			return !(a == b);
		}
		public static implicit operator SourceRange(TextRange range)
		{
			return range.ToSourceRange();
		}

		public TextPoint Start
		{
			get { return _Start; }
		}
		public TextPoint End
		{
			get { return _End; }
		}
		public int LineCount
		{
			get { return _End.Line - _Start.Line + 1; }
		}
		public bool IsEmpty
		{
			get { return _Start.IsEmpty && _End.IsEmpty; }
		}
		public static TextRange Empty
		{
			get { return new TextRange(0, 0, 0, 0); }
		}
	}
}

using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A span of source text from Start to End. SourceRange is a struct with Start and End as
	/// fields, so a copy can be changed point by point without touching the range it came from.
	/// Ranges compare, contain and intersect by line and offset; End is part of the range.
	/// </summary>
	[Serializable]
	public struct SourceRange
	{
		public SourcePoint Start;
		public SourcePoint End;

		public SourceRange(SourcePoint start, SourcePoint end)
		{
			Start = new SourcePoint(start);
			End = new SourcePoint(end);
		}
		public SourceRange(int startLine, int startOffset, int endLine, int endOffset)
		{
			Start = new SourcePoint(startLine, startOffset);
			End = new SourcePoint(endLine, endOffset);
		}
		/// <summary>
		/// An empty range standing at the line and offset.
		/// </summary>
		public SourceRange(int line, int offset)
			: this(line, offset, line, offset)
		{
		}
		/// <summary>
		/// An empty range standing at point.
		/// </summary>
		public SourceRange(SourcePoint point)
			: this(point, point)
		{
		}
		/// <summary>
		/// Copies the current positions of source; the copy is not bound.
		/// </summary>
		public SourceRange(SourceRange source)
			: this(source.Start, source.End)
		{
		}

		#region Setting
		public void Set(int startLine, int startOffset, int endLine, int endOffset)
		{
			Start.Set(startLine, startOffset);
			End.Set(endLine, endOffset);
		}
		public void Set(SourcePoint start, SourcePoint end)
		{
			Start.Set(start.Line, start.Offset);
			End.Set(end.Line, end.Offset);
		}
		public SourceRange Clone()
		{
			return new SourceRange(this);
		}
		/// <summary>
		/// Returns an unbound copy moved by the given number of lines and columns.
		/// </summary>
		public SourceRange OffsetRange(int lines, int columns)
		{
			return new SourceRange(Start.OffsetPoint(lines, columns), End.OffsetPoint(lines, columns));
		}
		/// <summary>
		/// Makes the range relative to origin (see SourcePoint.ExtractFromDocument).
		/// </summary>
		public SourceRange ExtractFromDocument(SourcePoint origin)
		{
			return new SourceRange(Start.ExtractFromDocument(origin), End.ExtractFromDocument(origin));
		}
		public SourceRange RestoreToDocument(SourcePoint origin)
		{
			return new SourceRange(Start.RestoreToDocument(origin), End.RestoreToDocument(origin));
		}
		#endregion

		#region Binding
		public void BindToCode(IDocument document)
		{
			Start.BindToCode(document);
			End.BindToCode(document);
		}
		public void RemoveBinding()
		{
			Start.RemoveBinding();
			End.RemoveBinding();
		}
		public void RemoveAllBindings()
		{
			Start.RemoveAllBindings();
			End.RemoveAllBindings();
		}
		public bool IsBoundToCode
		{
			get { return Start.IsBoundToCode || End.IsBoundToCode; }
		}
		#endregion

		#region Comparing
		/// <summary>
		/// True when point lies between Top and Bottom, both included.
		/// </summary>
		public bool Contains(SourcePoint point)
		{
			return Contains(point.Line, point.Offset);
		}
		public bool Contains(int line, int offset)
		{
			SourcePoint top = Top;
			SourcePoint bottom = Bottom;
			return SourcePoint.Compare(top.Line, top.Offset, line, offset) <= 0 &&
				SourcePoint.Compare(line, offset, bottom.Line, bottom.Offset) <= 0;
		}
		public bool Contains(SourceRange range)
		{
			return Contains(range.Top) && Contains(range.Bottom);
		}
		/// <summary>
		/// True when point lies inside the range and on neither of its ends.
		/// </summary>
		public bool Surrounds(SourcePoint point)
		{
			return Top < point && point < Bottom;
		}
		/// <summary>
		/// True when the two ranges share at least one point.
		/// </summary>
		public bool Intersects(SourceRange range)
		{
			return range.Top <= Bottom && Top <= range.Bottom;
		}
		public bool StartsBefore(int line, int offset)
		{
			return SourcePoint.Compare(Top.Line, Top.Offset, line, offset) < 0;
		}
		public bool StartsAfter(int line, int offset)
		{
			return SourcePoint.Compare(Top.Line, Top.Offset, line, offset) > 0;
		}
		public bool StartsAfter(SourceRange range)
		{
			return Top > range.Bottom;
		}
		/// <summary>
		/// True when this range ends before range starts.
		/// </summary>
		public bool EndsBefore(SourceRange range)
		{
			return Bottom < range.Top;
		}
		/// <summary>
		/// The smallest range that holds both ranges. An empty range adds nothing.
		/// </summary>
		public static SourceRange Union(SourceRange first, SourceRange second)
		{
			if (first.IsEmpty)
				return second;
			if (second.IsEmpty)
				return first;
			SourcePoint top = first.Top < second.Top ? first.Top : second.Top;
			SourcePoint bottom = first.Bottom > second.Bottom ? first.Bottom : second.Bottom;
			return new SourceRange(top, bottom);
		}
		public bool Equals(SourceRange range)
		{
			return this == range;
		}
		public override bool Equals(object obj)
		{
			if (!(obj is SourceRange))
				return false;
			return this == (SourceRange)obj;
		}
		public override int GetHashCode()
		{
			return Start.GetHashCode() ^ (End.GetHashCode() << 7);
		}
		public override string ToString()
		{
			return String.Format("{0}-{1}", Start, End);
		}
		public static bool operator ==(SourceRange a, SourceRange b)
		{
			return a.Start == b.Start && a.End == b.End;
		}
		public static bool operator !=(SourceRange a, SourceRange b)
		{
			return !(a == b);
		}
		public static explicit operator TextRange(SourceRange range)
		{
			return new TextRange(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset);
		}
		#endregion

		#region Properties
		public static SourceRange Empty
		{
			get { return new SourceRange(0, 0, 0, 0); }
		}
		public bool IsEmpty
		{
			get { return Start.IsEmpty && End.IsEmpty; }
		}
		/// <summary>
		/// True when Start and End are the same point.
		/// </summary>
		public bool IsPoint
		{
			get { return Start == End; }
		}
		public bool StartPrecedesEnd
		{
			get { return Start < End; }
		}
		/// <summary>
		/// The earlier of Start and End.
		/// </summary>
		public SourcePoint Top
		{
			get { return Start <= End ? Start : End; }
		}
		/// <summary>
		/// The later of Start and End.
		/// </summary>
		public SourcePoint Bottom
		{
			get { return Start <= End ? End : Start; }
		}
		/// <summary>
		/// The range with Start before End.
		/// </summary>
		public SourceRange LogicalRange
		{
			get { return new SourceRange(Top, Bottom); }
		}
		/// <summary>
		/// The number of lines the range touches.
		/// </summary>
		public int LineCount
		{
			get { return Bottom.Line - Top.Line + 1; }
		}
		public int Height
		{
			get { return LineCount; }
		}
		#endregion
	}
}

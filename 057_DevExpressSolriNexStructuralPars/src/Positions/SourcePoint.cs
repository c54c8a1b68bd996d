using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A position in source text: a 1-based line and a 1-based column (offset). Line 0, offset 0
	/// is Empty. A point bound to a document follows the edits made to that document until the
	/// binding is removed; copies of a bound point share its binding.
	/// </summary>
	[Serializable]
	public struct SourcePoint : IComparable
	{
		int _Line;
		int _Offset;
		[NonSerialized]
		SourcePointAnchor _Anchor;

		public SourcePoint(int line, int offset)
		{
			_Line = line;
			_Offset = offset;
			_Anchor = null;
		}
		/// <summary>
		/// Copies the current position of source; the copy is not bound.
		/// </summary>
		public SourcePoint(SourcePoint source)
			: this(source.Line, source.Offset)
		{
		}
		/// <summary>
		/// The position of a point of the host's text (its line and character offset).
		/// </summary>
		public SourcePoint(EnvDTE.TextPoint point)
			: this(point.Line, point.LineCharOffset)
		{
		}

		#region Binding
		/// <summary>
		/// Binds this point to the document, so that it moves with the text edited before it. A
		/// point that is bound already is bound once more; each RemoveBinding undoes one binding.
		/// </summary>
		public void BindToCode(IDocument document)
		{
			BindToCode(document, false);
		}
		/// <summary>
		/// With movesWithInsertion set, text inserted right at this point pushes it forward, so
		/// that it stays behind the inserted text.
		/// </summary>
		public void BindToCode(IDocument document, bool movesWithInsertion)
		{
			if (document == null)
				return;
			if (_Anchor != null && _Anchor.IsAttached)
			{
				_Anchor.BindCount++;
				return;
			}
			_Anchor = new SourcePointAnchor(document, _Line, _Offset, movesWithInsertion);
			SourcePointAnchor.Attach(_Anchor);
		}
		public void RemoveBinding()
		{
			if (_Anchor == null)
				return;
			_Anchor.BindCount--;
			if (_Anchor.BindCount > 0)
				return;
			Unbind();
		}
		public void RemoveAllBindings()
		{
			if (_Anchor == null)
				return;
			_Anchor.BindCount = 0;
			Unbind();
		}
		void Unbind()
		{
			_Line = _Anchor.Line;
			_Offset = _Anchor.Offset;
			SourcePointAnchor.Detach(_Anchor);
			_Anchor = null;
		}
		/// <summary>
		/// Moves every point bound to the document after its text from oldRange was replaced by
		/// text that now ends at newEnd. The document calls this on each edit.
		/// </summary>
		public static void MoveBoundPoints(IDocument document, SourceRange oldRange, SourcePoint newEnd)
		{
			SourcePointAnchor.Move(document, oldRange, newEnd);
		}
		public bool IsBoundToCode
		{
			get { return _Anchor != null && _Anchor.IsAttached; }
		}
		#endregion

		#region Methods
		public void Set(int line, int offset)
		{
			Line = line;
			Offset = offset;
		}
		public void SetOffset(int offset)
		{
			Offset = offset;
		}
		/// <summary>
		/// Returns an unbound point moved by the given number of lines and columns.
		/// </summary>
		public SourcePoint OffsetPoint(int lines, int columns)
		{
			return new SourcePoint(Line + lines, Offset + columns);
		}
		public SourcePoint Clone()
		{
			return new SourcePoint(this);
		}
		/// <summary>
		/// Makes this point relative to origin, so that origin becomes line 1, offset 1: used to
		/// address text cut out of a document from origin on.
		/// </summary>
		public SourcePoint ExtractFromDocument(SourcePoint origin)
		{
			int line = Line - origin.Line + 1;
			int offset = line == 1 ? Offset - origin.Offset + 1 : Offset;
			return new SourcePoint(line, offset);
		}
		/// <summary>
		/// The reverse of ExtractFromDocument: places a point relative to origin back into the
		/// document.
		/// </summary>
		public SourcePoint RestoreToDocument(SourcePoint origin)
		{
			int line = Line + origin.Line - 1;
			int offset = Line == 1 ? Offset + origin.Offset - 1 : Offset;
			return new SourcePoint(line, offset);
		}
		/// <summary>
		/// Orders by line, then by offset.
		/// </summary>
		public int CompareTo(SourcePoint point)
		{
			return Compare(Line, Offset, point.Line, point.Offset);
		}
		/// <summary>
		/// Compares the stored positions, leaving any binding aside.
		/// </summary>
		public int UnboundCompareTo(SourcePoint point)
		{
			return Compare(_Line, _Offset, point._Line, point._Offset);
		}
		int IComparable.CompareTo(object obj)
		{
			if (!(obj is SourcePoint))
				throw new ArgumentException("Object is not a SourcePoint.", "obj");
			return CompareTo((SourcePoint)obj);
		}
		internal static int Compare(int line1, int offset1, int line2, int offset2)
		{
			if (line1 != line2)
				return line1 < line2 ? -1 : 1;
			if (offset1 != offset2)
				return offset1 < offset2 ? -1 : 1;
			return 0;
		}
		public override bool Equals(object obj)
		{
			if (!(obj is SourcePoint))
				return false;
			return this == (SourcePoint)obj;
		}
		public override int GetHashCode()
		{
			return (Line << 12) ^ Offset;
		}
		public override string ToString()
		{
			return String.Format("({0}, {1})", Line, Offset);
		}
		#endregion

		#region Operators
		public static bool operator ==(SourcePoint a, SourcePoint b)
		{
			return a.Line == b.Line && a.Offset == b.Offset;
		}
		public static bool operator !=(SourcePoint a, SourcePoint b)
		{
			return !(a == b);
		}
		public static bool operator <(SourcePoint a, SourcePoint b)
		{
			return a.CompareTo(b) < 0;
		}
		public static bool operator >(SourcePoint a, SourcePoint b)
		{
			return a.CompareTo(b) > 0;
		}
		public static bool operator <=(SourcePoint a, SourcePoint b)
		{
			return a.CompareTo(b) <= 0;
		}
		public static bool operator >=(SourcePoint a, SourcePoint b)
		{
			return a.CompareTo(b) >= 0;
		}
		public static explicit operator TextPoint(SourcePoint point)
		{
			return new TextPoint(point.Line, point.Offset);
		}
		#endregion

		#region Properties
		public int Line
		{
			get { return _Anchor != null ? _Anchor.Line : _Line; }
			set
			{
				if (_Anchor != null)
					_Anchor.Line = value;
				_Line = value;
			}
		}
		public int Offset
		{
			get { return _Anchor != null ? _Anchor.Offset : _Offset; }
			set
			{
				if (_Anchor != null)
					_Anchor.Offset = value;
				_Offset = value;
			}
		}
		public bool IsEmpty
		{
			get { return Line == 0 && Offset == 0; }
		}
		public static SourcePoint Empty
		{
			get { return new SourcePoint(0, 0); }
		}
		#endregion
	}

	/// <summary>
	/// The shared, moving position behind a bound SourcePoint. The anchors of a document are kept
	/// with the document until they are detached.
	/// </summary>
	sealed class SourcePointAnchor
	{
		static readonly ConditionalWeakTable<IDocument, List<SourcePointAnchor>> _Anchors = new ConditionalWeakTable<IDocument, List<SourcePointAnchor>>();

		public readonly IDocument Document;
		public readonly bool MovesWithInsertion;
		public int Line;
		public int Offset;
		public int BindCount;
		public bool IsAttached;

		public SourcePointAnchor(IDocument document, int line, int offset, bool movesWithInsertion)
		{
			Document = document;
			Line = line;
			Offset = offset;
			MovesWithInsertion = movesWithInsertion;
			BindCount = 1;
		}

		public static void Attach(SourcePointAnchor anchor)
		{
			List<SourcePointAnchor> anchors = _Anchors.GetOrCreateValue(anchor.Document);
			lock (anchors)
				anchors.Add(anchor);
			anchor.IsAttached = true;
		}
		public static void Detach(SourcePointAnchor anchor)
		{
			if (!anchor.IsAttached)
				return;
			List<SourcePointAnchor> anchors;
			if (_Anchors.TryGetValue(anchor.Document, out anchors))
				lock (anchors)
					anchors.Remove(anchor);
			anchor.IsAttached = false;
		}
		/// <summary>
		/// A point before the edit stays; a point inside the replaced text goes to its start; a
		/// point after it moves with the text behind the edit (on the edit's last line it keeps
		/// its distance to the end).
		/// </summary>
		public static void Move(IDocument document, SourceRange oldRange, SourcePoint newEnd)
		{
			List<SourcePointAnchor> anchors;
			if (document == null || !_Anchors.TryGetValue(document, out anchors))
				return;
			SourcePoint start = oldRange.Top;
			SourcePoint end = oldRange.Bottom;
			lock (anchors)
				foreach (SourcePointAnchor anchor in anchors)
				{
					int toStart = Compare(anchor, start);
					if (toStart < 0 || (toStart == 0 && start == end && !anchor.MovesWithInsertion))
						continue;
					int toEnd = Compare(anchor, end);
					if (toEnd < 0)
					{
						anchor.Line = start.Line;
						anchor.Offset = start.Offset;
						continue;
					}
					if (anchor.Line == end.Line)
						anchor.Offset = newEnd.Offset + anchor.Offset - end.Offset;
					anchor.Line += newEnd.Line - end.Line;
				}
		}
		static int Compare(SourcePointAnchor anchor, SourcePoint point)
		{
			return SourcePoint.Compare(anchor.Line, anchor.Offset, point.Line, point.Offset);
		}
	}
}

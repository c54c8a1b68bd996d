using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A plain, unbound position (1-based line and offset) as the element model keeps it.
	/// </summary>
	[Serializable]
	public struct TextPoint
	{
		readonly int _Line;
		readonly int _Offset;

		public TextPoint(int line, int offset)
		{
			_Line = line;
			_Offset = offset;
		}

		public int CompareTo(SourcePoint point)
		{
			return SourcePoint.Compare(_Line, _Offset, point.Line, point.Offset);
		}
		public int CompareTo(TextPoint point)
		{
			return SourcePoint.Compare(_Line, _Offset, point._Line, point._Offset);
		}
		public SourcePoint ToSourcePoint()
		{
			return new SourcePoint(_Line, _Offset);
		}
		public override bool Equals(object obj)
		{
			if (!(obj is TextPoint))
				return false;
			return this == (TextPoint)obj;
		}
		public override int GetHashCode()
		{
			return (_Line << 12) ^ _Offset;
		}
		public override string ToString()
		{
			return String.Format("({0}, {1})", _Line, _Offset);
		}
		public static bool operator ==(TextPoint a, TextPoint b)
		{
			return a._Line == b._Line && a._Offset == b._Offset;
		}
		public static bool operator !=(TextPoint a, TextPoint b)
		{
			return !(a == b);
		}
		/// <summary>
		/// Implicit, as a TextRange is to a SourceRange: the element model's points are read as
		/// source points.
		/// </summary>
		public static implicit operator SourcePoint(TextPoint point)
		{
			return point.ToSourcePoint();
		}

		public int Line
		{
			get { return _Line; }
		}
		public int Offset
		{
			get { return _Offset; }
		}
		public bool IsEmpty
		{
			get { return _Line == 0 && _Offset == 0; }
		}
		public static TextPoint Empty
		{
			get { return new TextPoint(0, 0); }
		}
	}
}

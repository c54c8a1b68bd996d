/*
 * Holds one scanned token: its kind number, its text, its line and column span, its 0-based
 * character positions, and an optional link to the following token. The constructors and the Value
 * setter keep the text non-null, so ToString, EscapedValue and Match need no null checks. Clone
 * builds a blank token and fills it through CloneDataFrom, which copies every field except Next,
 * so a copy never continues the original chain. The Range setter and the position properties are
 * independent, so callers must update both when moving a token.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A token read from source: its kind (Type, a number the language's tokenizer defines), its
	/// text, where it starts and ends (1-based line and column, and 0-based character positions),
	/// and the next token when a scanner chains them.
	/// </summary>
	public class Token
	{
		/// <summary>
		/// The kind of the token that ends the input.
		/// </summary>
		public const int _EOF = 0;

		int _StartPosition;
		int _EndPosition;
		int _Line;
		int _Column;
		int _EndLine;
		int _EndColumn;
		int _Type;
		/// <summary>
		/// Never null: both constructors, the Value setter and CloneDataFrom only ever store a
		/// non-null string here.
		/// </summary>
		string _Value = String.Empty;
		Token _Next;

		public Token()
		{
		}
		/// <summary>
		/// The six-argument constructor runs first and sets line, column, kind and text; only the
		/// two character positions are added here.
		/// </summary>
		public Token(int startPosition, int endPosition, int line, int column, int endLine, int endColumn, int type, string value)
			: this(line, column, endLine, endColumn, type, value)
		{
			_StartPosition = startPosition;
			_EndPosition = endPosition;
		}
		public Token(int line, int column, int endLine, int endColumn, int type, string value)
		{
			_Line = line;
			_Column = column;
			_EndLine = endLine;
			_EndColumn = endColumn;
			_Type = type;
			_Value = value == null ? String.Empty : value;
		}

		public virtual Token Clone(ElementCloneOptions options)
		{
			// The new token's Next stays null because CloneDataFrom does not copy _Next.
			Token result = new Token();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected virtual void CloneDataFrom(Token source, ElementCloneOptions options)
		{
			// With a null source the clone keeps its defaults: zero positions, kind 0 (the same as
			// _EOF) and empty text.
			if (source == null)
				return;
			_StartPosition = source._StartPosition;
			_EndPosition = source._EndPosition;
			_Line = source._Line;
			_Column = source._Column;
			_EndLine = source._EndLine;
			_EndColumn = source._EndColumn;
			_Type = source._Type;
			_Value = source._Value;
		}
		public bool Match(int type)
		{
			return _Type == type;
		}
		public SourceRange GetRange()
		{
			return new SourceRange(_Line, _Column, _EndLine, _EndColumn);
		}
		public override string ToString()
		{
			return _Value;
		}

		public int Type
		{
			get { return _Type; }
			set { _Type = value; }
		}
		public string Value
		{
			get { return _Value; }
			set { _Value = value == null ? String.Empty : value; }
		}
		/// <summary>
		/// The text with the escape of an identifier taken off: "@class" and "[Class]" give
		/// "class" and "Class".
		/// </summary>
		public string EscapedValue
		{
			get
			{
				// A length above 1 keeps a lone "@" unchanged instead of returning an empty
				// string.
				if (_Value.Length > 1 && _Value[0] == '@')
					return _Value.Substring(1);
				// A length above 2 keeps "[]" unchanged; "[a]" gives "a", while "[a" keeps its
				// bracket because the last character must be ']'.
				if (_Value.Length > 2 && _Value[0] == '[' && _Value[_Value.Length - 1] == ']')
					return _Value.Substring(1, _Value.Length - 2);
				return _Value;
			}
		}
		public SourceRange Range
		{
			get { return GetRange(); }
			// Only line and column fields change here; StartPosition and EndPosition keep their
			// old values, so Length is unaffected.
			set
			{
				_Line = value.Start.Line;
				_Column = value.Start.Offset;
				_EndLine = value.End.Line;
				_EndColumn = value.End.Offset;
			}
		}
		public int StartPosition
		{
			get { return _StartPosition; }
			set { _StartPosition = value; }
		}
		public int EndPosition
		{
			get { return _EndPosition; }
			set { _EndPosition = value; }
		}
		/// <summary>
		/// The number of characters the token spans.
		/// </summary>
		public int Length
		{
			// Positions 10 and 15 give 5; a token whose EndPosition was never set reports a
			// negative or zero length.
			get { return _EndPosition - _StartPosition; }
		}
		public int Line
		{
			get { return _Line; }
			set { _Line = value; }
		}
		public int Column
		{
			get { return _Column; }
			set { _Column = value; }
		}
		public int EndLine
		{
			get { return _EndLine; }
			set { _EndLine = value; }
		}
		public int EndColumn
		{
			get { return _EndColumn; }
			set { _EndColumn = value; }
		}
		public Token Next
		{
			get { return _Next; }
			set { _Next = value; }
		}
	}
}

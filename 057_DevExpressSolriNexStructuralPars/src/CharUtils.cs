using System;
using System.Globalization;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Character classes that the lexers and the editor features share.
	/// </summary>
	public static class CharUtils
	{
		/// <summary>
		/// The character a generated lexer's tables read in place of c: control characters as
		/// they are, printable ASCII in lower case, any other letter as 'c' and anything else as
		/// a space.
		/// </summary>
		public static char Translate(char c)
		{
			if (c == '\t' || c == '\n' || c == '\r' || c == '\b')
				return c;
			if (c >= ' ' && c <= '~')
				return Char.ToLowerInvariant(c);
			switch (Char.GetUnicodeCategory(c))
			{
				case UnicodeCategory.LowercaseLetter:
				case UnicodeCategory.UppercaseLetter:
				case UnicodeCategory.OtherLetter:
				case UnicodeCategory.ModifierLetter:
				case UnicodeCategory.TitlecaseLetter:
				case UnicodeCategory.LetterNumber:
					return 'c';
			}
			return ' ';
		}
		/// <summary>
		/// A space or tab, not a line break.
		/// </summary>
		public static bool IsWhiteSpace(char c)
		{
			return c != '\r' && c != '\n' && Char.IsWhiteSpace(c);
		}
		public static bool IsNewLine(char c)
		{
			return c == '\r' || c == '\n' || c == '\u2028' || c == '\u2029';
		}
	}
}

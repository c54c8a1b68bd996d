/*
 * Pairs a word's text with its SourceRange. Equality compares both parts, and the kind of word is
 * decided by SolriNex.Language.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	///<summary>
	/// Encapsulates a word expression and its range.
	///</summary>
	public struct Word
	{
		private string m_Text;
		private SourceRange m_Range;

		internal Word(string text, SourceRange range)
		{
			m_Text = text;
			m_Range = range;
		}

		public static readonly Word Empty = new Word(string.Empty, SourceRange.Empty);

		public override bool Equals(object obj)
		{
			if (obj is Word)
				return Equals((Word)obj);
			return false;
		}

		private bool Equals(Word otherWord)
		{
			if (m_Text == null && otherWord.m_Text != null)
				return false;
			// Ordinal comparison; a null text and an empty text are not equal.
			if (!string.Equals(m_Text, otherWord.m_Text))
				return false;

			return m_Range.Equals(otherWord.m_Range);
		}

		public override int GetHashCode()
		{
			return (m_Text == null ? 0 : m_Text.GetHashCode()) ^ m_Range.GetHashCode();
		}

		public string Text
		{
			// A default Word has null text, which reads as an empty string here. It still differs
			// from Word.Empty under Equals.
			get {if (m_Text == null) return string.Empty; return m_Text; }
		}
		public SourceRange Range { get { return m_Range; } }
		/// <summary>
		/// A simple identifier that is also a keyword does not count.
		/// </summary>
		public bool IsIdentifier { get { return SolriNex.Language.IsSimpleIdentifier(m_Text) && !IsKeyword; } }
		public bool IsKeyword { get { return SolriNex.Language.IsKeyword(m_Text); } }
		public bool IsNumber { get { return SolriNex.Language.IsNumber(m_Text); } }
	}
}

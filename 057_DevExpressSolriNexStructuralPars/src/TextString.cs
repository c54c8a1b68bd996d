using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A string literal of a file, held beside its tree: its name is the text between the quotes,
	/// its range covers that text.
	/// </summary>
	[Serializable]
	public class TextString : SupportElement
	{
		bool _HasEscapes;

		public TextString()
		{
		}
		/// <param name="hasEscapes">false for a literal whose backslashes stand for themselves
		/// (C#'s @"...").</param>
		public TextString(string text, bool hasEscapes)
		{
			_Name = text;
			_HasEscapes = hasEscapes;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TextString textString = source as TextString;
			if (textString != null)
				_HasEscapes = textString._HasEscapes;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TextString result = new TextString();
			result.CloneDataFrom(this, options);
			return result;
		}
		public bool HasEscapes
		{
			get { return _HasEscapes; }
		}
		/// <summary>
		/// The string's value: its text with its escapes (\n, \") or, in a literal without
		/// escapes, its doubled quotes read.
		/// </summary>
		public string EscapedValue
		{
			get
			{
				if (String.IsNullOrEmpty(_Name))
					return _Name;
				return _HasEscapes ? System.Text.RegularExpressions.Regex.Unescape(_Name) : _Name.Replace("\"\"", "\"");
			}
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TextString; }
		}
	}

	/// <summary>
	/// The string literals of a file, in the order they were read.
	/// </summary>
	[Serializable]
	public class TextStringCollection : CollectionBase
	{
		public void Add(TextString textString)
		{
			List.Add(textString);
		}
		/// <summary>
		/// Adds the string unless one at the same range is held already (a part of the file that
		/// is read again).
		/// </summary>
		public void AddUnique(TextString textString)
		{
			if (textString == null)
				return;
			foreach (TextString held in List)
				if (held.Range == textString.Range)
					return;
			List.Add(textString);
		}
		public TextString this[int index]
		{
			get { return (TextString)List[index]; }
		}
	}
}

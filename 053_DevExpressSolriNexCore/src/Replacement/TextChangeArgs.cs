using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core.Replacement
{
	/// <summary>
	/// The range that a change element's text changes cover in its document and the new text they
	/// bring.
	/// </summary>
	public class TextChangeArgs : EventArgs
	{
		private TextDocument _Document;
		private SourceRange _Range;
		private string _NewText;
		private bool _TextWasChanged;

		public TextChangeArgs(TextDocument document, SourceRange range, string newText)
		{
			_Document = document;
			_Range = range;
			_NewText = newText;
		}

		public TextDocument Document
		{
			get { return _Document; }
		}
		public SourceRange Range
		{
			get { return _Range; }
			set { _Range = value; }
		}
		public string NewText
		{
			get { return _NewText; }
			set { _NewText = value; }
		}
		/// <summary>
		/// Whether the changes were applied already.
		/// </summary>
		public bool TextWasChanged
		{
			get { return _TextWasChanged; }
			set { _TextWasChanged = value; }
		}
	}
}

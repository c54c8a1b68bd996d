using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core.Replacement
{
	/// <summary>
	/// A range of a SmartSetTextChange's new text (lines and offsets counted in that text) that
	/// becomes a linked identifier in List once the text is in the document. Without a list the
	/// link goes into the change element's default list for its text, so that equal names are
	/// linked together.
	/// </summary>
	public class LinkRange
	{
		private ILinkedIdentifierList _List;
		private SourceRange _Range;
		private string _Text;

		public LinkRange(ILinkedIdentifierList list, SourceRange range, string text)
		{
			_List = list;
			_Range = range;
			_Text = text;
		}

		public ILinkedIdentifierList List
		{
			get { return _List; }
		}
		public SourceRange Range
		{
			get { return _Range; }
		}
		public string Text
		{
			get { return _Text; }
		}
	}
}
